using System.Windows;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// Asks the name and the height (label units) of a new PRO template.
    /// </summary>
    public partial class InputStickParams
    {
        public InputStickParams(Window owner)
        {
            InitializeComponent();

            Title = Translate.Value("InputStickParamsTitle");
            NameLbl.Content = Translate.Value("TemplateName");
            HeightLbl.Content = Translate.Value("InputStickParamsLabelHighLbl");
            ApplyBtn.Content = Translate.Value("InputStickParamsApplyBtn");
            CancelBtn.Content = Translate.Value("Cancel1");

            Owner = owner;

            // The same heights as the editor's height box: 30 to 1000 in steps of 10.
            for (int i = 30; i <= 1000; i += 10)
            {
                HeightBox.Items.Add(i);
            }
            HeightBox.SelectedIndex = 0;

            NameBox.Focus();
        }

        public string Answer => NameBox.Text;

        public int HeightValue => (int)HeightBox.SelectedItem;

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
