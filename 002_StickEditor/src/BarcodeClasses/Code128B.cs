using System;
using System.Collections.Generic;
using System.Windows.Media;
using StickEditor.GfxClasses;

namespace StickEditor.BarcodeClasses
{
    public class Code128B : BaseBarcode
    {
        private const char Gs = (char)29;

        /// <summary>
        /// The symbols of code set B; a symbol's index is its value. Characters are one-character
        /// strings, DEL and the function, code, start and stop symbols are named.
        /// </summary>
        public static List<string> Chars = CodeSetB();

        // Bar and space widths of each symbol value; the stop symbol has a seventh, final bar.
        private static readonly string[] Patterns =
        {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232", "2331112"
        };

        // GS1 General Specifications: the length of an AI by its first two digits (2 when not
        // listed), and the element strings of predefined length, AI included.
        private static readonly string[] ThreeDigitAis = { "23", "24", "25", "40", "41", "42", "71" };

        private static readonly string[] FourDigitAis = { "31", "32", "33", "34", "35", "36", "39", "43", "70", "72", "80", "81", "82" };

        private static readonly Dictionary<string, int> FixedLengths = new Dictionary<string, int>
        {
            { "00", 20 }, { "01", 16 }, { "02", 16 }, { "03", 16 }, { "04", 18 }, { "11", 8 }, { "12", 8 }, { "13", 8 },
            { "14", 8 }, { "15", 8 }, { "16", 8 }, { "17", 8 }, { "18", 8 }, { "19", 8 }, { "20", 4 }, { "31", 10 },
            { "32", 10 }, { "33", 10 }, { "34", 10 }, { "35", 10 }, { "36", 10 }, { "41", 16 }
        };

        public Code128B(string value, Color pixelColor, int type, int barcodeSize, bool rotated)
            : base(value, pixelColor, type, barcodeSize, rotated)
        {
            // 128..131 take their heights from the DataBar and Data Matrix sizes in BaseBarcode.
            if (type == 122 || type == 123)
            {
                MinHeight = 24;
            }
        }

        private static List<string> CodeSetB()
        {
            var chars = new List<string>();
            for (var c = ' '; c <= '~'; c++)
            {
                chars.Add(c.ToString());
            }
            chars.AddRange(new[] { "DEL", "FNC3", "FNC2", "SHIFT", "CODE C", "FNC4", "CODE A", "FNC1", "START A", "START B", "START C", "STOP" });
            return chars;
        }

        protected override string CheckValue(string value)
        {
            // GS stays: it stands for FNC1.
            var s = new System.Text.StringBuilder();
            foreach (var c in value)
            {
                if (c == Gs || Chars.Contains(c.ToString()))
                {
                    s.Append(c);
                }
            }
            return s.ToString();
        }

        /// <summary>
        /// The text shown with the code. GS1 data (it starts with GS) is shown as its element
        /// strings with the AIs in brackets, for example "(01)04601234567893(3103)001250".
        /// </summary>
        protected override String CorrectBarcode(String content)
        {
            if (content.Length == 0 || content[0] != Gs)
            {
                return content;
            }
            var text = new System.Text.StringBuilder();
            var i = 0;
            while (i < content.Length)
            {
                if (content[i] == Gs)
                {
                    i++;
                    continue;
                }
                var prefix = content.Substring(i, Math.Min(2, content.Length - i));
                // An element of predefined length is followed directly by the next AI; any other
                // one ends at the next GS.
                int end;
                if (FixedLengths.TryGetValue(prefix, out var length))
                {
                    end = Math.Min(i + length, content.Length);
                }
                else
                {
                    end = content.IndexOf(Gs, i);
                    if (end < 0)
                    {
                        end = content.Length;
                    }
                }
                var aiLength = Array.IndexOf(FourDigitAis, prefix) >= 0 ? 4 : Array.IndexOf(ThreeDigitAis, prefix) >= 0 ? 3 : 2;
                aiLength = Math.Min(aiLength, end - i);
                text.Append('(').Append(content, i, aiLength).Append(')').Append(content, i + aiLength, end - i - aiLength);
                i = end;
            }
            return text.ToString();
        }

        /// <summary>
        /// Start B, the data with FNC1 for each GS, the check symbol and the stop. Type 122
        /// (GS1-128) always has FNC1 right after the start; GS1 data brings it as its leading GS.
        /// For 128..131 BaseBarcode draws the DataBar or Data Matrix symbol instead and only needs
        /// Output to be there.
        /// </summary>
        protected override void CalculateBarcode(int type)
        {
            var text = Input;
            if (type == 122 && (text.Length == 0 || text[0] != Gs))
            {
                text = Gs + text;
            }
            var values = new List<int> { Chars.IndexOf("START B") };
            foreach (var c in text)
            {
                values.Add(Chars.IndexOf(c == Gs ? "FNC1" : c.ToString()));
            }
            // Modulo 103 of the start value plus each symbol value times its position.
            var sum = values[0];
            for (var i = 1; i < values.Count; i++)
            {
                sum += values[i] * i;
            }
            values.Add(sum % 103);
            values.Add(Chars.IndexOf("STOP"));

            var s = new System.Text.StringBuilder();
            foreach (var value in values)
            {
                var widths = Patterns[value];
                for (var i = 0; i < widths.Length; i++)
                {
                    s.Append(i % 2 == 0 ? '1' : '0', widths[i] - '0');
                }
            }
            Output = s.ToString();
        }
    }
}
