using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// Builds the structure of an EAN-13 or ITF-14 barcode: one pair per digit position, a constant
    /// "00".."09" or a field letter with the place of its digit (N5 = fifth digit of the code from
    /// the right), as the instruction text lists them. The last position is the check digit K1.
    /// </summary>
    public partial class BarcodeStructEditor
    {
        private const string CheckDigit = "K1";

        /// <summary>
        /// The fields of the instruction text: letter and highest digit place.
        /// </summary>
        private const string Ean13Fields = "P2 N9 T8 Z8 O9 W9 A9 B9 Q9 C9 E8";
        private const string Itf14Fields = Ean13Fields + " R9";

        /// <summary>
        /// Prefix, PLU or code, then weight, cost or quantity. ITF-14 puts the indicator digit 1
        /// in front of the same formats.
        /// </summary>
        private static readonly string[] StdFormats =
        {
            "P2P1T5T4T3T2T1W5W4W3W2W1K1", "P2P1N5N4N3N2N1W5W4W3W2W1K1", "P2P1T5T4T3T2T1C5C4C3C2C1K1",
            "P2P1N5N4N3N2N1C5C4C3C2C1K1", "P2P1T5T4T3T2T1Q5Q4Q3Q2Q1K1", "P2P1N5N4N3N2N1Q5Q4Q3Q2Q1K1"
        };

        private readonly List<ComboBox> _positions = new List<ComboBox>();
        private readonly HelpHelper.HelpTopics _helpTopic;

        public BarcodeStructEditor(Window owner, BarcodeType barcodeType, string barcode)
        {
            InitializeComponent();
            Owner = owner;
            ShowInTaskbar = false;

            var itf = barcodeType == BarcodeType.Itf14;
            Title = Translate.Value(itf ? "BarcodeStructEditorTitleItf14" : "BarcodeStructEditorTitleEan13");
            InstructionText.Text = Translate.Value(itf ? "BarcodeStructEditorInstructionItf14" : "BarcodeStructEditorInstructionEan13");
            StdFormatLbl.Content = Translate.Value("BarcodeStructEditorSelectStdFormatLabel");
            ApplyStdBtn.Content = Translate.Value("ApplyStd");
            OkButton.Content = Translate.Value("Apply2");
            CancelButton.Content = Translate.Value("Cancel1");
            _helpTopic = itf ? HelpHelper.HelpTopics.Itf14 : HelpHelper.HelpTopics.Ean13;

            var pairs = Enumerable.Range(0, 10).Select(d => "0" + d).ToList();
            foreach (var field in (itf ? Itf14Fields : Ean13Fields).Split(' '))
            {
                for (var place = field[1] - '0'; place > 0; place--)
                {
                    pairs.Add(field[0].ToString() + place);
                }
            }

            var count = itf ? 14 : 13;
            for (var i = 0; i < count; i++)
            {
                var last = i == count - 1;
                var box = new ComboBox
                {
                    Width = 46,
                    Margin = new Thickness(1),
                    ItemsSource = last ? new List<string> { CheckDigit } : pairs,
                    SelectedIndex = last ? 0 : -1,
                    IsEnabled = !last
                };
                var column = new StackPanel();
                column.Children.Add(new Label { Content = (i + 1).ToString(), HorizontalAlignment = HorizontalAlignment.Center });
                column.Children.Add(box);
                PositionsPanel.Children.Add(column);
                _positions.Add(box);
            }

            StdFormatBox.ItemsSource = StdFormats.Select(f => Spaced((itf ? "01" : "") + f)).ToList();
            StdFormatBox.SelectedIndex = 0;
            Fill(barcode);
        }

        /// <summary>
        /// The rule: the pair of every position, the check digit last.
        /// </summary>
        public string BarCode
        {
            get { return string.Concat(_positions.Select(p => (string)p.SelectedItem)); }
        }

        private static string Spaced(string rule)
        {
            return string.Join(" ", Enumerable.Range(0, rule.Length / 2).Select(i => rule.Substring(i * 2, 2)));
        }

        /// <summary>
        /// A rule of another length, or a pair this editor does not offer, leaves its positions
        /// empty.
        /// </summary>
        private void Fill(string rule)
        {
            if (rule == null || rule.Length != _positions.Count * 2)
            {
                return;
            }
            for (var i = 0; i < _positions.Count - 1; i++)
            {
                _positions[i].SelectedItem = rule.Substring(i * 2, 2);
            }
        }

        private void ApplyStdClick(object sender, RoutedEventArgs e)
        {
            if (StdFormatBox.SelectedItem != null)
            {
                Fill(((string)StdFormatBox.SelectedItem).Replace(" ", ""));
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            if (_positions.Any(p => p.SelectedItem == null))
            {
                MessageBox.Show(this, Translate.Value("BarcodeStructEditorWarningFillAll"), "",
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void HelpClick(object sender, RoutedEventArgs e)
        {
            HelpHelper.Show(_helpTopic);
        }
    }
}
