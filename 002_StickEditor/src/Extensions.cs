using System;
using System.Linq;

namespace StickEditor
{
    public static class Extensions
    {
        /// <summary>
        /// Rounds up to the next multiple of grid: 3 gives 8 and 10 gives 16 for grid 8.
        /// </summary>
        public static double SnapToGridUp(this double value, int grid)
        {
            return Math.Ceiling(value / grid) * grid;
        }

        public static int SnapToGridUp(this int value, int grid)
        {
            return (int)Math.Ceiling((double)value / grid) * grid;
        }

        /// <summary>
        /// Rounds to the nearest multiple of grid: 11 gives 8 and 12 gives 16 for grid 8.
        /// </summary>
        public static double SnapToGrid(this double value, int grid)
        {
            return Math.Round(value / grid, MidpointRounding.AwayFromZero) * grid;
        }

        public static string DigitsOnly(this string value)
        {
            return new string(value.Where(c => c >= '0' && c <= '9').ToArray());
        }

        /// <summary>
        /// '|' is the line break of a label text.
        /// </summary>
        public static string ToSyrifenNewLine(this string value)
        {
            return value.Replace("\r\n", "|");
        }

        public static string ToWinNewLine(this string value)
        {
            return value.Replace("|", "\r\n");
        }
    }
}
