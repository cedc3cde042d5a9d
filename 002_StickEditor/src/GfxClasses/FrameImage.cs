using System;
using System.Windows.Media.Imaging;
using StickEditor.Classes;
using StickEditor.Elements;

namespace StickEditor.GfxClasses
{
    /// <summary>
    /// Rectangular frame whose four sides are BorderThickness pixels wide.
    /// </summary>
    public class FrameImage : IGfxBuilder
    {
        private readonly System.Windows.Media.Color _pixelColor;

        public FrameImage(int borderThickness, System.Windows.Media.Color pixelColor)
        {
            // The thickness is set first: LineImage.SetDefaultSizes derives its height from it.
            BorderThickness = borderThickness;
            _pixelColor = pixelColor;
            SetDefaultSizes();
        }

        protected int Width { get; set; }
        protected int Height { get; set; }
        protected int BorderThickness { get; set; }

        /// <summary>
        /// As wide as a new line and half as high, so it fits the lowest label (30 units).
        /// </summary>
        protected virtual void SetDefaultSizes()
        {
            Width = Settings.DefaultFrameW * 8;
            Height = Width / 2;
        }

        protected virtual void DrawFigure(ScaledBitmap sb)
        {
            for (var x = 0; x < Width; x++)
            {
                for (var y = 0; y < Height; y++)
                {
                    if (x < BorderThickness || y < BorderThickness || x >= Width - BorderThickness || y >= Height - BorderThickness)
                    {
                        sb.SetPixel(x, y, 255);
                    }
                }
            }
        }

        public int GetThicknes()
        {
            return BorderThickness;
        }

        /// <summary>
        /// The height is applied again, so a line takes the height of its new thickness.
        /// </summary>
        public void SetThicknes(int thickness)
        {
            BorderThickness = thickness;
            SetHeight(Height);
        }

        #region IGfxBuilder Members

        public WriteableBitmap GetImage()
        {
            var image = new ScaledBitmap(Width, Height, _pixelColor);
            DrawImage(image);
            return image.WriteableBitmap;
        }

        public virtual int DrawImage(ScaledBitmap image)
        {
            DrawFigure(image);
            return Height;
        }

        /// <summary>
        /// A side is never shorter than the two borders across it.
        /// </summary>
        public int SetWidth(int width)
        {
            Width = Math.Max(width, (int)GetMinWidth());
            return Width;
        }

        public virtual int SetHeight(int height)
        {
            Height = Math.Max(height, (int)GetMinHeight());
            return Height;
        }

        public int GetWidth()
        {
            return Width;
        }

        public int GetHeight()
        {
            return Height;
        }

        public double GetMinWidth()
        {
            return 2 * BorderThickness;
        }

        public double GetMaxWidth()
        {
            return double.MaxValue;
        }

        public virtual double GetMinHeight()
        {
            return 2 * BorderThickness;
        }

        public virtual double GetMaxHeight()
        {
            return double.MaxValue;
        }

        #endregion
    }
}
