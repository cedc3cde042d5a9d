using System.Windows;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// Asks the width and height, in label units (mm, 8 dots each), of a new picture.
    /// </summary>
    public partial class ImageSizeSelector
    {
        private int _imageW;
        private int _imageH;

        public ImageSizeSelector(Window owner)
        {
            InitializeComponent();

            Title = Translate.Value("ImageSizeSelectorTitle");
            WidthLbl.Content = Translate.Value("ImageSizeSelectorWidthSizeLbl");
            HeightLbl.Content = Translate.Value("HighMM");
            ApplyBtn.Content = Translate.Value("ImageSizeSelectorApplyBtn");
            CancelBtn.Content = Translate.Value("Cancel1");

            Owner = owner;

            WidthBox.Focus();
        }

        public int ImageW => _imageW;

        public int ImageH => _imageH;

        /// <summary>
        /// Returns the message that refuses the entered size, or null when the size can be used.
        /// </summary>
        private static string CheckSize(int width, int height)
        {
            if (width <= 0 || height <= 0)
            {
                return Translate.Value("ImageSizeSelectorWrongSize");
            }
            if (width > 54)
            {
                return Translate.Value("ImageSizeSelectorWidthTooBig") + Translate.Value("ImageSizeSelector54mm") +
                       " (" + Translate.Value("ImageSizeSelector432P") + ")";
            }
            if (height > 255)
            {
                return Translate.Value("ImageSizeSelectorHighTooBig") + Translate.Value("ImageSizeSelector255mm") +
                       " (" + Translate.Value("ImageSizeSelector2040P") + ")";
            }
            // One bit per dot: w * 8 by h * 8 dots take w * h * 8 bytes.
            if (width * height * 8 > 64 * 1024)
            {
                return Translate.Value("ImageSizeSelectorSizeTooBig");
            }
            return null;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // Text that is not a whole number counts as 0, which CheckSize refuses.
            int.TryParse(WidthBox.Text.Trim(), out int width);
            int.TryParse(HeightBox.Text.Trim(), out int height);

            string error = CheckSize(width, height);
            if (error != null)
            {
                MessageBox.Show(this, error, Translate.Value("Warning2"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            _imageW = width;
            _imageH = height;
            DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
