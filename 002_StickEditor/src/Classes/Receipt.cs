using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;
using StickEditor.Data;

namespace StickEditor.Classes
{
    /// <summary>
    /// A receipt: five header lines, the good's line and totals, the cashier and three info lines.
    /// The stored receipt (fromDataBase) writes its lines to the database as they are set; the
    /// structure view shows the captions it was built with. Image draws the receipt anew on every
    /// read (on a pool thread), so the fields hold no WPF type.
    /// </summary>
    public class Receipt : INotifyPropertyChanged
    {
        private const Font ReceiptFont = Font.font_m_8x16;
        private const int Margin = 8;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private readonly bool _fromDataBase;
        private string _header1;
        private string _header2;
        private string _header3;
        private string _header4;
        private string _header5;
        private string _info1;
        private string _info2;
        private string _info3;
        private Good _good;
        private string _cashierName;

        public Receipt(string header1, string header2, string header3, string header4, string header5, string info1, string info2, string info3, bool fromDataBase)
        {
            _header1 = header1;
            _header2 = header2;
            _header3 = header3;
            _header4 = header4;
            _header5 = header5;
            _info1 = info1;
            _info2 = info2;
            _info3 = info3;
            _fromDataBase = fromDataBase;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ReceiptChanged;

        public string Header1 { get => _header1; set => Set(ref _header1, value, DataLayer.Instance.ReceiptUpbateHeader1); }
        public string Header2 { get => _header2; set => Set(ref _header2, value, DataLayer.Instance.ReceiptUpbateHeader2); }
        public string Header3 { get => _header3; set => Set(ref _header3, value, DataLayer.Instance.ReceiptUpbateHeader3); }
        public string Header4 { get => _header4; set => Set(ref _header4, value, DataLayer.Instance.ReceiptUpbateHeader4); }
        public string Header5 { get => _header5; set => Set(ref _header5, value, DataLayer.Instance.ReceiptUpbateHeader5); }
        public string Info1 { get => _info1; set => Set(ref _info1, value, DataLayer.Instance.ReceiptUpbateInfo1); }
        public string Info2 { get => _info2; set => Set(ref _info2, value, DataLayer.Instance.ReceiptUpbateInfo2); }
        public string Info3 { get => _info3; set => Set(ref _info3, value, DataLayer.Instance.ReceiptUpbateInfo3); }

        /// <summary>
        /// The good sold; without one the receipt shows its captions without amounts.
        /// </summary>
        public Good Good { get => _good; set => Set(ref _good, value, null); }

        public string CashierName { get => _cashierName; set => Set(ref _cashierName, value, null); }

        public WriteableBitmap Image
        {
            get
            {
                var good = Good;
                var cost = good == null ? "" : good.Cost.ToString("F2", Inv);
                // The sample customer pays with the next whole hundred.
                var cash = good == null ? 0 : Math.Ceiling(good.Cost / 100) * 100;
                var width = Settings.DefaultStickWmm * 8;
                var line = new string('-', (width - 2 * Margin) / FontHelper.GetFontWidth(ReceiptFont));

                // Rows of text and amount: the text aligned as given, the amount on the right.
                var rows = new List<(string Text, string Amount, HorizontalAlignment Alignment)>();
                foreach (var header in new[] { Header1, Header2, Header3, Header4, Header5 }.Where(h => !string.IsNullOrEmpty(h)))
                {
                    rows.Add((header, "", HorizontalAlignment.Center));
                }
                rows.Add((Translate.Value("ReceiptTerminal"), "", HorizontalAlignment.Left));
                rows.Add((line, "", HorizontalAlignment.Left));
                if (good != null)
                {
                    rows.Add((good.Name, "", HorizontalAlignment.Left));
                    // Goods sold by the piece have a unit weight.
                    var quantity = good.UnitWeight > 0 ? good.ItemQuantity.ToString(Inv) : good.NetWeight.ToString("F3", Inv);
                    rows.Add((quantity + " " + good.BasicUnit + " x " + good.Price.ToString("F2", Inv), cost, HorizontalAlignment.Left));
                    rows.Add((line, "", HorizontalAlignment.Left));
                }
                rows.Add((Translate.Value("ReceiptResult"), cost, HorizontalAlignment.Left));
                rows.Add((Translate.Value("ReceiptCash"), good == null ? "" : cash.ToString("F2", Inv), HorizontalAlignment.Left));
                rows.Add((Translate.Value("ReceiptReturn"), good == null ? "" : (cash - good.Cost).ToString("F2", Inv), HorizontalAlignment.Left));
                rows.Add((Translate.Value("ReceiptSaler") + CashierName, "", HorizontalAlignment.Left));
                foreach (var info in new[] { Info1, Info2, Info3 }.Where(i => !string.IsNullOrEmpty(i)))
                {
                    rows.Add((info, "", HorizontalAlignment.Center));
                }

                var height = 2 * Margin + rows.Sum(r => r.Text.Split('|').Length) * FontHelper.GetFontHight(ReceiptFont);
                var image = new ScaledBitmap(width, height, Settings.PixelColor, Settings.TextPixelColor, Settings.StickPreviewColor);
                var y = Margin;
                foreach (var row in rows)
                {
                    LiteStick.DrawText(image, row.Amount, ReceiptFont, Margin, y, width - 2 * Margin, HorizontalAlignment.Right);
                    y += LiteStick.DrawText(image, row.Text, ReceiptFont, Margin, y, width - 2 * Margin, row.Alignment);
                }
                return image.WriteableBitmap;
            }
        }

        /// <summary>
        /// Sets a field and tells of the change; write stores the new value where the receipt is
        /// the stored one.
        /// </summary>
        private void Set<T>(ref T field, T value, Action<T> write, [CallerMemberName] string property = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            if (_fromDataBase && write != null)
            {
                write(value);
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            ReceiptChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
