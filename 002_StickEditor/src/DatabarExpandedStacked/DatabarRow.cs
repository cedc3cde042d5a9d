namespace DatabarExpandedStacked
{
    /// <summary>
    /// One row of a stacked symbol: a bar row or a one-module separator row.
    /// </summary>
    public class DatabarRow
    {
        /// <summary>
        /// Height in modules: 1 for a separator row, 34 for a bar row.
        /// </summary>
        public int RowHeight;

        private readonly byte[] data;

        public DatabarRow(int rowHeight, bool[] modules, int width, int barcodeSize)
        {
            RowHeight = rowHeight;
            data = new byte[width * barcodeSize];
            for (int x = 0; x < modules.Length * barcodeSize; x++)
            {
                data[x] = (byte)(modules[x / barcodeSize] ? 1 : 0);
            }
        }

        /// <summary>
        /// One byte per x pixel of the symbol width, 1 = dark.
        /// </summary>
        public byte[] GetRowData()
        {
            return data;
        }
    }
}
