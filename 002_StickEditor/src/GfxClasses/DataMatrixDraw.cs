using System;
using System.Collections.Generic;
using ZXing;
using ZXing.Common;
using ZXing.Datamatrix;
using ZXing.Datamatrix.Encoder;

namespace StickEditor.GfxClasses
{
    /// <summary>
    /// A square Data Matrix symbol encoded by ZXing.Net. Data that starts with GS (char 29) is GS1
    /// data: it is encoded with FNC1 first and FNC1 for each further GS. Only the module matrix
    /// is kept, so the static size methods need no System.Drawing.
    /// </summary>
    public class DataMatrixDraw
    {
        private const char Gs = (char)29;

        // Glyph size of font_s_8x19, the font BaseBarcode writes GS1 text in.
        private const int SignCharWidth = 8;
        private const int SignCharHeight = 19;

        private readonly BitMatrix matrix;

        public DataMatrixDraw(string input)
        {
            matrix = Encode(input);
        }

        /// <summary>
        /// The symbol at one pixel a module: dark modules black, light ones white.
        /// </summary>
        public System.Drawing.Bitmap Image
        {
            get
            {
                var bitmap = new System.Drawing.Bitmap(matrix.Width, matrix.Height);
                for (var x = 0; x < matrix.Width; x++)
                {
                    for (var y = 0; y < matrix.Height; y++)
                    {
                        bitmap.SetPixel(x, y, matrix[x, y] ? System.Drawing.Color.Black : System.Drawing.Color.White);
                    }
                }
                return bitmap;
            }
        }

        /// <summary>
        /// Scales source to width x height, each pixel taken from the nearest source pixel so that
        /// modules stay sharp. Mode 1 keeps the modules square: the symbol is scaled by the smaller
        /// ratio and sits in the top-left corner, the rest (room for the sign) stays empty. Any
        /// other mode stretches it over the whole size.
        /// </summary>
        public System.Drawing.Bitmap ResizeBitmap(System.Drawing.Bitmap source, int width, int height, int mode)
        {
            double scaleX = (double)width / source.Width, scaleY = (double)height / source.Height;
            if (mode == 1)
            {
                scaleX = scaleY = Math.Min(scaleX, scaleY);
            }
            var result = new System.Drawing.Bitmap(width, height);
            for (var x = 0; x < width; x++)
            {
                for (var y = 0; y < height; y++)
                {
                    int sourceX = (int)(x / scaleX), sourceY = (int)(y / scaleY);
                    if (sourceX < source.Width && sourceY < source.Height)
                    {
                        result.SetPixel(x, y, source.GetPixel(sourceX, sourceY));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Modules per side of the symbol for input; 0 when there is nothing to encode or more than
        /// the largest symbol holds.
        /// </summary>
        public static int GetWidthFromString(string input)
        {
            try
            {
                return Encode(input).Width;
            }
            catch (ArgumentException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Height in pixels of the sign, the data written out under a symbol size pixels wide: as
        /// many lines of font_s_8x19 as the characters need (GS is not written), 0 for no data or
        /// a symbol narrower than one character.
        /// </summary>
        public static int GetSignSizeFromString(string input, int size)
        {
            var chars = input.Replace(Gs.ToString(), "").Length;
            var charsPerLine = size / SignCharWidth;
            if (chars == 0 || charsPerLine == 0)
            {
                return 0;
            }
            return (chars + charsPerLine - 1) / charsPerLine * SignCharHeight;
        }

        private static BitMatrix Encode(string input)
        {
            var hints = new Dictionary<EncodeHintType, object>
            {
                { EncodeHintType.DATA_MATRIX_SHAPE, SymbolShapeHint.FORCE_SQUARE }
            };
            if (input.Length > 0 && input[0] == Gs)
            {
                // ZXing writes the leading FNC1 itself and turns every further GS into FNC1.
                hints[EncodeHintType.DATA_MATRIX_COMPACT] = true;
                hints[EncodeHintType.GS1_FORMAT] = true;
                input = input.Substring(1);
            }
            return new DataMatrixWriter().encode(input, BarcodeFormat.DATA_MATRIX, 0, 0, hints);
        }
    }
}
