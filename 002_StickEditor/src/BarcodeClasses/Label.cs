using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using StickEditor.Classes;
using StickEditor.Elements;

namespace StickEditor.BarcodeClasses
{
    /// <summary>
    /// Text in a device font, a line for each '|' (the stored line break), aligned within Width.
    /// </summary>
    public class Label : IGfxBuilder
    {
        private string _text;
        private Font _font;
        private int _height;
        private readonly System.Windows.Media.Color _pixelColor;

        public Label(string text, Font font)
            : this(text, font, Settings.PixelColor)
        {
        }

        public Label(string text, Font font, System.Windows.Media.Color pixelColor)
        {
            _text = text;
            _font = font;
            _pixelColor = pixelColor;
            HorisontalAligment = HorizontalAlignment.Left;
        }

        public HorizontalAlignment HorisontalAligment { get; set; }

        /// <summary>
        /// Width in pixels the lines are aligned in; while it is 0 the text is as wide as it is.
        /// </summary>
        public int Width { get; set; }

        public void SetText(string text)
        {
            _text = text;
        }

        public void SetFont(Font font)
        {
            _font = font;
        }

        public Font GetFont()
        {
            return _font;
        }

        private string[] Lines
        {
            get { return _text.Split('|'); }
        }

        private int LineWidth
        {
            get { return Width > 0 ? Width : Lines.Max(line => line.Length) * FontHelper.GetFontWidth(_font); }
        }

        #region IGfxBuilder Members

        /// <summary>
        /// The picture is at least one character cell, so an empty text still has a size.
        /// </summary>
        public WriteableBitmap GetImage()
        {
            var height = _height > 0 ? _height : Lines.Length * FontHelper.GetFontHight(_font);
            var image = new ScaledBitmap(Math.Max(LineWidth, FontHelper.GetFontWidth(_font)),
                Math.Max(height, FontHelper.GetFontHight(_font)), _pixelColor);
            DrawImage(image);
            return image.WriteableBitmap;
        }

        /// <summary>
        /// Draws the lines from the bitmap's X/Y and returns the height they take.
        /// </summary>
        public int DrawImage(ScaledBitmap image)
        {
            return FontHelper.DrawLines(Lines, _font, LineWidth, 0, image, HorisontalAligment);
        }

        public int SetWidth(int width)
        {
            Width = width;
            return Width;
        }

        public int SetHeight(int height)
        {
            _height = height;
            return _height;
        }

        public int GetWidth()
        {
            return Width;
        }

        public int GetHeight()
        {
            return _height;
        }

        /// <summary>
        /// At least one character cell; no upper limit.
        /// </summary>
        public double GetMinWidth()
        {
            return FontHelper.GetFontWidth(_font);
        }

        public double GetMaxWidth()
        {
            return double.MaxValue;
        }

        public double GetMinHeight()
        {
            return FontHelper.GetFontHight(_font);
        }

        public double GetMaxHeight()
        {
            return double.MaxValue;
        }

        #endregion
    }
}
