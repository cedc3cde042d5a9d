/*
 * Renders a stick template as a bitmap preview and lets the user pick the good whose data fills
 * barcodes, symbols and text. BuildLabel stores the stick id and BuildScaledBitmap draws every
 * element of that stick onto a ScaledBitmap at eight pixels per unit, then hands the bitmap to
 * LabPreview through the dispatcher. Choosing a good saves its id to settings, sets the shared
 * ElementProducer.Good and redraws with the stored id. The button opens the current image in a
 * modal StickPreview window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using StickEditor.Classes;
using StickEditor.Data;
using StickEditor.Elements;
using StickEditor.GfxClasses;

namespace StickEditor.WpfForms
{
    public partial class PreviewControl
    {
        /// <summary>
        /// Last id given to BuildLabel; -1 means no stick, so a redraw clears the preview.
        /// </summary>
        private int _id

        {
            get; set;
        }

        public PreviewControl()
        {
            InitializeComponent();

            TemplateLbl.Text = Translate.Value("PreviewControlTemplateLbl");
            ShowLbl.Content = Translate.Value("PreviewControlShowLbl");

            // Only goods with a non-empty ProOrder are listed, sorted by that value as a string.
            GoodsBox.ItemsSource = ((Good[])FindResource("Goods")).Where(e => e.ProOrder != "")
                                           .OrderBy(e => e.ProOrder)
                                           .ToArray();
            // ProControl's Loaded, which builds the first preview, comes before this control's.
            SetSelectedGoodFromSettings();
            _id = -1;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var parent = VisualTreeHelper.GetParent(this);
            // Walks up the visual tree to the hosting Window, which becomes the dialog's owner.
            while (!(parent is Window))
                parent = VisualTreeHelper.GetParent(parent);

            var window = new StickPreview(parent as Window, LabPreview.Image);
            window.ShowDialog();
        }

        public void BuildLabel(int id)
        {
            _id = id;
            BuildScaledBitmap(id);
        }

        private bool BuildScaledBitmap(int id)
        {
            // A negative id or a zero-height stick clears the image and resets the label text;
            // every path returns true.
            if (id < 0)
            {
                LabPreview.Image = null;
                TemplateLbl.Text = Translate.Value("PreviewControlTemplateLbl");
                return true;
            }
            var stick = DataLayer.Instance.StickGet(id);
            if (stick.Height == 0)
            {
                LabPreview.Image = null;
                TemplateLbl.Text = Translate.Value("PreviewControlTemplateLbl");
                return true;
            }

            // Width comes from the default stick width and height from the stick, both times 8; a
            // height of 30 gives 240 pixels.
            var sb = new ScaledBitmap((Settings.DefaultStickWmm) * 8, stick.Height * 8, Settings.PixelColor, Settings.TextPixelColor, Settings.StickPreviewColor);


            TemplateLbl.Text = Translate.Value("PreviewControlTemplateLbl") + stick.Descriptiont;

            var good = (Good)GoodsBox.SelectedItem;

            foreach (var labElement in stick.Elements)
            {
                // Takes the first producer whose Id equals the element's type id.
                var elementProducer = ElementProducer.GetAllElementProducers().Where(el => el.Id == labElement.ElementTypeId).ToArray()[0];
                var data = labElement.Data;
                sb.CurentColor = 1;
                IGfxBuilder elem;
                // StickType picks the builder: 1 image, 2 barcode, 3 logo, 4 line or frame,
                // anything else a text label.
                switch (elementProducer.StickType)
                {
                    case 1:
                        elem = new RstImage(Convert.ToInt32(data), good.certificationSymbol, false);
                        break;
                    case 2:
                        var barcode = data;
                        var ean = "";
                        // Producers 122, 128 and 130 get their barcode text from Ean128Edit; other
                        // ids are cast to BarcodeType and asked of the good.
                        if (elementProducer.Id == 122 || elementProducer.Id == 128 || elementProducer.Id == 130)
                        {
                            ean = Ean128Edit.GetEan128BarcodeData(barcode, good);
                        }
                        else
                        {
                            ean = good.GetBarcodeString(barcode, (BarcodeType)elementProducer.Id);
                        }
                        elem = BarcodeElement.GetGfxBuilder(elementProducer, ean, labElement.BarcodeSize, labElement.PrintVerticaly);
                        break;
                    case 3:
                        elem = new Logo(Convert.ToInt32(data), true);
                        break;
                    case 4:
                        // An element with zero H is drawn as a line, otherwise as a frame.
                        elem = labElement.H == 0 ? new LineImage(Convert.ToInt32(data), Settings.PixelColor) : new FrameImage(Convert.ToInt32(data), Settings.PixelColor);
                        break;
                    default:
                        if (elementProducer.Id == 77)
                        {
                            // The first character of data is the font ('A' meaning 10) and the
                            // rest is the text, so "3ABC" prints "ABC" in font 3.
                            elem = new BarcodeClasses.Label(data.Substring(1), (Font)Convert.ToInt32(data[0] == 'A' ? "10" : data[0].ToString()), Settings.PixelColor);
                        }
                        else
                        {
                            // Other text uses colour 2 and the producer's own value, with data
                            // holding only the font.
                            sb.CurentColor = 2;
                            elem = new BarcodeClasses.Label(elementProducer.Value(null), (Font)Convert.ToInt32(data == "A" ? "10" : data), Settings.TextPixelColor);
                            ((BarcodeClasses.Label)elem).HorisontalAligment = elementProducer.ShiftRight && !ElementProducer.Good.IgnoreAligment ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                        }
                        break;
                }
                sb.RotatedPrint = labElement.PrintVerticaly;
                // Eight pixels per unit plus a 16-pixel margin, so X 5 lands at 56.
                sb.X = labElement.X * 8 + 16;
                // Y is flipped from the bitmap bottom; a horizontal element also subtracts its H,
                // e.g. height 240, Y 10, H 4 gives 240 - 112 = 128.
                sb.Y = sb.Height - (labElement.Y + (labElement.PrintVerticaly ? 0 : labElement.H)) * 8;

                // H and W are swapped here: w goes to SetHeight and h to SetWidth.
                int w = labElement.H;
                int h = labElement.W;

                // With no H, data is read as the size (100 if not numeric) and the position is
                // moved back by that size snapped with SnapToGridUp(8).
                if (w == 0)
                {
                    try
                    {
                        w = Convert.ToInt32(data);
                    }
                    catch (Exception)
                    {
                        w = 100;
                    }
                    if (labElement.PrintVerticaly)
                        sb.X -= w.SnapToGridUp(8);
                    else
                    {
                        sb.Y -= w.SnapToGridUp(8) - 1;
                        sb.X -= 1;
                    }
                }
                w *= 8;
                h *= 8;
                elem.SetHeight(w);

                sb.FixDrawHeight = w;

                elem.SetWidth(h);

                sb.FixDrawWidth = h;

                elem.DrawImage(sb);
            }
            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                   new ThreadStart(() => { LabPreview.Image = sb.WriteableBitmap; }));
            return true;
        }

        private void GoodsBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores SelectionChanged events bubbling up from nested controls.
            if (e.OriginalSource != sender)
                return;

            Properties.Settings.Default.SelectedProGood = ((Good)GoodsBox.SelectedItem).Id;
            ElementProducer.Good = (Good)GoodsBox.SelectedItem;
            // Redraws the stored stick so the new good's data appears.
            BuildLabel(_id);
        }

        private void PreviewControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            SetSelectedGoodFromSettings();
        }

        public void SetSelectedGoodFromSettings()
        {
            // The handler is detached so restoring the saved good neither writes settings back nor
            // redraws.
            GoodsBox.SelectionChanged -= GoodsBox_OnSelectionChanged;
            foreach (Good good in GoodsBox.ItemsSource)
                if (good.Id == Properties.Settings.Default.SelectedProGood)
                {
                    GoodsBox.SelectedItem = good;
                    ElementProducer.Good = good;
                }
            GoodsBox.SelectionChanged += GoodsBox_OnSelectionChanged;
        }

        public void UpdateNameLabel(string name)
        {
            // Changes only the caption text; the bitmap is not rebuilt.
            TemplateLbl.Text = Translate.Value("PreviewControlTemplateLbl") + name;
        }
    }
}
