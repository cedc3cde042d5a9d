namespace StickEditor
{
    /// <summary>
    /// Element type ids as stored in StickElements.ValueCode. The barcode ids are the BarcodeType
    /// numbers; the names are kept as the builders' switch uses them, so CODE128 (128) is GS1
    /// DataBar Expanded Stacked and QR_CODE (130) is GS1 DataMatrix.
    /// </summary>
    public static class ValueCode
    {
        public const int EAN13 = 121;
        public const int CODE128_A = 122;
        public const int CODE128_B = 123;
        public const int CODE39 = 124;
        public const int INTERLEAVED2_OF_5 = 125;
        public const int ITF14 = 126;
        public const int CODE128 = 128;
        public const int DataMatrix = 129;
        public const int QR_CODE = 130;
        public const int MaxiCode = 131;

        // No producer has these ids; they only fall through to the EAN-13 builder.
        public const int UPC_E = 132;
        public const int ISBN = 133;
    }
}
