using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using StickEditor.BarcodeClasses;
using StickEditor.Data;

namespace StickEditor.Classes
{
    /// <summary>
    /// The LITE label: a fixed layout 58 mm wide and 30 or 40 mm high, filled from the good. A
    /// setting is written to the database as it is set. Image draws the label anew on every read
    /// (LiteControl reads it on a pool thread), so the fields hold no WPF type.
    /// </summary>
    public class LiteStick : INotifyPropertyChanged
    {
        private const int Dots = 8;
        private const Font SmallFont = Font.font_s_8x16;
        private const Font LargeFont = Font.font_s_12x20;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private Good _good;
        private int _height;
        private int _prefix;
        private int _barcodeId;
        private string _info1;
        private string _info2;
        private bool _isDatePrinting;
        private int _weightType;

        public LiteStick(LiteSettings settings)
        {
            _height = settings.Height;
            _prefix = settings.Prefix;
            _barcodeId = settings.BarcodeId;
            _info1 = settings.Info1;
            _info2 = settings.Info2;
            _isDatePrinting = settings.IsDatePrinting;
            _weightType = settings.WeightType;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler StickChanged;

        public Good Good
        {
            get => _good;
            set
            {
                _good = value;
                OnChanged();
            }
        }

        /// <summary>
        /// Label height in mm, 30 or 40; the info lines are printed at 40.
        /// </summary>
        public int Height
        {
            get => _height;
            set => Set(ref _height, value, DataLayer.Instance.LiteHeightUpbate);
        }

        /// <summary>
        /// The two digits the barcode starts with, 20..27.
        /// </summary>
        public int Prefix
        {
            get => _prefix;
            set => Set(ref _prefix, value, DataLayer.Instance.LitePrefixUpdate);
        }

        /// <summary>
        /// Barcode format: 1 PP TTTT WWWWWW K, 2 PP TTTTT WWWWW K, 3 PP TTTTTT WWWW K (prefix, PLU,
        /// weight, check digit).
        /// </summary>
        public int BarcodeId
        {
            get => _barcodeId;
            set => Set(ref _barcodeId, value, DataLayer.Instance.LiteBkTypeUpdate);
        }

        public string Info1
        {
            get => _info1;
            set => Set(ref _info1, value, DataLayer.Instance.LitePrintInfo1Update);
        }

        public string Info2
        {
            get => _info2;
            set => Set(ref _info2, value, DataLayer.Instance.LitePrintInfo2Update);
        }

        public bool IsDatePrinting
        {
            get => _isDatePrinting;
            set => Set(ref _isDatePrinting, value, v => DataLayer.Instance.LitePrintDateUpdate(v ? 1 : 0));
        }

        /// <summary>
        /// Weight unit of the barcode and the label: 0 g, 1 10 g, 2 100 g, 3 kg (the lowest
        /// digits of the weight in grams are dropped).
        /// </summary>
        public int WeightType
        {
            get => _weightType;
            set => Set(ref _weightType, value, DataLayer.Instance.LiteWeightType);
        }

        /// <summary>
        /// The barcode's digits for the good: the rule (prefix constants, PLU and weight digits of
        /// the format, check digit) expanded by the good.
        /// </summary>
        internal string BarcodeData()
        {
            var weightDigits = 7 - BarcodeId;
            var rule = new StringBuilder();
            foreach (var c in Prefix.ToString("00", Inv))
            {
                rule.Append('0').Append(c);
            }
            for (var i = 10 - weightDigits; i >= 1; i--)
            {
                rule.Append('T').Append(i);
            }
            for (var i = weightDigits; i >= 1; i--)
            {
                rule.Append('W').Append(i + WeightType);
            }
            return Good.BuildBarcode(Good, rule.Append("K1").ToString(), BarcodeType.Ean13);
        }

        /// <summary>
        /// The label for the good; blank while there is no good.
        /// </summary>
        public WriteableBitmap Image
        {
            get
            {
                var width = Settings.DefaultStickWmm * Dots;
                var image = new ScaledBitmap(width, Height * Dots, Settings.PixelColor, Settings.TextPixelColor, Settings.StickPreviewColor);
                var good = Good;
                if (good == null)
                {
                    return image.WriteableBitmap;
                }
                var y = Dots + DrawText(image, good.Name, LargeFont, 0, Dots, width, HorizontalAlignment.Center) + 4;

                var packed = IsDatePrinting ? Good.DateText(good.PackDate, "dd.MM.yy") : "";
                var bestBefore = Good.DateText(good.BestBeforeDate, "dd.MM.yy");
                if (packed != "")
                {
                    DrawText(image, Translate.Value("LiteStickPacked") + packed, SmallFont, Dots, y, width / 2, HorizontalAlignment.Left);
                }
                if (bestBefore != "")
                {
                    DrawText(image, Translate.Value("LiteStickBestBefore") + bestBefore, SmallFont, width / 2, y, width / 2 - Dots, HorizontalAlignment.Right);
                }
                if (packed != "" || bestBefore != "")
                {
                    y += FontHelper.GetFontHight(SmallFont) + 4;
                }

                // Three columns: caption above, value below.
                var column = width / 3;
                // The weight as the barcode carries it: whole grams less the digits the weight type drops.
                var unit = (decimal)Math.Pow(10, WeightType);
                var weight = decimal.Truncate(Math.Round(good.NetWeight * 1000) / unit) * unit / 1000;
                var values = new[]
                {
                    weight.ToString("F" + (3 - WeightType), Inv) + " " + Translate.Value("Kg"),
                    good.Price.ToString("F2", Inv),
                    good.Cost.ToString("F2", Inv)
                };
                var captions = new[] { "LiteStickMassa", "LiteStickPrice", "LiteStickSum" };
                var valuesTop = y + FontHelper.GetFontHight(SmallFont);
                for (var i = 0; i < 3; i++)
                {
                    DrawText(image, Translate.Value(captions[i]), SmallFont, i * column, y, column, HorizontalAlignment.Center);
                    DrawText(image, values[i], LargeFont, i * column, valuesTop, column, HorizontalAlignment.Center);
                }
                y = valuesTop + FontHelper.GetFontHight(LargeFont) + 4;

                if (Height == 40)
                {
                    y += DrawText(image, Info1 ?? "", SmallFont, Dots, y, width - 2 * Dots, HorizontalAlignment.Left);
                    y += DrawText(image, Info2 ?? "", SmallFont, Dots, y, width - 2 * Dots, HorizontalAlignment.Left) + 4;
                }

                // The barcode fills the rest of the label, its modules 4 px wide.
                var barcode = new Ean13(BarcodeData(), Settings.PixelColor, 2);
                var barcodeWidth = barcode.SetWidth((int)barcode.GetMaxWidth());
                var barcodeHeight = barcode.SetHeight(image.Height - Dots - y);
                image.X = (width - barcodeWidth) / 2;
                image.Y = y;
                image.FixDrawWidth = barcodeWidth;
                image.FixDrawHeight = barcodeHeight;
                barcode.DrawImage(image);
                return image.WriteableBitmap;
            }
        }

        /// <summary>
        /// Draws text ('|' starts a new line) in a device font from (x, y), aligned within width;
        /// returns the height it takes.
        /// </summary>
        internal static int DrawText(ScaledBitmap image, string text, Font font, int x, int y, int width, HorizontalAlignment alignment)
        {
            image.X = x;
            image.Y = y;
            image.FixDrawWidth = width;
            image.FixDrawHeight = image.Height - y;
            return new BarcodeClasses.Label(text, font) { Width = width, HorisontalAligment = alignment }.DrawImage(image);
        }

        private void Set<T>(ref T field, T value, Action<T> write, [CallerMemberName] string property = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            write(value);
            field = value;
            OnChanged(property);
        }

        private void OnChanged([CallerMemberName] string property = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            StickChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
