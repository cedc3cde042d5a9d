using System.Linq;
using DatabarExpandedStacked;
using Xunit;

namespace Tests.StickEditor
{
    /// <summary>
    /// The GS1 DataBar Expanded Stacked encoder (barcode type 128), checked against values
    /// worked out by hand from ISO/IEC 24724.
    /// </summary>
    public class DatabarTests
    {
        private const string GS = "\u001d";

        private static string Modules(DatabarRow row)
        {
            return string.Concat(row.GetRowData().Select(b => b == 1 ? '#' : '.'));
        }

        // (17)251231. Bits: linkage 0, method 00, length bits 00 (4 symbol characters, even),
        // numeric pairs 11*d1+d2+8 in 7 bits: 17 -> 0011010, 25 -> 0100011, 12 -> 0010101,
        // 31 -> 0101010, padding 000 (start of the numeric-to-alphanumeric latch). In 12-bit
        // data characters: 26, 1125, 1360.
        // Widths (value -> group -> odd index = rest / T_even, even index = rest % T_even; the
        // n-th set of 4 widths in ascending order, odd ones at most widest and with one of 1):
        // 26: group 1, 6/2 -> odd 1 2 3 6, even 1 2 1 1 -> 1 1 2 2 3 1 6 1;
        // 1125: group 2, 777 -> 38/17 -> odd 3 3 1 3, even 3 1 2 1 -> 3 3 3 1 1 2 3 1;
        // 1360: group 2, 1012 -> 50/12 -> odd 4 3 2 1, even 2 1 3 1 -> 4 2 3 1 2 3 1 1.
        // Check: weights 3^n mod 211, rows 0 (right of A1), 1 and 2 (left/right of A2):
        // 1004 + 1181 + 2192 = 4377, mod 211 = 157, plus 211 * (4 - 4) = 157 -> group 1, 39/1
        // -> odd 2 1 5 4, even 1 1 2 1 -> 2 1 1 1 5 2 4 1.
        // Row, light first: guard 1 1, check forward, A1 (1 8 4 1 1), 26 backwards, 1125
        // forward, A2 (1 1 4 8 1), 1360 backwards, guard 1 1.
        [Fact]
        public void ShortDateEncodesAsWorkedOutByHand()
        {
            var encoder = new DatabarExpandedStackedEncoder(GS + "17251231", 1, 8);

            Assert.Equal(157, encoder.CheckValue);
            Assert.Equal(new[] { "A1", "A2" }, encoder.Finders);
            Assert.Single(encoder.Symbol);
            Assert.Equal(".#" + "..#.#.....##....#" + ".########....#." + "#......#...##..#."
                + "###...###.#..###." + "#.####........#" + ".#...##.###..####" + ".#", Modules(encoder.Symbol[0]));
        }

        // 36 digits (18 numeric pairs), latch 0000, ABC, latch 000 (next six are numeric:
        // 1 2 3 FNC1 2 1), pairs 12 3F 21, latch 0000, XYZ, latch 000 (five digits to the end),
        // pairs 98 76 and 5 with FNC1: 5 + 126 + 4 + 18 + 3 + 21 + 4 + 18 + 3 + 14 + 7 = 223
        // bits -> 19 data characters and the check character, 10 pairs.
        [Fact]
        public void RowsFollowSegmentsPerRow()
        {
            string data = GS + "0104607012345678" + "3103001234" + "17251231" + "10ABC123" + GS + "21XYZ98765";
            var eight = new DatabarExpandedStackedEncoder(data, 2, 8);
            var twelve = new DatabarExpandedStackedEncoder(data, 2, 12);

            Assert.Equal(new[] { "A1", "A2", "B1", "B2", "C1", "C2", "D1", "E2", "F1", "F2" }, eight.Finders);
            Assert.Equal(3, eight.bBigRowCount);
            Assert.Equal(2, twelve.bBigRowCount);
            // Three separator rows between two bar rows, each drawn 1 + barcodeSize high.
            Assert.Equal(new[] { 34, 1, 1, 1, 34, 1, 1, 1, 34 }, eight.Symbol.Select(r => r.RowHeight));
            Assert.Equal(2 * 3 * 3, eight.smallRowSize);
            // 4 pairs of 49 modules and the guards, 2 px a module.
            Assert.Equal((4 * 49 + 4) * 2, eight.Width);
            // The text "(01)...(21)XYZ98765", 62 glyphs of 8 px, takes two lines under 400 px.
            Assert.Equal(2 * 19, eight.textHeight);
            // The second row runs right to left: it starts with the dark half of the right guard.
            Assert.StartsWith("..##", Modules(eight.Symbol[0]));
            Assert.StartsWith("##..", Modules(eight.Symbol[4]));
        }

        // 70 digits: 5 + 35 * 7 = 250 of the 252 data bits. A 71st digit needs 7 more, so the
        // encoder refuses it and Ean128Edit must refuse it before the editor builds the symbol.
        [Fact]
        public void DataOverTheDataBitsIsRefused()
        {
            Assert.Equal(22 / 2, new DatabarExpandedStackedEncoder(GS + new string('1', 70), 1, 8).Finders.Length);
            Assert.Throws<System.ArgumentException>(() => new DatabarExpandedStackedEncoder(GS + new string('1', 71), 1, 8));
        }
    }
}
