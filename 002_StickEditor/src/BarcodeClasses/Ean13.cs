using System;
using System.Windows.Media;
using StickEditor.GfxClasses;

namespace StickEditor.BarcodeClasses
{
    public class Ean13 : BaseBarcode
    {
        private static readonly string[] LCodes =
        {
            "0001101", "0011001", "0010011", "0111101", "0100011", "0110001", "0101111", "0111011", "0110111", "0001011"
        };

        private static readonly string[] GCodes =
        {
            "0100111", "0110011", "0011011", "0100001", "0011101", "0111001", "0000101", "0010001", "0001001", "0010111"
        };

        private static readonly string[] RCodes =
        {
            "1110010", "1100110", "1101100", "1000010", "1011100", "1001110", "1010000", "1000100", "1001000", "1110100"
        };

        // The first digit is not drawn as bars: it picks which of the six left digits use the
        // G codes instead of the L codes.
        private static readonly string[] FirstDigitParity =
        {
            "LLLLLL", "LLGLGG", "LLGGLG", "LLGGGL", "LGLLGG", "LGGLLG", "LGGGLL", "LGLGLG", "LGLGGL", "LGGLGL"
        };

        public Ean13(string value, Color pixelColor, int barcodeSize)
            : base(value, pixelColor, 121, barcodeSize)
        {
            MinHeight = 24;
            DefaultHeight = 40;
            // Every EAN-13 has 95 modules, so the width is fixed here once: 2 px a module rounded up
            // to the 8-px grid, 192 px.
            MinWidth = MaxWidth = DefaultWidth = (int)(Math.Ceiling(Output.Length * 2 / 8.0) * 8);
        }

        protected override string CheckValue(string value)
        {
            // 12 digits are kept: a 13th would be a check digit, which CorrectBarcode works out
            // anew. A shorter value gets leading zeros.
            var digits = value.DigitsOnly();
            return digits.Length > 12 ? digits.Substring(0, 12) : digits.PadLeft(12, '0');
        }

        protected override String CorrectBarcode(String content)
        {
            // The check digit: of the 12 digits, those in odd places weigh 1, those in even places 3.
            var sum = 0;
            for (var i = 0; i < content.Length; i++)
            {
                sum += (content[i] - '0') * (i % 2 == 0 ? 1 : 3);
            }
            return content + (10 - sum % 10) % 10;
        }

        protected override void CalculateBarcode(int type)
        {
            var text = CorrectBarcode(Input);
            var parity = FirstDigitParity[text[0] - '0'];
            var s = new System.Text.StringBuilder("101");
            for (var i = 1; i <= 6; i++)
            {
                var digit = text[i] - '0';
                s.Append(parity[i - 1] == 'L' ? LCodes[digit] : GCodes[digit]);
            }
            // Centre guard between the two halves.
            s.Append("01010");
            for (var i = 7; i <= 12; i++)
            {
                s.Append(RCodes[text[i] - '0']);
            }
            s.Append("101");
            Output = s.ToString();
        }
    }
}
