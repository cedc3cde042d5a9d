using System;

namespace StickEditor.Classes
{
    /// <summary>
    /// One stored element of a template (a StickElements row). Sizes and positions are in label
    /// units (8 px); for lines H is 0 and Data holds the thickness.
    /// </summary>
    public class LabelElement
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int W { get; set; }
        public int H { get; set; }
        /// <summary>
        /// Font digit ('A' = 10) [+ text for free text], barcode rule, picture id, RST id or
        /// line thickness.
        /// </summary>
        public string Data { get; set; }
        public bool PrintVerticaly { get; set; }
        /// <summary>
        /// Id of the element producer (column ValueCode).
        /// </summary>
        public int ElementTypeId { get; set; }
        public int BarcodeSize { get; set; }

        public override bool Equals(object obj)
        {
            return obj is LabelElement other && X == other.X && Y == other.Y && W == other.W && H == other.H &&
                   Data == other.Data && PrintVerticaly == other.PrintVerticaly &&
                   ElementTypeId == other.ElementTypeId && BarcodeSize == other.BarcodeSize;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, W, H, Data, PrintVerticaly, ElementTypeId, BarcodeSize);
        }
    }
}
