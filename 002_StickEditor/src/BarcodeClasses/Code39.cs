/*
 * Turns a value into Code 39 bars for BaseBarcode, registered as type 124. CheckValue keeps only
 * the characters whose upper-case form is in Chars, and CorrectBarcode gives the upper-case text.
 * CalculateBarcode writes Input as a module string, '1' for bar and '0' for space, between two
 * start/stop characters. AppendPattern expands each nine-element pattern, with a wide element
 * taking two modules and a narrow one taking one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using StickEditor.GfxClasses;

namespace StickEditor.BarcodeClasses
{
    public class Code39 : BaseBarcode
    {
        /// <summary>
        /// The characters Code 39 encodes, each with its nine elements: bar first, then bars and
        /// spaces in turn, N narrow and W wide.
        /// </summary>
        public static Dictionary<char, string> Chars = new Dictionary<char, string>
        {
            { '0', "NNNWWNWNN" }, { '1', "WNNWNNNNW" }, { '2', "NNWWNNNNW" }, { '3', "WNWWNNNNN" },
            { '4', "NNNWWNNNW" }, { '5', "WNNWWNNNN" }, { '6', "NNWWWNNNN" }, { '7', "NNNWNNWNW" },
            { '8', "WNNWNNWNN" }, { '9', "NNWWNNWNN" }, { 'A', "WNNNNWNNW" }, { 'B', "NNWNNWNNW" },
            { 'C', "WNWNNWNNN" }, { 'D', "NNNNWWNNW" }, { 'E', "WNNNWWNNN" }, { 'F', "NNWNWWNNN" },
            { 'G', "NNNNNWWNW" }, { 'H', "WNNNNWWNN" }, { 'I', "NNWNNWWNN" }, { 'J', "NNNNWWWNN" },
            { 'K', "WNNNNNNWW" }, { 'L', "NNWNNNNWW" }, { 'M', "WNWNNNNWN" }, { 'N', "NNNNWNNWW" },
            { 'O', "WNNNWNNWN" }, { 'P', "NNWNWNNWN" }, { 'Q', "NNNNNNWWW" }, { 'R', "WNNNNNWWN" },
            { 'S', "NNWNNNWWN" }, { 'T', "NNNNWNWWN" }, { 'U', "WWNNNNNNW" }, { 'V', "NWWNNNNNW" },
            { 'W', "WWWNNNNNN" }, { 'X', "NWNNWNNNW" }, { 'Y', "WWNNWNNNN" }, { 'Z', "NWWNWNNNN" },
            { '-', "NWNNNNWNW" }, { '.', "WWNNNNWNN" }, { ' ', "NWWNNNWNN" }, { '$', "NWNWNWNNN" },
            { '/', "NWNWNNNWN" }, { '+', "NWNNNWNWN" }, { '%', "NNNWNWNWN" }
        };

        // '*', the start and stop character; it is not data.
        private const string StartStop = "NWNNWNWNN";

        public Code39(string value, Color pixelColor, int barcodeSize)
            : base(value, pixelColor, 124, barcodeSize)
        {
            MinHeight = 24;
            DefaultHeight = 40;
        }

        protected override string CheckValue(string value)
        {
            // Lower-case letters stay; CorrectBarcode turns them into the capitals Code 39 has.
            var s = new System.Text.StringBuilder();
            foreach (var c in value)
            {
                // The lookup uses the upper-case form, so 'a' stays because 'A' is listed, while
                // '*' or '?' is dropped.
                if (Chars.ContainsKey(char.ToUpperInvariant(c)))
                {
                    s.Append(c);
                }
            }
            return s.ToString();
        }

        protected override String CorrectBarcode(String content)
        {
            // Invariant casing does not depend on the current culture.
            return content.ToUpperInvariant();
        }

        private static void AppendPattern(System.Text.StringBuilder s, string pattern)
        {
            for (var i = 0; i < pattern.Length; i++)
            {
                // A wide element takes two modules.
                var module = i % 2 == 0 ? "1" : "0";
                // Even places are bars and odd places spaces: StartStop NWNNWNWNN becomes
                // 100101101101, which is 12 modules.
                s.Append(pattern[i] == 'W' ? module + module : module);
            }
        }

        protected override void CalculateBarcode(int type)
        {
            var s = new System.Text.StringBuilder();
            // The opening start/stop character comes first, with no space before it.
            AppendPattern(s, StartStop);
            foreach (var c in Input)
            {
                // A narrow space separates the characters.
                s.Append("0");
                AppendPattern(s, Chars[c]);
            }
            // The same narrow space comes before the closing start/stop. For the value "A"
            // (WNNNNWNNW, 12 modules) the Output is 12 + 1 + 12 + 1 + 12 = 38 modules.
            s.Append("0");
            AppendPattern(s, StartStop);
            Output = s.ToString();
        }
    }
}
