using System.Windows.Media;
using StickEditor.Classes;

namespace StickEditor.BarcodeClasses
{
    /// <summary>
    /// ITF-14: 13 digits and the check digit in Interleaved 2 of 5, with quiet zones inside a
    /// bearer frame.
    /// </summary>
    public class Itf14 : Interleaved2Of5
    {
        private const int QuietZone = 10;

        // The bearer is two modules thick on all four sides.
        private const string Bearer = "11";

        public Itf14(string value, Color pixelColor, int barcodeSize)
            : base(value, pixelColor, barcodeSize)
        {
            // Interleaved2Of5 registers as 125; the type is read again only when the text is drawn.
            barcodeType = 126;
            // Interleaved2Of5's minimum leaves 5 px of bars under the text; the two bearers (2
            // modules of 2 px each at size 1) come on top.
            MinHeight = 24 + 2 * Bearer.Length * 2;
        }

        protected override string CheckValue(string value)
        {
            // Interleaved2Of5.CorrectBarcode adds the check digit to these 13, which gives the
            // even 14 digits of a GTIN-14 with no leading zero added.
            var digits = base.CheckValue(value);
            return digits.Length > 13 ? digits.Substring(0, 13) : digits.PadLeft(13, '0');
        }

        protected override void CalculateBarcode(int type)
        {
            base.CalculateBarcode(type);
            var quiet = new string('0', QuietZone);
            Output = Bearer + quiet + Output + quiet + Bearer;
        }

        /// <summary>
        /// Draws the upper or lower bearer bar in the rows just above yPosition, across the whole
        /// width of the bars, and returns its top. BaseBarcode calls this first above the text,
        /// then with the top of the bars, so the bars stand between the two bearers.
        /// </summary>
        protected override int DrawLine(ScaledBitmap image, int yPosition)
        {
            // Pixels a module as DrawBarcode draws it: 2, and 4 when barcodeSize 2 doubles it.
            var module = barcodeSize == 2 ? 4 : 2;
            var thickness = Bearer.Length * module;
            var length = Output.Length * module;
            var x0 = (Width - length) / 2 + BarcodeRightShift;
            for (var y = yPosition - thickness; y < yPosition; y++)
            {
                for (var x = x0; x < x0 + length; x++)
                {
                    image.SetPixel(x, y, 255);
                }
            }
            return yPosition - thickness;
        }
    }
}
