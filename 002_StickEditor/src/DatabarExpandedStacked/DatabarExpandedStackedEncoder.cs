using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DatabarExpandedStacked
{
    /// <summary>
    /// GS1 DataBar Expanded Stacked (ISO/IEC 24724). The data is a GS1 element string as the
    /// program builds it: a GS (29) first for the leading FNC1, further GS chars where an FNC1
    /// ends a variable-length field. It is encoded with general-purpose compaction.
    /// All sizes are in pixels, one module being barcodeSize pixels wide; Width and Height are
    /// rounded up to the 8-pixel grid on which the editor stores sizes.
    /// </summary>
    public class DatabarExpandedStackedEncoder
    {
        private const char GS = (char)29;
        // A stacked row is at least 34 modules high.
        private const int BarRowModules = 34;
        // font_s_8x19, in which BaseBarcode prints the human-readable text.
        private const int TextCharWidth = 8;
        private const int TextLineHeight = 19;

        private const int Numeric = 0, Alpha = 1, Iso = 2;
        private const string AlphaPunct = "*,-./";
        private const string IsoPunct = "!\"%&'()*+,-./:;<=>?_ ";

        // Character value groups: first value, count of even-element patterns, odd-element
        // modules and widest odd/even element (the even elements take 17 - odd modules).
        private static readonly int[] GroupSum = { 0, 348, 1388, 2948, 3988 };
        private static readonly int[] EvenCount = { 4, 20, 52, 104, 204 };
        private static readonly int[] OddModules = { 12, 10, 8, 6, 4 };
        private static readonly int[] OddWidest = { 7, 5, 4, 3, 1 };
        private static readonly int[] EvenWidest = { 2, 4, 5, 6, 8 };

        // Finder patterns A..F as A1, B1, ...; A2, B2, ... are the same read backwards.
        private static readonly int[][] FinderWidths =
        {
            new[] { 1, 8, 4, 1, 1 }, new[] { 3, 6, 4, 1, 1 }, new[] { 3, 4, 6, 1, 1 },
            new[] { 3, 2, 8, 1, 1 }, new[] { 2, 6, 5, 1, 1 }, new[] { 2, 2, 9, 1, 1 },
        };

        // Finder sequences for 2..11 finder patterns; 1 = A1, 2 = A2, 3 = B1, ... 12 = F2.
        private static readonly int[][] Sequences =
        {
            new[] { 1, 2 },
            new[] { 1, 4, 3 },
            new[] { 1, 6, 3, 8 },
            new[] { 1, 10, 3, 8, 5 },
            new[] { 1, 10, 3, 8, 7, 12 },
            new[] { 1, 10, 3, 8, 9, 12, 11 },
            new[] { 1, 2, 3, 4, 5, 6, 7, 8 },
            new[] { 1, 2, 3, 4, 5, 6, 7, 10, 9 },
            new[] { 1, 2, 3, 4, 5, 6, 7, 10, 11, 12 },
            new[] { 1, 2, 3, 4, 5, 8, 7, 10, 9, 12, 11 },
        };

        public int Width;
        public int Height;
        public int MinHeight;
        public int bBigRowCount;
        public int smallRowSize;
        public int textHeight;
        public List<DatabarRow> Symbol = new List<DatabarRow>();

        /// <summary>
        /// Value of the check character, the first symbol character.
        /// </summary>
        public int CheckValue;

        /// <summary>
        /// Finder patterns in symbol order ("A1", "B2", ...).
        /// </summary>
        public string[] Finders;

        public DatabarExpandedStackedEncoder(string data, int barcodeSize, int segmentsPerRow)
        {
            // The leading FNC1 is implied by the symbology; a trailing one ends nothing.
            string field = data.Trim(GS);
            string bits = Compact(field, segmentsPerRow);

            int count = bits.Length / 12 + 1;
            int[] sequence = Sequences[(count + 1) / 2 - 2];
            Finders = sequence.Select(f => "ABCDEF"[(f - 1) / 2] + ((f - 1) % 2 + 1).ToString()).ToArray();

            // Check character: mod 211 sum of every data character's element widths weighted by
            // 3^n mod 211, the weight row being set by the finder beside the character.
            int[][] widths = new int[count][];
            int sum = 0;
            for (int s = 1; s < count; s++)
            {
                widths[s] = CharWidths(Convert.ToInt32(bits.Substring((s - 1) * 12, 12), 2));
                int finder = sequence[s / 2];
                int row = 2 * (finder - 1) - (s % 2 == 0 ? 1 : 0);
                for (int j = 0; j < 8; j++)
                {
                    sum += widths[s][j] * PowerOf3(row * 8 + j);
                }
            }
            CheckValue = 211 * (count - 4) + sum % 211;
            widths[0] = CharWidths(CheckValue);

            BuildRows(widths, sequence, segmentsPerRow / 2, barcodeSize);

            // Bar rows, separator rows, then the text lines BaseBarcode prints under them.
            textHeight = TextLines(field) * TextLineHeight;
            Height = (bBigRowCount * BarRowModules * barcodeSize + smallRowSize + textHeight + 7) / 8 * 8;
            MinHeight = Height;
        }

        /// <summary>
        /// The data bits: linkage flag 0, encodation method 00 (general purpose), the two
        /// variable-length bits, the compacted data and the padding.
        /// </summary>
        private static string Compact(string field, int segmentsPerRow)
        {
            StringBuilder bits = new StringBuilder("00000");
            int mode = Numeric, i = 0, lastDigit = -1;
            while (i < field.Length)
            {
                char c = field[i];
                int type = TypeOf(c);
                if (mode == Numeric)
                {
                    if (type != Numeric || (i + 1 < field.Length && TypeOf(field[i + 1]) != Numeric))
                    {
                        bits.Append("0000");
                        mode = Alpha;
                    }
                    else if (i + 1 == field.Length)
                    {
                        lastDigit = c - '0';
                        i++;
                    }
                    else
                    {
                        Append(bits, 11 * DigitValue(c) + DigitValue(field[i + 1]) + 8, 7);
                        i += 2;
                    }
                }
                else if (c == GS)
                {
                    // FNC1 returns to numeric mode.
                    bits.Append("01111");
                    mode = Numeric;
                    i++;
                }
                else if (mode == Alpha)
                {
                    int left = field.Length - i;
                    if (type == Iso)
                    {
                        bits.Append("00100");
                        mode = Iso;
                    }
                    else if (AllOf(field, i, 6, false) || (left >= 4 && left <= 5 && AllOf(field, i, left, false)))
                    {
                        bits.Append("000");
                        mode = Numeric;
                    }
                    else
                    {
                        if (c >= '0' && c <= '9')
                            Append(bits, c - 43, 5);
                        else if (c >= 'A' && c <= 'Z')
                            Append(bits, c - 33, 6);
                        else
                            Append(bits, 58 + AlphaPunct.IndexOf(c), 6);
                        i++;
                    }
                }
                else
                {
                    bool noIsoAhead = !field.Skip(i).Take(10).Any(x => TypeOf(x) == Iso);
                    if (noIsoAhead && AllOf(field, i, 4, false))
                    {
                        bits.Append("000");
                        mode = Numeric;
                    }
                    else if (noIsoAhead && AllOf(field, i, 5, true))
                    {
                        bits.Append("00100");
                        mode = Alpha;
                    }
                    else
                    {
                        if (c >= '0' && c <= '9')
                            Append(bits, c - 43, 5);
                        else if (c >= 'A' && c <= 'Z')
                            Append(bits, c - 1, 7);
                        else if (c >= 'a' && c <= 'z')
                            Append(bits, c - 7, 7);
                        else
                            Append(bits, 232 + IsoPunct.IndexOf(c), 8);
                        i++;
                    }
                }
            }

            int count = SymbolCount(bits.Length, segmentsPerRow);
            if (lastDigit >= 0)
            {
                // A last lone digit takes 4 bits where only 4 to 6 remain, else it is paired
                // with FNC1.
                int room = 12 * (count - 1) - bits.Length;
                if (room >= 4 && room <= 6)
                    Append(bits, lastDigit + 1, 4);
                else
                    Append(bits, 11 * lastDigit + 10 + 8, 7);
                count = SymbolCount(bits.Length, segmentsPerRow);
            }
            if (bits.Length > 252)
            {
                throw new ArgumentException("Too much data for GS1 DataBar Expanded Stacked.");
            }

            // Padding: an alphanumeric latch if still numeric, then repeated ISO/IEC 646 latches.
            StringBuilder pad = new StringBuilder(mode == Numeric ? "0000" : "");
            while (pad.Length < 12 * (count - 1) - bits.Length)
            {
                pad.Append("00100");
            }
            bits.Append(pad.ToString(0, 12 * (count - 1) - bits.Length));
            bits[3] = count % 2 == 1 ? '1' : '0';
            bits[4] = count > 14 ? '1' : '0';
            return bits.ToString();
        }

        /// <summary>
        /// Symbol characters (check character included) for the given number of data bits: at
        /// least 4, and never a single one alone in the last row.
        /// </summary>
        private static int SymbolCount(int bitCount, int segmentsPerRow)
        {
            int count = (bitCount + 11) / 12 + 1;
            if (count % segmentsPerRow == 1)
            {
                count++;
            }
            return Math.Max(count, 4);
        }

        private static int TypeOf(char c)
        {
            if (c == GS || (c >= '0' && c <= '9'))
                return Numeric;
            if ((c >= 'A' && c <= 'Z') || AlphaPunct.IndexOf(c) >= 0)
                return Alpha;
            if ((c >= 'a' && c <= 'z') || IsoPunct.IndexOf(c) >= 0)
                return Iso;
            throw new ArgumentException("GS1 DataBar cannot encode '" + c + "'.");
        }

        /// <summary>
        /// Whether the n characters from i exist and are all numeric (or alphanumeric).
        /// </summary>
        private static bool AllOf(string field, int i, int n, bool alphaToo)
        {
            return i + n <= field.Length
                && field.Skip(i).Take(n).All(x => TypeOf(x) == Numeric || (alphaToo && TypeOf(x) == Alpha));
        }

        private static int DigitValue(char c)
        {
            return c == GS ? 10 : c - '0';
        }

        private static void Append(StringBuilder bits, int value, int count)
        {
            bits.Append(Convert.ToString(value, 2).PadLeft(count, '0'));
        }

        private static int PowerOf3(int n)
        {
            int p = 1;
            for (int i = 0; i < n; i++)
            {
                p = p * 3 % 211;
            }
            return p;
        }

        /// <summary>
        /// Element widths of a 17-module symbol character of the given value: odd elements at
        /// even indices, even elements between them.
        /// </summary>
        private static int[] CharWidths(int value)
        {
            int g = 4;
            while (value < GroupSum[g])
            {
                g--;
            }
            int[] odd = Pattern((value - GroupSum[g]) / EvenCount[g], OddModules[g], OddWidest[g], true);
            int[] even = Pattern((value - GroupSum[g]) % EvenCount[g], 17 - OddModules[g], EvenWidest[g], false);
            return new[] { odd[0], even[0], odd[1], even[1], odd[2], even[2], odd[3], even[3] };
        }

        /// <summary>
        /// The index-th (from 0) set of four element widths of the given module total, each at
        /// most widest, in ascending order of the widths read from the first; odd elements need
        /// at least one of width 1.
        /// </summary>
        private static int[] Pattern(int index, int modules, int widest, bool needNarrow)
        {
            for (int a = 1; a <= widest; a++)
            {
                for (int b = 1; b <= widest; b++)
                {
                    for (int c = 1; c <= widest; c++)
                    {
                        int d = modules - a - b - c;
                        if (d < 1 || d > widest || (needNarrow && a > 1 && b > 1 && c > 1 && d > 1))
                            continue;
                        if (index-- == 0)
                            return new[] { a, b, c, d };
                    }
                }
            }
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>
        /// Splits the pairs (character, finder, character) into rows of pairsPerRow, with the
        /// three separator rows between two bar rows.
        /// </summary>
        private void BuildRows(int[][] widths, int[] sequence, int pairsPerRow, int barcodeSize)
        {
            int count = widths.Length, pairs = sequence.Length;
            bBigRowCount = (pairs + pairsPerRow - 1) / pairsPerRow;
            List<bool[]> bars = new List<bool[]>(), separators = new List<bool[]>();
            for (int r = 0; r < bBigRowCount; r++)
            {
                int first = r * pairsPerRow, inRow = Math.Min(pairsPerRow, pairs - first);
                bool evenRow = r % 2 == 1;
                // A partial last row that is even-numbered, with an even number of pairs per row
                // but an odd number in it, reads left to right and starts one module later.
                int shift = r == bBigRowCount - 1 && evenRow && pairsPerRow % 2 == 0 && inRow % 2 == 1 ? 1 : 0;
                bool reversed = evenRow && pairsPerRow % 2 == 0 && shift == 0;

                // Elements in reading order; each row read that way shows the colours the pairs
                // have in a single-row symbol, so it starts dark after an odd number of pairs.
                List<int> elements = new List<int> { 1 + shift, 1 };
                for (int p = first; p < first + inRow; p++)
                {
                    elements.AddRange(widths[2 * p]);
                    int f = sequence[p] - 1;
                    elements.AddRange(f % 2 == 0 ? FinderWidths[f / 2] : Enumerable.Reverse(FinderWidths[f / 2]));
                    if (2 * p + 1 < count)
                        elements.AddRange(Enumerable.Reverse(widths[2 * p + 1]));
                }
                elements.AddRange(new[] { 1, 1 });

                List<bool> modules = new List<bool>();
                bool dark = first % 2 == 1;
                foreach (int w in elements)
                {
                    modules.AddRange(Enumerable.Repeat(dark, w));
                    dark = !dark;
                }
                bool[] row = modules.ToArray();
                bool[] separator = Separator(row, shift, first, inRow);
                if (reversed)
                {
                    Array.Reverse(row);
                    Array.Reverse(separator);
                }
                bars.Add(row);
                separators.Add(separator);
            }

            int width = bars.Max(b => b.Length);
            bool[] middle = new bool[width];
            for (int x = 5; x < 49 * pairsPerRow && x < width; x += 2)
            {
                middle[x] = true;
            }
            for (int r = 0; r < bBigRowCount; r++)
            {
                if (r > 0)
                {
                    Symbol.Add(new DatabarRow(1, separators[r - 1], width, barcodeSize));
                    Symbol.Add(new DatabarRow(1, middle, width, barcodeSize));
                    Symbol.Add(new DatabarRow(1, separators[r], width, barcodeSize));
                }
                Symbol.Add(new DatabarRow(BarRowModules, bars[r], width, barcodeSize));
            }
            Width = (width * barcodeSize + 7) / 8 * 8;
            // BaseBarcode draws each separator row 1 + barcodeSize pixels high.
            smallRowSize = 3 * (bBigRowCount - 1) * (1 + barcodeSize);
        }

        /// <summary>
        /// Separator next to a bar row (given in reading order): the complement of the row
        /// without its first and last four modules; over 13 modules of each finder (the first
        /// 13 after an even number of pairs, else the last 13) a light run of the row gets
        /// alternately dark and light modules, dark first.
        /// </summary>
        private static bool[] Separator(bool[] row, int shift, int firstPair, int pairs)
        {
            bool[] separator = new bool[row.Length];
            for (int x = 4 + shift; x < row.Length - 4; x++)
            {
                separator[x] = !row[x];
            }
            bool lightBefore = false;
            for (int p = 0; p < pairs; p++)
            {
                int start = 2 + shift + 49 * p + 17 + ((firstPair + p) % 2 == 0 ? 0 : 2);
                for (int x = start; x < start + 13; x++)
                {
                    separator[x] = !row[x] && !lightBefore;
                    lightBefore = !row[x] && !lightBefore;
                }
            }
            return separator;
        }

        /// <summary>
        /// Lines of the human-readable text as BaseBarcode lays it out: each element printed as
        /// "(AI)data", a new line begun where the next element no longer fits in Width / 8
        /// characters (Width already holds barcodeSize).
        /// </summary>
        private int TextLines(string field)
        {
            List<int> groups = new List<int>();
            int pos = 0;
            while (pos < field.Length)
            {
                int end = pos + PredefinedLength(field, pos);
                if (end == pos || end > field.Length)
                {
                    end = field.IndexOf(GS, pos);
                    end = end < 0 ? field.Length : end;
                }
                groups.Add(end - pos + 2);
                pos = end < field.Length && field[end] == GS ? end + 1 : end;
            }
            if (groups.Count == 0)
            {
                return 0;
            }
            int perLine = Width / TextCharWidth;
            if (groups.Sum() * TextCharWidth <= Width)
            {
                return 1;
            }
            int lines = 1, room = perLine;
            foreach (int g in groups)
            {
                if (room - g > 0)
                {
                    room -= g;
                }
                else
                {
                    lines++;
                    room = perLine - g;
                }
            }
            return lines;
        }

        /// <summary>
        /// Length (AI included) of an element whose AI starts with these two digits and whose
        /// length the GS1 General Specifications fix; 0 for the others.
        /// </summary>
        private static int PredefinedLength(string field, int pos)
        {
            if (pos + 2 > field.Length || !char.IsDigit(field[pos]) || !char.IsDigit(field[pos + 1]))
                return 0;
            int n = (field[pos] - '0') * 10 + field[pos + 1] - '0';
            if (n == 0)
                return 20;
            if (n <= 3 || n == 41)
                return 16;
            if (n == 4)
                return 18;
            if (n >= 11 && n <= 19)
                return 8;
            if (n == 20)
                return 4;
            return n >= 31 && n <= 36 ? 10 : 0;
        }
    }
}
