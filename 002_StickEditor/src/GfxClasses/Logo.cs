using System.Windows.Media.Imaging;
using StickEditor.Classes;
using StickEditor.Data;
using StickEditor.Elements;

namespace StickEditor.GfxClasses
{
    /// <summary>
    /// The stored logo or pictogram LogoId, drawn at its own size.
    /// </summary>
    public class Logo : IGfxBuilder
    {
        private int _logoId;
        private LogoImage _logoImage;
        private ScaledBitmap _scaledBitmap;

        /// <summary>
        /// Without drawImmediately the logo is read and drawn on first use.
        /// </summary>
        public Logo(int logoId, bool drawImmediately)
        {
            _logoId = logoId;
            if (drawImmediately)
            {
                CreateImage();
            }
        }

        public int LogoId
        {
            get { return _logoId; }
            set
            {
                if (_logoId != value)
                {
                    _logoId = value;
                    CreateImage();
                }
            }
        }

        /// <summary>
        /// An unknown id gives the blank picture DataLayer returns for it.
        /// </summary>
        private LogoImage Picture
        {
            get
            {
                if (_logoImage == null)
                {
                    CreateImage();
                }
                return _logoImage;
            }
        }

        private void CreateImage()
        {
            _logoImage = DataLayer.Instance.LogoImageGetOrDefault(_logoId);
            _scaledBitmap = new ScaledBitmap(_logoImage.ImageW, _logoImage.ImageH, Settings.PixelColor);
            DrawImage(_scaledBitmap);
        }

        #region IGfxBuilder Members

        public WriteableBitmap GetImage()
        {
            if (_scaledBitmap == null)
            {
                CreateImage();
            }
            return _scaledBitmap.WriteableBitmap;
        }

        public int DrawImage(ScaledBitmap image)
        {
            for (var x = 0; x < Picture.ImageW; x++)
            {
                for (var y = 0; y < Picture.ImageH; y++)
                {
                    if (Picture.GetPixel(x, y))
                    {
                        image.SetPixel(x, y, 255);
                    }
                }
            }
            return Picture.ImageH;
        }

        /// <summary>
        /// The size is the picture's; requested sizes are ignored.
        /// </summary>
        public int SetWidth(int width)
        {
            return Picture.ImageW;
        }

        public int SetHeight(int height)
        {
            return Picture.ImageH;
        }

        /// <summary>
        /// Negative: Element.MySizeChanded pushes no size into a fixed picture.
        /// </summary>
        public int GetWidth()
        {
            return -1;
        }

        public int GetHeight()
        {
            return -1;
        }

        public double GetMinWidth()
        {
            return Picture.ImageW;
        }

        public double GetMaxWidth()
        {
            return Picture.ImageW;
        }

        public double GetMinHeight()
        {
            return Picture.ImageH;
        }

        public double GetMaxHeight()
        {
            return Picture.ImageH;
        }

        #endregion
    }
}
