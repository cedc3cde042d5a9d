/*
 * A modal dialog for choosing a font. Each list box entry carries its font number in Tag. The
 * caller sets FontNo to preselect an entry, shows the dialog, and reads FontNo after Apply or a
 * double-click closes it with DialogResult true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// Interaction logic for FontSizeSelector.xaml
    /// </summary>
    public partial class FontSizeSelector
    {
        public FontSizeSelector(Window owner)
        {
            InitializeComponent();
            Owner = owner;

            Title = Translate.Value("Font");

            ApplyButton.Content = Translate.Value("Apply1");
        }

        public int FontNo
        {
            get
            {
                // Reading requires a selected item, because its Tag is converted with
                // Convert.ToInt32.
                var item = (ListBoxItem)FontBox.SelectedItem;
                return Convert.ToInt32(item.Tag);
            }
            set
            {
                // Matches by string form, so value 3 selects the item whose Tag is "3". Only the
                // first match is used, and if nothing matches the selection stays as it was.
                var itemSelected = from ListBoxItem item in FontBox.Items
                    where item.Tag.ToString() == value.ToString()
                    select item;

                foreach (var item in itemSelected)
                {
                    FontBox.SelectedItem = item;
                    break;
                }
            }
        }

        private void ListBox_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }
    }
}
