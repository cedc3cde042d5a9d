// Builders draw upright pictures with (0,0) at the top left and y going down; SetPixel puts (x, y) at (X + x, Y + y), or under RotatedPrint at (X + y, Y - 1 - x) (a quarter turn counter-clockwise, X/Y its bottom-left corner). Rows are stored top-down: the editor's canvas is flipped vertically and Element flips its picture back.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace StickEditor.Classes
{
    /// <summary>
    /// Monochrome label surface: one colour index per pixel (0 background, 1 pixel colour, 2 text
    /// colour). The WriteableBitmap handed out is frozen, so pictures built on a pool thread can be
    /// shown on the UI thread; it is rebuilt after any change.
    /// </summary>
    public class ScaledBitmap
    {
        private readonly byte[] _pixels;
        private readonly Color[] _colors;
        private WriteableBitmap _writeableBitmap;
        private bool _changed = true;

        /// <summary>
        /// An element's own picture: transparent background, ink in pixelColor.
        /// </summary>
        public ScaledBitmap(int width, int height, Color pixelColor)
            : this(width, height, new[] { Colors.Transparent, pixelColor, pixelColor })
        {
        }

        /// <summary>
        /// A label surface that elements are drawn into one after another (preview, Lite, receipt).
        /// </summary>
        public ScaledBitmap(int width, int height, Color pixelColor, Color textPixelColor, Color backColor)
            : this(width, height, new[] { backColor, pixelColor, textPixelColor })
        {
        }

        private ScaledBitmap(int width, int height, Color[] colors)
        {
            Width = width;
            Height = height;
            // Until a caller sets a box, the whole bitmap is the box.
            FixDrawWidth = width;
            FixDrawHeight = height;
            CurentColor = 1;
            _colors = colors;
            _pixels = new byte[width * height];
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// Origin of the element being drawn, in pixels from the top left of the bitmap.
        /// </summary>
        public int X { get; set; }
        public int Y { get; set; }

        public bool RotatedPrint { get; set; }

        /// <summary>
        /// Colour index the next pixels are drawn in: 1 pixel colour, 2 text colour.
        /// </summary>
        public int CurentColor { get; set; }

        /// <summary>
        /// Size of the element's upright picture; pixels outside it are not drawn.
        /// </summary>
        public int FixDrawWidth { get; set; }
        public int FixDrawHeight { get; set; }

        public WriteableBitmap WriteableBitmap
        {
            get
            {
                if (_changed)
                {
                    UpdateOutputImage();
                }
                return _writeableBitmap;
            }
        }

        /// <summary>
        /// Value 0 clears the pixel, any other value inks it in CurentColor.
        /// </summary>
        public void SetPixel(int x, int y, byte value)
        {
            if (x < 0 || y < 0 || x >= FixDrawWidth || y >= FixDrawHeight)
            {
                return;
            }
            var px = RotatedPrint ? X + y : X + x;
            var py = RotatedPrint ? Y - 1 - x : Y + y;
            if (px < 0 || py < 0 || px >= Width || py >= Height)
            {
                return;
            }
            _pixels[px + py * Width] = value == 0 ? (byte)0 : (byte)CurentColor;
            _changed = true;
        }

        /// <summary>
        /// Draws rows of size bits packed one after another, least significant bit first; a clear
        /// bit is ink, as in the device's icon tables.
        /// </summary>
        public void DrawBits(byte[] bits, int size)
        {
            for (var i = 0; i < bits.Length * 8; i++)
            {
                if ((bits[i / 8] >> (i % 8) & 1) == 0)
                {
                    SetPixel(i % size, i / size, 255);
                }
            }
        }

        /// <summary>
        /// Builds a new frozen WriteableBitmap from the drawn pixels.
        /// </summary>
        public void UpdateOutputImage()
        {
            var data = new byte[_pixels.Length * 4];
            for (var i = 0; i < _pixels.Length; i++)
            {
                var at = i * 4;
                var color = _colors[_pixels[i]];
                data[at] = color.B;
                data[at + 1] = color.G;
                data[at + 2] = color.R;
                data[at + 3] = color.A;
            }
            var bitmap = new WriteableBitmap(Width, Height, 96, 96, PixelFormats.Bgra32, null);
            bitmap.WritePixels(new Int32Rect(0, 0, Width, Height), data, Width * 4, 0);
            bitmap.Freeze();
            _writeableBitmap = bitmap;
            _changed = false;
        }
    }
}
