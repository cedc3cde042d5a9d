using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace StickEditor.Classes
{
    /// <summary>
    /// A monochrome logo or pictogram (a Logotypes row). Pixel (x, y), counted from the top left,
    /// is bit y * ImageW + x of the stored data, in BitArray order (lowest bit of each byte first);
    /// a set bit is ink. Sizes are in pixels.
    /// </summary>
    public class LogoImage
    {
        private readonly BitArray _pixels;

        /// <summary>
        /// From the stored packed bits (Logotypes.Data).
        /// </summary>
        public LogoImage(BitArray data, int width, int height, string description)
        {
            _pixels = new BitArray(data) { Length = width * height };
            ImageW = width;
            ImageH = height;
            Description = description;
        }

        /// <summary>
        /// A blank picture.
        /// </summary>
        public LogoImage(int width, int height, string description)
        {
            _pixels = new BitArray(width * height);
            ImageW = width;
            ImageH = height;
            Description = description;
        }

        /// <summary>
        /// From a PNG file: pixels that are opaque and darker than mid-grey become ink.
        /// </summary>
        public LogoImage(string pngPath, string description)
        {
            BitmapSource source;
            using (var stream = File.OpenRead(pngPath))
            {
                var decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.OnLoad);
                source = new FormatConvertedBitmap(decoder.Frames[0], PixelFormats.Bgra32, null, 0);
            }
            ImageW = source.PixelWidth;
            ImageH = source.PixelHeight;
            var bgra = new byte[ImageW * ImageH * 4];
            source.CopyPixels(bgra, ImageW * 4, 0);

            _pixels = new BitArray(ImageW * ImageH);
            for (var i = 0; i < _pixels.Length; i++)
            {
                var luminance = (bgra[i * 4 + 2] * 299 + bgra[i * 4 + 1] * 587 + bgra[i * 4] * 114) / 1000;
                _pixels[i] = bgra[i * 4 + 3] >= 128 && luminance < 128;
            }
            Description = description;
        }

        /// <summary>
        /// Null until the picture is stored.
        /// </summary>
        public int? Id { get; set; }
        public string Description { get; set; }
        public int ImageW { get; }
        public int ImageH { get; }

        /// <summary>
        /// True when a pixel has changed since the picture was loaded or last saved.
        /// </summary>
        public bool IsChanged { get; private set; }

        /// <summary>
        /// Hash of the size and the pixels, by which a stored picture is found again.
        /// </summary>
        public string Hash
        {
            get
            {
                var packed = GetPackedBits();
                var data = new byte[8 + packed.Length];
                BitConverter.GetBytes(ImageW).CopyTo(data, 0);
                BitConverter.GetBytes(ImageH).CopyTo(data, 4);
                packed.CopyTo(data, 8);
                return Convert.ToHexString(SHA256.HashData(data));
            }
        }

        /// <summary>
        /// A new bitmap of the current pixels: ink on white.
        /// </summary>
        public ImageSource Preview
        {
            get
            {
                var stride = (ImageW + 7) / 8;
                var bits = new byte[stride * ImageH];
                for (var y = 0; y < ImageH; y++)
                {
                    for (var x = 0; x < ImageW; x++)
                    {
                        if (GetPixel(x, y))
                        {
                            bits[y * stride + x / 8] |= (byte)(0x80 >> (x % 8));
                        }
                    }
                }
                var bitmap = BitmapSource.Create(ImageW, ImageH, Settings.DpiX, Settings.DpiY, PixelFormats.Indexed1,
                    new BitmapPalette(new List<Color> { Colors.White, Settings.PixelColor }), bits, stride);
                bitmap.Freeze();
                return bitmap;
            }
        }

        public bool GetPixel(int x, int y)
        {
            return _pixels[y * ImageW + x];
        }

        public void SetPixel(int x, int y, bool ink)
        {
            if (_pixels[y * ImageW + x] == ink) return;
            _pixels[y * ImageW + x] = ink;
            IsChanged = true;
        }

        /// <summary>
        /// The pixels packed for Logotypes.Data; the BitArray constructor reads them back.
        /// </summary>
        public byte[] GetPackedBits()
        {
            var packed = new byte[(_pixels.Length + 7) / 8];
            _pixels.CopyTo(packed, 0);
            return packed;
        }

        /// <summary>
        /// Marks the picture as saved.
        /// </summary>
        public void ClearChanges()
        {
            IsChanged = false;
        }
    }
}
