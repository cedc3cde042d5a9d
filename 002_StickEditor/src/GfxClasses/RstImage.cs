/*
 * Draws a fixed 72 by 80 certification mark: a 72-pixel icon from one of two built-in bit tables,
 * picked by logo id, with the certification text centred below it in Font.font_s_8x16. The picture
 * goes into a private ScaledBitmap and is redrawn whenever the logo id or the text changes;
 * GetImage draws on demand if nothing has been drawn yet. DrawImage draws the same content into a
 * caller's ScaledBitmap instead. The size never changes: the setters ignore their argument, and
 * GetWidth and GetHeight report -1, which Element.MySizeChanded treats as "leave this builder's
 * size alone".
 */
using System.Drawing;
using System.Windows.Media.Imaging;
using StickEditor.Classes;
using StickEditor.Elements;

namespace StickEditor.GfxClasses
{
    /// <summary>
    /// Класс графического представление для знака сертификации
    /// </summary>
    internal class RstImage : IGfxBuilder
    {
        /// <summary>
        /// Holds the current picture. It stays null until the first draw when the constructor is
        /// told not to draw, and GetImage fills it then.
        /// </summary>
        private ScaledBitmap _scaledBitmap;
        private int _logoId;
        private string _certificationSymbol;

        private RstImage()
        {
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public RstImage( int logoId, string certificationSymbol, bool drawImmediately = true)
        {
            // Both values are stored before any drawing, so a deferred draw from GetImage later
            // uses the same id and text.
            _certificationSymbol = certificationSymbol;
            _logoId = logoId; 
            if (drawImmediately)
            {
                CreateImgae(_logoId, _certificationSymbol, Settings.PixelColor); 
            }
         }

        /// <summary>
        /// Идентификатор логотипа
        /// </summary>
        // ReSharper disable once ConvertToAutoProperty
        public int LogoId
        {
            get { return _logoId; }
            set
            {
                // Assigning the same id does nothing. A new id draws a new bitmap at once, so the
                // next GetImage, and RstElement's RefreshBrush, show the new icon.
                if ( _logoId != value)
                {
                    _logoId = value;
                    CreateImgae(_logoId, _certificationSymbol, Settings.PixelColor);
                }
            }
        }

        /// <summary>
        /// Строка с подписью под знаком сертификации
        /// </summary>
        public string CertificationSymbol
        {
            get { return _certificationSymbol; }
            set
            {
                // String inequality compares contents, so only real text changes redraw; null and
                // an empty string count as different.
                if ( _certificationSymbol != value)
                {
                    _certificationSymbol = value;
                    CreateImgae(_logoId, _certificationSymbol, Settings.PixelColor);
                }
            }
        }

        #region Image builders

        /// <summary>Создание изображения</summary>
        /// <param name="logoId">идентификатор логотипа</param>
        /// <param name="certificationSymbol">подпись под знаком</param>
        /// <param name="color">Цвет</param>
        private void CreateImgae(int logoId, string certificationSymbol, System.Windows.Media.Color color)
        {
            _logoId = logoId;
            // Every call starts from a new 72 by 80 bitmap, so nothing of the previous picture
            // carries over. The 80 rows leave 16 below row 64, where the label is placed.
            const int width = 72;
            const int height = 80;
            _scaledBitmap = new ScaledBitmap( width, height,  color);

            Draw(_logoId, _scaledBitmap, certificationSymbol);
        }

        private void Draw(int logoId, ScaledBitmap sBitmap, string certSymbol, bool upSideDown = false)
        {
            const int iconSize = 72;
            // Id 2 picks Black; every other id, including 0 and negative ones, picks White.
            var byteImage = logoId == 2? Black: White;

            // The chosen table and the icon size 72 are passed to DrawBits as they are.
            sBitmap.DrawBits(byteImage, iconSize);

            // The label is as wide as the icon and centred, so the text sits centred under the
            // icon.
            var label = new BarcodeClasses.Label(certSymbol, Font.font_s_8x16)
            {
                HorisontalAligment = System.Windows.HorizontalAlignment.Center,
                Width = 72,
            };

            // upSideDown is true only on the DrawImage path. There the position moves 64 further
            // along X when the caller's bitmap has RotatedPrint set, and along Y otherwise, so the
            // label lands 64 past wherever the caller placed the icon. The caller's X or Y stays
            // moved after the call returns. The own-bitmap path sets Y to 64 outright.
            if (upSideDown)
            {
                if (sBitmap.RotatedPrint)
                {
                    sBitmap.X += 64;
                }
                else
                {
                    sBitmap.Y += 64; 
                }
            }
            else
            {
                sBitmap.Y = 64;
            }          
            label.DrawImage(sBitmap);
       
            // Runs only after both icon and label are drawn into the bitmap.
            sBitmap.UpdateOutputImage();
        }

        #endregion

        #region IGfxBuilder Members
        // ReSharper disable once InconsistentNaming
        public WriteableBitmap GetImage()
        {
            // The path taken when the constructor was told not to draw: the first request draws
            // with the stored id and text.
            if (_scaledBitmap == null)
            {
                CreateImgae(_logoId, _certificationSymbol, Settings.PixelColor);
            }

            return _scaledBitmap.WriteableBitmap; 
        }

        /// <summary>
        /// Draws into the caller's bitmap and leaves the private one untouched. It returns 80, the
        /// same fixed height that GetMinHeight and GetMaxHeight report.
        /// </summary>
        public int DrawImage(ScaledBitmap image)
        {
            Draw(_logoId, image, _certificationSymbol, true);

            return 80;
        }

        /// <summary>
        /// Both setters ignore the requested size and report the fixed 72 and 80, so nothing
        /// changes.
        /// </summary>
        public int SetWidth( int width)
        {
            return 72;
        }

        public int SetHeight( int height)
        {
            return 80;
        }

        /// <summary>
        /// The -1 from both getters makes Element.MySizeChanded skip this builder, so resizing the
        /// field never reaches it.
        /// </summary>
        public int GetWidth()
        {
            return -1;
        }

        public int GetHeight()
        {
            return -1;
        }

        /// <summary>
        /// Minimum and maximum agree, 72 wide and 80 high; Element's getters swap them when the
        /// field is rotated.
        /// </summary>
        public double GetMinWidth()
        {
            return 72;
        }

        public double GetMaxWidth()
        {
            return 72;
        }

        public double GetMinHeight()
        {
            return 80;
        }

        public double GetMaxHeight()
        {
            return 80;
        }

        #endregion

        /// <summary>
        /// Icon bits used when the logo id is 2, passed unchanged to DrawBits with size 72.
        /// </summary>
        private static readonly byte[] Black =
        {
            255,
            255,
            255,
            000,
            000,
            240,
            255,
            255,
            255,

            255,
            255,
            007,
            000,
            000,
            000,
            254,
            255,
            255,
            255,

            255,
            001,
            000,
            000,
            000,
            240,
            255,
            255,
            255,

            063,
            000,
            000,
            000,
            000,
            128,
            255,
            255,
            255,

            031,
            000,
            000,
            000,
            000,
            000,
            254,
            255,
            255,

            007,
            000,
            000,
            000,
            000,
            000,
            248,
            255,
            255,

            003,
            000,
            000,
            000,
            000,
            000,
            240,
            255,
            255,

            001,
            000,
            000,
            000,
            000,
            000,
            192,
            255,
            255,

            000,
            000,
            000,
            000,
            000,
            000,
            192,
            255,
            127,

            000,
            000,
            000,
            000,
            000,
            000,
            192,
            255,
            063,

            000,
            000,
            000,
            000,
            000,
            000,
            192,
            255,
            031,

            000,
            000,
            000,
            000,
            000,
            000,
            192,
            255,
            015,

            000,
            000,
            000,
            000,
            000,
            000,
            192,
            255,
            015,

            224,
            031,
            000,
            000,
            000,
            000,
            192,
            255,
            007,

            240,
            127,
            000,
            000,
            063,
            000,
            192,
            255,
            007,

            248,
            255,
            000,
            192,
            255,
            015,
            192,
            255,
            003,

            252,
            255,
            000,
            240,
            255,
            127,
            192,
            255,
            003,

            126,
            240,
            001,
            248,
            255,
            255,
            193,
            255,
            003,

            062,
            224,
            001,
            252,
            255,
            255,
            199,
            255,
            001,

            030,
            192,
            003,
            254,
            255,
            255,
            255,
            255,
            001,

            015,
            192,
            003,
            255,
            255,
            255,
            255,
            255,
            001,

            015,
            192,
            003,
            255,
            255,
            031,
            000,
            192,
            001,

            015,
            192,
            131,
            255,
            255,
            031,
            000,
            192,
            000,

            015,
            192,
            131,
            255,
            255,
            031,
            000,
            192,
            000,

            015,
            192,
            131,
            255,
            255,
            031,
            000,
            192,
            000,

            015,
            224,
            193,
            255,
            255,
            031,
            000,
            192,
            000,

            079,
            240,
            193,
            255,
            255,
            031,
            000,
            192,
            000,

            207,
            255,
            192,
            255,
            255,
            255,
            001,
            252,
            000,

            207,
            127,
            192,
            255,
            255,
            255,
            001,
            252,
            000,

            207,
            063,
            192,
            255,
            255,
            255,
            001,
            252,
            000,

            207,
            015,
            192,
            255,
            255,
            255,
            001,
            252,
            000,

            015,
            000,
            128,
            255,
            255,
            255,
            001,
            252,
            000,

            015,
            000,
            128,
            255,
            255,
            255,
            001,
            252,
            001,

            015,
            000,
            128,
            255,
            255,
            255,
            001,
            252,
            001,

            015,
            000,
            000,
            255,
            255,
            255,
            001,
            252,
            001,

            015,
            000,
            000,
            254,
            255,
            255,
            255,
            255,
            001,

            015,
            000,
            000,
            252,
            255,
            255,
            255,
            255,
            003,

            015,
            000,
            000,
            252,
            255,
            255,
            231,
            255,
            003,

            015,
            000,
            000,
            240,
            255,
            255,
            224,
            255,
            003,

            014,
            000,
            000,
            224,
            255,
            031,
            224,
            255,
            007,

            014,
            000,
            000,
            128,
            255,
            001,
            224,
            255,
            007,

            012,
            000,
            000,
            000,
            000,
            000,
            224,
            255,
            015,

            000,
            000,
            000,
            000,
            000,
            000,
            224,
            255,
            031,

            000,
            000,
            000,
            000,
            000,
            000,
            224,
            255,
            031,

            000,
            000,
            000,
            000,
            000,
            000,
            224,
            255,
            063,

            000,
            000,
            000,
            000,
            000,
            000,
            224,
            255,
            127,

            000,
            000,
            000,
            000,
            000,
            000,
            224,
            255,
            255,

            000,
            000,
            000,
            000,
            000,
            000,
            224,
            255,
            255,
            001,

            000,
            000,
            000,
            000,
            000,
            000,
            224,
            255,
            255,
            003,

            000,
            000,
            000,
            000,
            000,
            000,
            240,
            255,
            255,
            015,

            000,
            000,
            000,
            000,
            000,
            000,
            252,
            255,
            255,
            031,

            000,
            000,
            000,
            000,
            000,
            000,
            255,
            255,
            255,
            127,

            000,
            000,
            000,
            000,
            000,
            224,
            255,
            255,
            255,
            255,
            003,

            000,
            000,
            000,
            252,
            255,
            255,
            255,
            255,
            031,

            000,
            000,
            192,
            255,
            255,
            255
        };

        /// <summary>
        /// Icon bits used for every logo id other than 2, passed to DrawBits the same way as Black.
        /// </summary>
        private static readonly byte[] White =
        {
            255,
            255,
            127,
            000,
            000,
            240,
            255,
            255,
            255,

            255,
            255,
            007,
            000,
            000,
            000,
            254,
            255,
            255,
            255,

            255,
            000,
            224,
            015,
            000,
            240,
            255,
            255,
            255,

            031,
            128,
            255,
            255,
            015,
            128,
            255,
            255,
            255,

            015,
            248,
            255,
            255,
            255,
            000,
            254,
            255,
            255,

            007,
            254,
            255,
            255,
            255,
            007,
            248,
            255,
            255,

            129,
            255,
            255,
            255,
            255,
            063,
            240,
            255,
            255,

            224,
            255,
            255,
            255,
            255,
            255,
            192,
            255,
            127,

            240,
            255,
            255,
            255,
            255,
            255,
            195,
            255,
            063,

            248,
            255,
            255,
            255,
            255,
            255,
            199,
            255,
            031,

            252,
            255,
            255,
            255,
            255,
            255,
            199,
            255,
            015,

            126,
            248,
            255,
            255,
            255,
            255,
            199,
            255,
            015,

            015,
            192,
            255,
            063,
            000,
            252,
            199,
            255,
            135,

            003,
            128,
            255,
            015,
            000,
            192,
            199,
            255,
            071,

            001,
            000,
            255,
            003,
            000,
            000,
            198,
            255,
            067,

            000,
            000,
            252,
            193,
            255,
            007,
            192,
            255,
            099,

            000,
            000,
            252,
            240,
            255,
            063,
            192,
            255,
            097,

            128,
            015,
            120,
            248,
            255,
            255,
            192,
            255,
            113,

            192,
            031,
            056,
            252,
            255,
            255,
            195,
            255,
            113,

            224,
            031,
            024,
            254,
            255,
            255,
            207,
            255,
            112,

            224,
            063,
            024,
            255,
            255,
            255,
            255,
            255,
            120,

            224,
            063,
            008,
            255,
            255,
            015,
            000,
            192,
            120,

            224,
            063,
            136,
            255,
            255,
            015,
            000,
            192,
            120,

            224,
            063,
            136,
            255,
            255,
            207,
            255,
            207,
            120,

            224,
            031,
            136,
            255,
            255,
            015,
            252,
            192,
            120,

            224,
            015,
            192,
            255,
            255,
            015,
            252,
            192,
            120,

            032,
            007,
            192,
            255,
            255,
            255,
            252,
            252,
            120,

            032,
            000,
            196,
            255,
            255,
            255,
            252,
            252,
            120,

            032,
            000,
            198,
            255,
            255,
            255,
            252,
            252,
            120,

            032,
            000,
            199,
            255,
            255,
            255,
            252,
            252,
            120,

            032,
            128,
            207,
            255,
            255,
            255,
            252,
            252,
            120,

            032,
            192,
            143,
            255,
            255,
            255,
            252,
            252,
            120,

            096,
            248,
            143,
            255,
            255,
            255,
            252,
            252,
            120,

            224,
            255,
            143,
            255,
            255,
            255,
            000,
            252,
            112,

            224,
            255,
            031,
            255,
            255,
            255,
            000,
            252,
            113,

            224,
            255,
            031,
            254,
            255,
            255,
            255,
            255,
            113,

            224,
            255,
            063,
            252,
            255,
            255,
            255,
            255,
            097,

            224,
            255,
            063,
            252,
            255,
            255,
            227,
            255,
            227,

            224,
            255,
            127,
            240,
            255,
            255,
            224,
            255,
            195,

            224,
            255,
            255,
            224,
            255,
            031,

            224,
            255,
            199,
            224,
            255,
            255,
            129,
            255,
            001,

            224,
            255,
            135,
            224,
            255,
            255,
            007,
            000,
            000,

            231,
            255,
            015,
            225,
            255,
            255,
            031,
            000,
            224,

            231,
            255,
            031,
            227,
            255,
            255,
            255,
            128,
            255,

            231,
            255,
            031,
            254,
            255,
            255,
            255,
            255,
            255,

            231,
            255,
            063,
            252,
            255,
            255,
            255,
            255,
            255,

            231,
            255,
            127,
            240,
            255,
            255,
            255,
            255,
            255,

            231,
            255,
            255,
            224,
            255,
            255,
            255,
            255,
            255,

            225,
            255,
            255,
            193,
            255,
            255,
            255,
            255,
            063,

            224,
            255,
            255,
            003,
            255,
            255,
            255,
            255,
            015,

            240,
            255,
            255,
            015,
            248,
            255,
            255,
            255,
            001,

            254,
            255,
            255,
            031,
            192,
            255,
            255,
            031,
            128,

            255,
            255,
            255,
            127,
            000,
            240,
            127,
            000,
            240,

            255,
            255,
            255,
            255,
            003,
            000,
            000,
            000,
            254,

            255,
            255,
            255,
            255,
            063,
            000,
            000,
            240,
            255,

            255,
            255
        };
    }
}
