/*
 * Dialog for editing a text and choosing a font number. Text is shown with Windows line breaks and
 * returned with ToSyrifenNewLine, and its length limit is counted on that converted form. Apply
 * closes with DialogResult true.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using StickEditor;

namespace StickEditor.WpfForms
{
    public partial class TextEditor
    {
        public TextEditor(Window owner)
        {
            InitializeComponent();

            Title = Translate.Value("TextEditorTitle");
            FontLbl.Content = Translate.Value("Font");
            ApplyBtn.Content = Translate.Value("Apply1");
            CancelBtn.Content = Translate.Value("Cancel1");

            Owner = owner;
            Tb.Focus();
        }

        public string Text
        {
            get { return Tb.Text.ToSyrifenNewLine(); }
            set
            {
                Tb.Text = value.ToWinNewLine();
                // Places the caret at the end so typing continues after the loaded text.
                Tb.CaretIndex = Tb.Text.Length;
            }
        }

        public int FontNo
        {
            get { return System.Convert.ToInt32(((ListBoxItem) FontBox.SelectedItem).Tag); }
            set
            {
                // Matches the Tag's string form against the number; the first match is selected,
                // and with no match the selection stays as it was.
                foreach (var item in FontBox.Items.Cast<ListBoxItem>().Where(item => item.Tag.ToString() == value.ToString()))
                {
                    FontBox.SelectedItem = item;
                    return;
                }
            }
        }

        void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Tb_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Once the converted text passes 100 characters, MaxLength is frozen at the current
            // length, blocking further input.
            if (Tb.Text.ToSyrifenNewLine().Length > 100)
            {
                Tb.MaxLength = Tb.Text.Length;
                return;
            }
            var currtextlenght = Tb.Text.ToSyrifenNewLine().Length;
            var textlenght = Tb.Text.Length;
            // Widens MaxLength by the extra characters the box's line breaks take. If the raw text
            // is 12 characters and the converted text is 10, MaxLength = 100 − 10 + 12 = 102.
            Tb.MaxLength = 100 - currtextlenght + textlenght;
        }

    }
}
