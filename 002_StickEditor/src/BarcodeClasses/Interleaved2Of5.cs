/*
 * Turns a digit string into an Interleaved 2 of 5 module pattern. CheckValue keeps only the
 * digits. CalculateBarcode then appends a weighted modulo-10 check digit and left-pads with "0" to
 * an even length. It writes a start pattern, the encoded digit pairs and a stop pattern into
 * Output as a string of '1' and '0' modules. CorrectBarcode applies the same check-digit and
 * padding steps to the content it is given.
 */
using System;
using System.Windows.Media;
using StickEditor.GfxClasses;

namespace StickEditor.BarcodeClasses
{
    public class Interleaved2Of5 : BaseBarcode
    {
        private static string CalcCheckSum(string checkNum)
        {
            var sum = 0;
            // Weights alternate 3 and 1, starting at the rightmost digit, because 3 ^ 2 = 1 and 1
            // ^ 2 = 3.
            var weightIndeks = 3;
            for (var i = checkNum.Length - 1; i >= 0; i--)
            {
                sum += Convert.ToInt32(checkNum.Substring(i, 1)) * weightIndeks;
                weightIndeks ^= 2;
            }
            // For "12": 2*3 + 1*1 = 7, so the check digit is (10 - 7) % 10 = 3. The outer % 10
            // turns a sum that is a multiple of 10 into 0 rather than 10.
            sum = (10 - sum % 10) % 10;
            return sum.ToString();
        }

        /// <summary>
        /// Indexed by digit value; each entry gives five elements, N for narrow and W for wide.
        /// </summary>
        private readonly string[] _2Of5Code =
        {
            "NNWWN", "WNNNW", "NWNNW", "WWNNN", "NNWNW", "WNWNN", "NWWNN", "NNNWW", "WNNWN", "NWNWN"
        };

        public Interleaved2Of5(string value,
                                                    Color pixelColor,
                                                    int barcodeSize,
                                                    int height = 0,
                                                    int width = 0)
            : base(value, pixelColor, 125, barcodeSize, false, height, width)
        {
            MinHeight = 24;
            DefaultHeight = 40;
        }

        protected override string CheckValue(string value)
        {
            return value.DigitsOnly();
        }

        protected override String CorrectBarcode(String content)
        {
            content += CalcCheckSum(content);
            // Digits are encoded in pairs, so the length must be even. Padding happens after the
            // check digit is added, so that digit stays last.
            if (content.Length % 2 != 0)
            {
                content = "0" + content;
            }
            return content;
        }

        protected override void CalculateBarcode(int type)
        {
            var s = new System.Text.StringBuilder();
            var text = Input;

            text += CalcCheckSum(text);
            if (text.Length % 2 != 0)
            {
                text = "0" + text;
            }
            s.Append("1010");

            // In each pair, the first digit's pattern drives the even elements ('1' modules) and
            // the second digit's pattern drives the odd elements ('0' modules). A wide element
            // becomes two modules and a narrow one becomes one module.
            for (var j = 0; j < text.Length; j += 2)
            {
                var cs = text.Substring(j, 2);
                var kod1 = _2Of5Code[int.Parse(cs.Substring(0, 1))];
                var kod2 = _2Of5Code[int.Parse(cs.Substring(1, 1))];
                var x1 = 0;
                var x2 = 0;
                for (var i = 0; i < 10; i++)
                {
                    if (i % 2 == 0)
                    {
                        s.Append(kod1.Substring(x1, 1) == "W" ? "11" : "1");
                        x1++;
                    }
                    else
                    {
                        s.Append(kod2.Substring(x2, 1) == "W" ? "00" : "0");
                        x2++;
                    }
                }
            }

            // The stop pattern is copied one character at a time.
            var Stop = "1101";
            for (int j = 0; j < Stop.Length; j++)
            {
                char chr = Stop[j];
                if (chr == '1')
                    s.Append("1");
                else
                    s.Append("0");
            }
            Output = s.ToString();
        }
    }
}
