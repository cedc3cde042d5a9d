/*
 * Modal window that shows a given preview image under a translated title, owned by the window
 * passed in.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace StickEditor.WpfForms
{
    public partial class StickPreview
    {
        private StickPreview()

        {
            InitializeComponent();
        }

        public StickPreview(Window owner, ImageSource image)
        {
            InitializeComponent();
            Title = Translate.Value("StickPreviewTitle");
            Owner = owner;
            ImageView.Image = image;
        }
    }
}
