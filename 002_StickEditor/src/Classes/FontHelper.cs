using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace StickEditor.Classes
{
    /// <summary>
    /// The device fonts. Every glyph fills a cell whose size is in the font's name (font_s_8x16 is
    /// 8 wide and 16 high). Glyphs are rasterised from a system face on first use (s fonts: sans
    /// serif, m fonts: bold monospaced) and kept for all threads.
    /// </summary>
    public class FontHelper
    {
        private static readonly Dictionary<(Font, char), byte[]> Glyphs = new Dictionary<(Font, char), byte[]>();

        public static int GetFontWidth(Font font)
        {
            return CellSize(font, 0);
        }

        public static int GetFontHight(Font font)
        {
            return CellSize(font, 1);
        }

        private static int CellSize(Font font, int index)
        {
            // "font_s_12x20" gives 12 and 20.
            return int.Parse(font.ToString().Split('_')[2].Split('x')[index]);
        }

        /// <summary>
        /// The glyph as rows of its cell, one byte per pixel, 1 = ink. scale magnifies every pixel,
        /// rotate turns the glyph by quarter turns counter-clockwise (rows are then the cell height
        /// wide).
        /// </summary>
        public static byte[] GetLetter(char c, Font font, int scale, int rotate)
        {
            int w = GetFontWidth(font), h = GetFontHight(font);
            var letter = (byte[])Glyph(c, font).Clone();
            for (var turn = 0; turn < (rotate % 4 + 4) % 4; turn++)
            {
                var turned = new byte[w * h];
                for (var x = 0; x < w; x++)
                {
                    for (var y = 0; y < h; y++)
                    {
                        turned[y + (w - 1 - x) * h] = letter[x + y * w];
                    }
                }
                letter = turned;
                (w, h) = (h, w);
            }
            if (scale <= 1)
            {
                return letter;
            }
            var scaled = new byte[w * h * scale * scale];
            for (var i = 0; i < scaled.Length; i++)
            {
                scaled[i] = letter[i % (w * scale) / scale + i / (w * scale) / scale * w];
            }
            return scaled;
        }

        /// <summary>
        /// Draws text ('|' starts a new line) within width, lines aligned as given (Stretch spreads
        /// the characters over the width). The block ends at the bottom of the drawing box
        /// (FixDrawHeight), under the bars of a DataBar symbol.
        /// </summary>
        public static void GetBitmap(string text, Font font, int width, ScaledBitmap image, HorizontalAlignment alignment)
        {
            var lines = text.Split('|');
            DrawLines(lines, font, Math.Min(width, image.FixDrawWidth), image.FixDrawHeight - lines.Length * GetFontHight(font), image, alignment);
        }

        /// <summary>
        /// Draws the lines from row top of the picture down; returns the height they take.
        /// </summary>
        internal static int DrawLines(string[] lines, Font font, int width, int top, ScaledBitmap image, HorizontalAlignment alignment)
        {
            int w = GetFontWidth(font), h = GetFontHight(font);
            for (var i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                var free = width - line.Length * w;
                var step = alignment == HorizontalAlignment.Stretch && line.Length > 1 && free > 0
                    ? (double)(width - w) / (line.Length - 1)
                    : w;
                var left = alignment == HorizontalAlignment.Right ? free : alignment == HorizontalAlignment.Center ? free / 2 : 0;
                for (var n = 0; n < line.Length; n++)
                {
                    var letter = Glyph(line[n], font);
                    var x0 = left + (int)(n * step);
                    for (var x = 0; x < w; x++)
                    {
                        for (var y = 0; y < h; y++)
                        {
                            if (letter[x + y * w] == 1)
                            {
                                image.SetPixel(x0 + x, top + i * h + y, 255);
                            }
                        }
                    }
                }
            }
            return lines.Length * h;
        }

        private static byte[] Glyph(char c, Font font)
        {
            lock (Glyphs)
            {
                if (!Glyphs.TryGetValue((font, c), out var letter))
                {
                    letter = Render(c, font);
                    Glyphs[(font, c)] = letter;
                }
                return letter;
            }
        }

        /// <summary>
        /// The face's line height is fitted to the cell height; the ink is centred in the cell less
        /// one column of spacing, and a wider glyph is squeezed by merging neighbouring columns.
        /// </summary>
        private static byte[] Render(char c, Font font)
        {
            int w = GetFontWidth(font), h = GetFontHight(font);
            var letter = new byte[w * h];
            var mono = font >= Font.font_m_8x16;
            var style = mono ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular;
            using (var family = mono ? FontFamily.GenericMonospace : FontFamily.GenericSansSerif)
            using (var face = new System.Drawing.Font(family, h * family.GetEmHeight(style) / (float)family.GetLineSpacing(style), style, GraphicsUnit.Pixel))
            using (var bitmap = new Bitmap(3 * h, h))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var format = StringFormat.GenericTypographic)
            {
                graphics.Clear(Color.White);
                graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                graphics.DrawString(c.ToString(), face, Brushes.Black, h, 0, format);

                int left = bitmap.Width, right = -1;
                for (var x = 0; x < bitmap.Width; x++)
                {
                    for (var y = 0; y < h; y++)
                    {
                        if (bitmap.GetPixel(x, y).R < 128)
                        {
                            left = Math.Min(left, x);
                            right = x;
                        }
                    }
                }
                var inkWidth = right - left + 1;
                var cellWidth = Math.Min(w - 1, inkWidth);
                var offset = (w - 1 - cellWidth) / 2;
                for (var x = left; x <= right; x++)
                {
                    for (var y = 0; y < h; y++)
                    {
                        if (bitmap.GetPixel(x, y).R < 128)
                        {
                            letter[offset + (x - left) * cellWidth / inkWidth + y * w] = 1;
                        }
                    }
                }
            }
            return letter;
        }
    }
}
