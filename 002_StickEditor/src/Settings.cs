using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace StickEditor
{
    /// <summary>
    /// Label constants and the database in use. Not the user settings: those are
    /// Properties.Settings. The colours are properties, not fields, so that reading BaseName
    /// (DataLayer) loads no WPF assembly.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// Ink of graphics, barcodes and free text.
        /// </summary>
        public static Color PixelColor => Colors.Black;

        /// <summary>
        /// Ink of the fields filled from the good, so the preview tells them from fixed content.
        /// </summary>
        public static Color TextPixelColor => Colors.Navy;

        /// <summary>
        /// Paper of the label preview.
        /// </summary>
        public static Color StickPreviewColor => Colors.White;

        public static Color SelectBorderColor => Colors.Red;
        public static Color DeSelectBorderColor => Colors.LightGray;
        public static double SelectBorderThickness = 1;

        public static Color StickGridColorMaxCell => Color.FromRgb(0xA0, 0xA0, 0xA0);
        public static Color StickGridColorMinCell => Color.FromRgb(0xE0, 0xE0, 0xE0);

        /// <summary>
        /// Label width in label units (8 px, 1 mm).
        /// </summary>
        public static int DefaultStickWmm = 58;

        /// <summary>
        /// Length of a new line in label units: the editor canvas width.
        /// </summary>
        public static int DefaultFrameW = DefaultStickWmm - 4;

        public static double DpiX = 96;
        public static double DpiY = 96;

        /// <summary>
        /// The template database. The start replaces it with Properties.Settings.Default.BaseName.
        /// </summary>
        public static string BaseName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sticks.db");

        /// <summary>
        /// Ids of the element producers the editor offers: the text fields, the RST sign, pictogram
        /// and logotype, line and frame, free text, and the barcodes.
        /// </summary>
        public static List<int> IncludedElements = new List<int>
        {
            1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
            21, 22, 23, 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39,
            74, 75, 76, 77,
            121, 122, 123, 124, 125, 126, 128, 129, 130, 131
        };
    }
}
