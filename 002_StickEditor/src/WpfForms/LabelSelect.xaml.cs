using System.Linq;
using System.Windows;
using System.Windows.Input;
using StickEditor.Classes;
using StickEditor.Data;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// Picks the template to copy from: a work template other than the one being filled, or a
    /// library template.
    /// </summary>
    public partial class LabelSelect
    {
        private int _selected = -1;

        public LabelSelect(Window owner, string header, bool librarian, int currentStickId)
        {
            InitializeComponent();

            Title = Translate.Value("LabelSelectTitle");
            HeaderLbl.Content = header;
            LabelsGrid.Columns[0].Header = Translate.Value("TemplateName");
            LabelsGrid.Columns[1].Header = Translate.Value("HighMM");
            ApplyBtn.Content = Translate.Value("Apply1");
            CancelBtn.Content = Translate.Value("Cancel1");

            Owner = owner;

            // The template being filled is left out, so it cannot be copied onto itself.
            LabelsGrid.ItemsSource = DataLayer.Instance.SticksGet(librarian).Where(s => s.Id != currentStickId).ToList();
        }

        /// <summary>
        /// Id of the chosen template; -1 until the dialog is confirmed with a template chosen.
        /// </summary>
        public int Selected => _selected;

        private void Accept()
        {
            var item = LabelsGrid.SelectedItem as StickListElement;
            if (item == null)
            {
                MessageBox.Show(this, Translate.Value("LabelSelectNoSticker"), Translate.Value("Warning2"),
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            _selected = item.Id;
            DialogResult = true;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            Accept();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void LabelsGrid_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click on an empty part of the grid leaves the selection as it was.
            if (LabelsGrid.SelectedItem != null)
            {
                Accept();
            }
        }
    }
}
