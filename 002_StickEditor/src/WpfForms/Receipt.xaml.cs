/*
 * Displays editable receipt settings and renders a live sample image of them. On load, settings
 * come from DataLayer and become the DataContext, a structure preview is drawn from a Receipt
 * built only from translated captions, and the goods list is filled and its selection restored
 * from user settings. After that initial render, each ReceiptChanged event recomputes the sample
 * image on a background task and hands it to the UI thread. Handlers that write into _llc are
 * attached only once it exists, so selection changes during setup do not reach it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using StickEditor.Classes;
using StickEditor.Data;
using StickEditor.Properties;

namespace StickEditor.WpfForms
{
    public partial class Receipt
    {
        /// <summary>
        /// Receipt settings bound to the window; null until Receipt_OnLoaded runs.
        /// </summary>
        Classes.Receipt _llc;
        public Receipt()
        {
            InitializeComponent();
            HeadersLabel.Content = Translate.Value("ReceiptHeadersLabel");
            InfoLabel.Content = Translate.Value("ReceiptInfoLabel");
            ReceiptStructLabel1.Content = Translate.Value("ReceiptStructLabel1");
            ReceiptSampleLabel.Content = Translate.Value("ReceiptSampleLabel");
            DictForTestLable.Content = Translate.Value("ReceiptDictForTestLable");
            GoodLabel.Content = Translate.Value("ReceiptGoodLabel");
            OperatorLabel.Content = Translate.Value("ReceiptOperatorLabel");

            OperatorsComboBox.Items.Clear();
            OperatorsComboBox.Items.Add(Translate.Value("ReceiptOperatorsComboBox1"));
            OperatorsComboBox.Items.Add(Translate.Value("ReceiptOperatorsComboBox2"));
        }

        private void GoodsChanged(object sender, SelectionChangedEventArgs e)
        {
            // Persists the chosen good's Id so SetSelectedGoodFromSettings can restore it next
            // time.
            Properties.Settings.Default.SelectedProGood = ((Good)GoodsBox.SelectedItem).Id;
            _llc.Good = (Good)GoodsBox.SelectedItem;
        }

        private void Receipt_OnLoaded(object sender, RoutedEventArgs e)
        {
            _llc = DataLayer.Instance.ReceiptSettingsGet();
            // Seeds the cashier from the combo's current text; later changes arrive through
            // OperatorsComboBox_OnSelectionChangedChanged, which is attached below.
            _llc.CashierName = OperatorsComboBox.Text;
            DataContext = _llc;
            var strstructreceipt = new Classes.Receipt(Translate.Value("ReceiptCaption") + " 1", Translate.Value("ReceiptCaption") + " 2", Translate.Value("ReceiptCaption") + " 3", Translate.Value("ReceiptCaption") + " 4", Translate.Value("ReceiptCaption") + " 5", Translate.Value("ReceiptInfo") + " 1", Translate.Value("ReceiptInfo") + " 2", Translate.Value("ReceiptInfo") + " 3", false);
            StructImage.Source = strstructreceipt.Image;
            // FindResource throws if "Goods" is missing. OrderBy compares ProOrder as strings, so
            // "10" sorts before "2".
            GoodsBox.ItemsSource = ((Good[])FindResource("Goods")).Where(g => g.ProOrder != "").OrderBy(g => g.ProOrder).ToArray();
            SetSelectedGoodFromSettings();
            // Assigned before ReceiptChanged is subscribed, so the first sample is drawn by the
            // direct ComputeBoundOp call.
            _llc.Good = GoodsBox.SelectedItem as Good ;
            ComputeBoundOp(_llc);
            _llc.ReceiptChanged += llc_ReceiptChanged;
            OperatorsComboBox.SelectionChanged += OperatorsComboBox_OnSelectionChangedChanged;

            // Nearest-neighbour scaling keeps the receipt bitmaps' pixel edges sharp instead of
            // blurred.
            RenderOptions.SetBitmapScalingMode(StructImage, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetBitmapScalingMode(SampleImage, BitmapScalingMode.NearestNeighbor);
        }

        public void SetSelectedGoodFromSettings()
        {
            // Detached so setting SelectedItem here does not call GoodsChanged and write the
            // setting back.
            GoodsBox.SelectionChanged -= GoodsChanged;
            var gs = (Good[])GoodsBox.ItemsSource;
            Good selectedGood = null;
            // Defaults to the first good; an empty list leaves the selection null.
            if (gs.Any())
                selectedGood = gs[0];
            // The loop does not stop at a match, so the last good with the stored Id wins.
            foreach (Good g in GoodsBox.ItemsSource)
            {
                if (g.Id == Properties.Settings.Default.SelectedProGood)
                {
                    selectedGood = g;
                }
            }
            GoodsBox.SelectedItem = selectedGood;
            GoodsBox.SelectionChanged += GoodsChanged;
        }

        void llc_ReceiptChanged(object sender, EventArgs e)
        {
            // Runs the render off the UI thread; ComputeBoundOp marshals the result back.
            var t = new Task(ComputeBoundOp, (Classes.Receipt)sender);
            t.Start();
        }

        void ComputeBoundOp(object obj)
        {
            var r = obj as Classes.Receipt;
            if (r != null)
            {
                var wbm = r.Image;
                // SampleImage belongs to the UI thread, so the assignment goes through the
                // Dispatcher; when called from the UI thread during load, Invoke runs it at once.
                Dispatcher.Invoke(new Action(() =>
                {
                    SampleImage.Source = wbm;
                }));
            }

        }

        private void OperatorsComboBox_OnSelectionChangedChanged(object sender, SelectionChangedEventArgs e)
        {
            _llc.CashierName = (string)OperatorsComboBox.SelectedItem;
        }

        private void TextBoxOnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return commits the TextBox's Text binding to its source immediately rather than
            // waiting for the binding's normal update trigger.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                var tb = sender as TextBox;
                if (tb != null)
                {
                    var be = tb.GetBindingExpression(TextBox.TextProperty);
                    if (be != null)
                        be.UpdateSource();
                }
            }
        }
    }
}
