using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using StickEditor.Classes;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// Pixel editor of a picture. The edits are made on a copy and written into the picture only
    /// on OK; the caller then saves it.
    /// </summary>
    public partial class GfxEditor
    {
        private readonly LogoImage _image;
        private readonly int _w;
        private readonly int _h;
        private readonly WriteableBitmap _bitmap;
        private readonly UndoRedoStack<bool[]> _history = new UndoRedoStack<bool[]>();

        // Row by row, true = ink. Arrays handed to _history are never changed afterwards.
        private bool[] _pixels;
        // The pixels as they were when the mouse went down; null while no stroke is drawn.
        private bool[] _strokeBase;
        private int _startX, _startY, _lastX, _lastY;

        public GfxEditor(Window owner, LogoImage image)
        {
            InitializeComponent();

            Title = string.IsNullOrEmpty(image.Description)
                ? Translate.Value("GfxEditorTitle")
                : Translate.Value("GfxEditorTitleForImage") + image.Description;
            SaveBtn.ToolTip = Translate.Value("GfxEditorSaveBtnToolTip");
            ColorB.ToolTip = Translate.Value("GfxEditorColorBToolTip");
            ColorX.ToolTip = Translate.Value("GfxEditorColorXToolTip");
            ColorW.ToolTip = Translate.Value("GfxEditorColorWToolTip");
            PointDraw.ToolTip = Translate.Value("GfxEditorPointDrawToolTip");
            LineDraw.ToolTip = Translate.Value("GfxEditorLineDrawToolTip");
            UndoBtn.ToolTip = Translate.Value("Cancel1");
            RedoBtn.ToolTip = Translate.Value("GfxEditorRedoToolTip");
            FlipVBtn.ToolTip = Translate.Value("GfxEditorFlipVToolTip");
            FlipHBtn.ToolTip = Translate.Value("GfxEditorFlipHToolTip");
            MoveLBtn.ToolTip = Translate.Value("GfxEditorMoveLToolTip");
            MoveRBtn.ToolTip = Translate.Value("GfxEditorMoveRToolTip");
            MoveUBtn.ToolTip = Translate.Value("GfxEditorMoveUToolTip");
            MoveDBtn.ToolTip = Translate.Value("GfxEditorMoveDToolTip");
            ApplyBtn.Content = Translate.Value("Apply1");
            CancelBtn.Content = Translate.Value("Cancel1");

            Owner = owner;

            _image = image;
            _w = image.ImageW;
            _h = image.ImageH;
            _pixels = new bool[_w * _h];
            for (int y = 0; y < _h; y++)
                for (int x = 0; x < _w; x++)
                    _pixels[y * _w + x] = image.GetPixel(x, y);

            _bitmap = new WriteableBitmap(_w, _h, 96, 96, PixelFormats.Gray8, null);
            Picture.Source = _bitmap;
            // Each pixel is shown as a square of 2 to 16 screen units, the larger the smaller
            // the picture.
            int zoom = Math.Max(2, Math.Min(16, 640 / Math.Max(_w, _h)));
            Picture.Width = _w * zoom;
            Picture.Height = _h * zoom;

            _history.StacksChanged += (sender, e) => UpdateUndoRedo();
            UpdateUndoRedo();
            Redraw();
        }

        #region pixels

        private bool At(bool[] pixels, int x, int y)
        {
            return x >= 0 && x < _w && y >= 0 && y < _h && pixels[y * _w + x];
        }

        private void Redraw()
        {
            var gray = new byte[_w * _h];
            for (int i = 0; i < gray.Length; i++)
            {
                gray[i] = _pixels[i] ? (byte)0 : (byte)255;
            }
            _bitmap.WritePixels(new Int32Rect(0, 0, _w, _h), gray, _w, 0);
        }

        private void UpdateUndoRedo()
        {
            UndoBtn.IsEnabled = _history.UndoCount > 0;
            RedoBtn.IsEnabled = _history.RedoCount > 0;
        }

        /// <summary>
        /// Replaces the whole picture, keeping the previous one for undo. source gives the new
        /// pixel at x, y from the previous pixels.
        /// </summary>
        private void Change(Func<bool[], int, int, bool> source)
        {
            var old = _pixels;
            var res = new bool[old.Length];
            for (int y = 0; y < _h; y++)
                for (int x = 0; x < _w; x++)
                    res[y * _w + x] = source(old, x, y);

            _history.Add(old);
            _pixels = res;
            Redraw();
        }

        #endregion

        #region drawing

        /// <summary>
        /// Paints one pixel of the current stroke. Inverting takes the pixel as it was before the
        /// stroke, so going over it twice in one stroke does not turn it back.
        /// </summary>
        private void Plot(int x, int y)
        {
            if (x < 0 || x >= _w || y < 0 || y >= _h) return;

            int i = y * _w + x;
            if (ColorB.IsChecked == true) _pixels[i] = true;
            else if (ColorW.IsChecked == true) _pixels[i] = false;
            else _pixels[i] = !_strokeBase[i];
        }

        /// <summary>
        /// Bresenham line from x0, y0 to x1, y1, both ends included.
        /// </summary>
        private void DrawLine(int x0, int y0, int x1, int y1)
        {
            int dx = Math.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
            int dy = -Math.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
            int err = dx + dy;

            while (true)
            {
                Plot(x0, y0);
                if (x0 == x1 && y0 == y1) break;
                int e2 = 2 * err;
                if (e2 >= dy) { err += dy; x0 += sx; }
                if (e2 <= dx) { err += dx; y0 += sy; }
            }
        }

        private void PixelAt(MouseEventArgs e, out int x, out int y)
        {
            Point pos = e.GetPosition(Picture);
            x = (int)Math.Floor(pos.X * _w / Picture.ActualWidth);
            y = (int)Math.Floor(pos.Y * _h / Picture.ActualHeight);
        }

        private void Picture_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PixelAt(e, out _startX, out _startY);
            _lastX = _startX;
            _lastY = _startY;
            _strokeBase = (bool[])_pixels.Clone();

            Picture.CaptureMouse();
            Plot(_startX, _startY);
            Redraw();
        }

        private void Picture_OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_strokeBase == null) return;

            PixelAt(e, out int x, out int y);
            if (x == _lastX && y == _lastY) return;

            if (LineDraw.IsChecked == true)
            {
                // The line follows the mouse: it is drawn again from the start on the pixels the
                // stroke began with.
                Array.Copy(_strokeBase, _pixels, _pixels.Length);
                DrawLine(_startX, _startY, x, y);
            }
            else
            {
                // Joined to the last point, so a quick move leaves no gaps.
                DrawLine(_lastX, _lastY, x, y);
            }
            _lastX = x;
            _lastY = y;
            Redraw();
        }

        private void Picture_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Picture.ReleaseMouseCapture();
        }

        /// <summary>
        /// Ends the stroke, also when the capture is lost without the button going up.
        /// </summary>
        private void Picture_OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            if (_strokeBase == null) return;

            if (!_pixels.SequenceEqual(_strokeBase))
            {
                _history.Add(_strokeBase);
            }
            _strokeBase = null;
        }

        #endregion

        #region buttons

        private void UndoClick(object sender, RoutedEventArgs e)
        {
            if (_history.UndoCount <= 0) return;

            _pixels = _history.Undo(_pixels);
            Redraw();
        }

        private void RedoClick(object sender, RoutedEventArgs e)
        {
            if (_history.RedoCount <= 0) return;

            _pixels = _history.Redo(_pixels);
            Redraw();
        }

        private void FlipVClick(object sender, RoutedEventArgs e)
        {
            Change((old, x, y) => At(old, x, _h - 1 - y));
        }

        private void FlipHClick(object sender, RoutedEventArgs e)
        {
            Change((old, x, y) => At(old, _w - 1 - x, y));
        }

        // A shift moves the picture by one pixel; the column or row it leaves is blank.
        private void MoveLClick(object sender, RoutedEventArgs e)
        {
            Change((old, x, y) => At(old, x + 1, y));
        }

        private void MoveRClick(object sender, RoutedEventArgs e)
        {
            Change((old, x, y) => At(old, x - 1, y));
        }

        private void MoveUClick(object sender, RoutedEventArgs e)
        {
            Change((old, x, y) => At(old, x, y + 1));
        }

        private void MoveDClick(object sender, RoutedEventArgs e)
        {
            Change((old, x, y) => At(old, x, y - 1));
        }

        private void SaveClick(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = Translate.Value("GfxEditorBMP") };
            if (dialog.ShowDialog(this) != true) return;

            try
            {
                var encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(new FormatConvertedBitmap(_bitmap, PixelFormats.BlackWhite, null, 0)));
                using (var stream = File.Create(dialog.FileName))
                {
                    encoder.Save(stream);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, Translate.Value("GfxEditorCantSave") + ex.Message, Translate.Value("MainWindowError2"),
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            for (int y = 0; y < _h; y++)
                for (int x = 0; x < _w; x++)
                    _image.SetPixel(x, y, _pixels[y * _w + x]);

            DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #endregion
    }
}
