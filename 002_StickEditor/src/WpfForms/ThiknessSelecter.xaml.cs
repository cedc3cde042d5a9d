/*
 * Dialog for picking a thickness value stored in the Tag of each ListBox item. Either the apply
 * button or a double-click closes it with DialogResult true.
 */
using System.Linq;
using System.Windows;

namespace StickEditor.WpfForms
{
    public partial class ThiknessSelecter
    {
        public ThiknessSelecter(Window owner)
        {
            InitializeComponent();

            Title = Translate.Value("ThiknessSelecterTitle");
            ApplyBtn.Content = Translate.Value("Apply1");
            Owner = owner;
        }

        public int Selected
        {
            get { return System.Convert.ToInt32(((System.Windows.Controls.ListBoxItem) ListBox.SelectedItem).Tag); }
            set
            {
                // With no matching Tag the selection is unchanged; if several match, the last one
                // is selected.
                foreach (var item in ListBox.Items.Cast<System.Windows.Controls.ListBoxItem>().Where(item => item.Tag.ToString() == value.ToString()))
                {
                    ListBox.SelectedItem = item;
                }
            }
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Double-clicking an item confirms it like the apply button.
        /// </summary>
        private void ListBox_OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
