/*
 * Edits one stored label template on a canvas. FormIni, run on Loaded, fills the four palettes
 * from the producers allowed by Settings.IncludedElements. It then reads the stored Stick and
 * rebuilds each LabelElement on StickCanvas, multiplying stored units by 8. New fields come from
 * palette double-clicks or drops and pass through a type-specific dialog in CreateElement. The one
 * field in _selected decides which property editors show, and those editors write back through its
 * interfaces. GetCurentStick turns the canvas back into a Stick, which Save bounds-checks and
 * stores, and Window_Closing compares it with the stored copy before asking to save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Microsoft.Win32;
using StickEditor.Classes;
using StickEditor.Data;
using StickEditor.Elements;
using StickEditor.Enums;
using StickEditor.Properties;
using StickEditor.GfxClasses;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// Interaction logic for StickForm.xaml
    /// </summary>
    public partial class StickForm : Window
    {
        /// <summary>
        /// The field currently selected on the canvas, or null. Only AddElementEditorBinding
        /// changes it, which keeps each field's Select and Deselect calls paired with this
        /// reference.
        /// </summary>
        private Element _selected;
        /// <summary>
        /// Producers allowed by Settings.IncludedElements. FormIni sets this before loading stored
        /// fields, because AddElement(LabelElement) and GetDataMatrixSymbolCountInStick look
        /// producers up here by Id.
        /// </summary>
        private List<ElementProducer> _elementProducers;

        /// <summary>
        /// Id of the edited template. It is used to load the template, to stamp the Stick built for
        /// saving, and to reload the stored copy when checking for changes.
        /// </summary>
        private readonly int _sickId;
        /// <summary>
        /// Set by the Save and Cancel buttons so that Window_Closing skips the unsaved-changes
        /// prompt.
        /// </summary>
        private bool _forceClose;

        /// <summary>
        /// True while a palette drag started by ElementsPanelMouseDown is running, so a second
        /// DoDragDrop is not started. It is cleared on mouse up and on drop.
        /// </summary>
        private bool _tryDrag;
        /// <summary>
        /// Description read in FormIni and written back unchanged in GetCurentStick.
        /// </summary>
        private string _stickName;

        /// <summary>
        /// Template height in stored units; the canvas is this value times 8 high. The height box
        /// and SetNewStickHeight change it, and CheckElementsSize and ChangImageDialog read it.
        /// </summary>
        private int _stickHeight;

        /// <summary>
        /// Makes control the selected field and shows only the editors that fit it. Every optional
        /// editor is hidden first and the old field is deselected. Each editor group whose
        /// interface control implements is then shown, with its current value preselected. Passing
        /// null clears the selection and leaves every editor hidden. Passing the field that is
        /// already selected returns at once, so the editor values are not reset.
        /// </summary>
        private void AddElementEditorBinding(Element control)
        {
            if (Equals(control, _selected))
            {
                return;
            }

            FontBox.Visibility = Visibility.Collapsed;
            FontLbl.Visibility = Visibility.Collapsed;

            ThicknessBox.Visibility = Visibility.Collapsed;
            FrameLbl.Visibility = Visibility.Collapsed;

            ChangeText.Visibility = Visibility.Collapsed;

            RstBox.Visibility = Visibility.Collapsed;
            RstLbl.Visibility = Visibility.Collapsed;

            BarcodeSizeBox.Visibility = Visibility.Collapsed;
            BarcodeSizeLbl.Visibility = Visibility.Collapsed;

            if (_selected != null && !Equals(_selected, control))
            {
                _selected.Deselect();
                _selected = null;
                UpdateLayout();
            }

            if (control is ITextable)
            {
                ChangeText.Visibility = Visibility.Visible;
            }

            if (control is IRstable rstable)
            {
                RstBox.Visibility = Visibility.Visible;
                RstLbl.Visibility = Visibility.Visible;

                int curRstValue = rstable.GetImageId();
                // Picks the RstBox entry whose SelectedValue equals the field's image id (1 or 2,
                // as added in the constructor). If none matches, the box keeps its previous
                // selection.
                foreach (var item in RstBox.Items.Cast<ListElement>().Where(item => item.SelectedValue == curRstValue))
                {
                    RstBox.SelectedItem = item;
                    break;
                }
            }

            if (control is IBarcodable bar)
            {
                BarcodeSizeBox.Visibility = Visibility.Visible;
                BarcodeSizeLbl.Visibility = Visibility.Visible;

                // The box index is the barcode size minus one, so size 1 is index 0;
                // BarcodeSizeBox_SelectionChanged adds the one back.
                BarcodeSizeBox.SelectedIndex = bar.GetBarcodeSize() - 1;
            }

            if (control is IFontable font)
            {
                FontLbl.Visibility = Visibility.Visible;
                FontBox.Visibility = Visibility.Visible;

                // FontBox items carry the Font value's number in Tag, so the font is compared as
                // integer text: a font whose value is 3 matches the item tagged "3".
                string currentFont = ((int) font.GetFont()).ToString();
                foreach (var item in FontBox.Items.Cast<ListBoxItem>().Where(item => item.Tag.ToString() == currentFont))
                {
                    FontBox.SelectedItem = item;
                    break;
                }
            }

            if (control is IThicknessable thick)
            {
                ThicknessBox.Visibility = Visibility.Visible;
                FrameLbl.Visibility = Visibility.Visible;

                // Thickness is matched the same way, by comparing the number's text with each
                // item's Tag.
                var currentThick = thick.GetThicknes().ToString();

                foreach (var item in ThicknessBox.Items.Cast<ListBoxItem>())
                {
                    if (item.Tag.ToString() == currentThick)
                    {
                        ThicknessBox.SelectedItem = item;
                        break;
                    }
                }
            }

            // _selected is assigned only after every editor has been preselected. The editors'
            // SelectionChanged handlers act on _selected, so during preselection they find null
            // and write nothing into any field.
            if (control != null && !Equals(control, _selected))
            {
                control.Select();
                _selected = control;
            }
        }

        #region AddingStickelements

        /// <summary>
        /// One ListElement per field added, holding the producer name and the element Id. Both
        /// AddElement overloads append to it.
        /// </summary>
        private ObservableCollection<ListElement> _createdElements = new ObservableCollection<ListElement>();

        #endregion AddingStickelements

        /// <summary>
        /// Only builds the XAML tree; no captions are translated and _sickId stays 0.
        /// </summary>
        private StickForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The owner is set before InitializeComponent. The constructor then fills every caption
        /// from Translate, the two RstBox choices and the goods list. The template itself is read
        /// later by FormIni, when the window loads.
        /// </summary>
        public StickForm(Window owner, int sickId, string stickName, WindowState windowState)
        {
            if (owner != null) { Owner = owner; }
            InitializeComponent();
            StickHGrp.Header = Translate.Value("StickFormStickHGrp");
            CurrentFieldGrp.Header = Translate.Value("StickFormCurrentFieldGrp");
            StickFieldsGrp.Header = Translate.Value("StickFormStickFieldsGrp");
            Expander1.Header = Translate.Value("StickFormExpander1");
            Expander2.Header = Translate.Value("StickFormExpander2");
            Expander3.Header = Translate.Value("StickFormExpander3");
            Expander4.Header = Translate.Value("StickFormExpander4");

            RotateFieldBtn.Content = Translate.Value("StickFormRotateFieldBtn");
            DeleteFieldBtn.Content = Translate.Value("StickFormDeleteFieldBtn");
            ShowGrid.Content = Translate.Value("StickFormShowGrid");
            FillBack.Content = Translate.Value("StickFormFillBack");
            LoadBackGroundBtn.Content = Translate.Value("StickFormLoadBackGroundBtn");
            ClearBackGroundBtn.Content = Translate.Value("StickFormClearBackGroundBtn");
            ShowLbl.Content = Translate.Value("StickFormShowLbl");

            OkBtn.Content = Translate.Value("Save");
            CancelBtn.Content = Translate.Value("Cancel1");
            ChangeText.Content = Translate.Value("StickFormChangeTextBtn");

            RstLbl.Content = Translate.Value("StickFormRstLbl");

            BarcodeSizeLbl.Content = Translate.Value("StickFormBarcodeSizeLbl");

            // Ids 1 and 2 are the only values ChangeRstColor switches between, and the item order
            // gives id 1 index 0 and id 2 index 1.
            RstBox.Items.Clear();
            RstBox.Items.Add(new ListElement { SelectedValue = 1, DisplayValue = Translate.Value("White") });
            RstBox.Items.Add(new ListElement { SelectedValue = 2, DisplayValue = Translate.Value("Black") });


            FontLbl.Content = Translate.Value("Font");
            FrameLbl.Content = Translate.Value("ThiknessSelecterTitle");

            // Goods whose ProOrder is empty are left out and the rest are sorted by ProOrder as
            // text. FindResource throws if no "Goods" resource is found.
            GoodsBox.ItemsSource =
                (from Good e in (Good[])FindResource("Goods") where e.ProOrder != "" orderby e.ProOrder select e)
                    .ToArray();

            _sickId = sickId;
            // The translated title is used as a format string, with the stick name as its only
            // argument.
            Title = string.Format(Translate.Value("StickFormTitle"), stickName);
            WindowState = windowState;
        }

        /// <summary>
        /// The Shift key scrolls horizontally and Ctrl scrolls vertically; holding both does both.
        /// With neither held, the wheel zooms by one SmallChange in the direction of Delta, so
        /// Delta -120 lowers the scale by one step. The event is always marked handled, so the
        /// viewer does not also scroll by itself.
        /// </summary>
        private void Canvas_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer view = sender as ScrollViewer;
            if (view == null) { return; }
            bool handled = false;
            if (Keyboard.IsKeyDown(Key.LeftShift)
                || Keyboard.IsKeyDown(Key.RightShift))
            {
                view.ScrollToHorizontalOffset(view.HorizontalOffset - e.Delta);
                handled = true;
            }
            if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                Keyboard.IsKeyDown(Key.RightCtrl))
            {
                view.ScrollToVerticalOffset(view.VerticalOffset - e.Delta);
                handled = true;
            }
            if (!handled)
            {
                // Math.Sign limits each wheel event to a single step whatever the size of Delta;
                // the slider keeps Value within its own Minimum and Maximum.
                ScaleSlider.Value += ScaleSlider.SmallChange * Math.Sign(e.Delta);
                BuildRuler();
            }
            e.Handled = true;
        }

        public int StickHeight => _stickHeight;

        /// <summary>
        /// Loads the template into the window. It fills the palettes, rebuilds the stored fields,
        /// restores view settings and the selected good, sets up the height box and draws the
        /// ruler, in that order.
        /// </summary>
        private void FormIni()
        {
            // Stored fields whose type is not among these producers are skipped later by
            // AddElement(LabelElement), so they disappear from the canvas.
            _elementProducers = ElementProducer.GetAllElementProducers().Where(e => Settings.IncludedElements.Contains(e.Id)).ToList();

            // Each palette lists the producers of its StickType sorted by SortPriority; the image
            // palette takes both Rst and PictureLibrary producers.
            var texts = from e in _elementProducers where e.StickType == (int)StickElementType.Text orderby e.SortPriority select e;
            TextElementsPanel.Items.Clear();
            foreach (var item in texts)
            {
                TextElementsPanel.Items.Add(item);
            }

            var barCodes = from e in _elementProducers where e.StickType == (int)StickElementType.Barcode orderby e.SortPriority select e;
            BarcodeElementsPanel.Items.Clear();
            foreach (var item in barCodes)
                if (item.Id != 131 || (item.Name != "DataMatrix_Честный знак_Удалить" && item.Name != ""))
                {
                    BarcodeElementsPanel.Items.Add(item);
                }

            var gfx = from e in _elementProducers where e.StickType == (int)StickElementType.Picture orderby e.SortPriority select e;
            GfxElementPanel.Items.Clear();
            foreach (var item in gfx)
            {
                GfxElementPanel.Items.Add(item);
            }

            var images = from e in _elementProducers where e.StickType == (int)StickElementType.Rst || e.StickType == (int)StickElementType.PictureLibrary orderby e.SortPriority select e;
            ImageElementPanel.Items.Clear();
            foreach (var item in images)
            {
                ImageElementPanel.Items.Add(item);
            }
            // Stored fields are added only after _elementProducers is filled, because
            // AddElement(LabelElement) looks each one up there.
            var stick = DataLayer.Instance.StickGet(_sickId);
            _stickName = stick.Descriptiont;
            _stickHeight = stick.Height;
            SetStickSize(stick.Height);
            foreach (var labelElement in stick.Elements)
            {
                AddElement(labelElement);
            }
            // Grid and highlight states come from user settings; SetBackGroundGridVisible and
            // SetBackFillValue also write the value back to them.
            ShowGrid.IsChecked = Properties.Settings.Default.ShowGrid;
            SetBackGroundGridVisible(ShowGrid);

            FillBack.IsChecked = Properties.Settings.Default.HiLightElements;
            SetBackFillValue();

            DrawCanvasBackground();

            Expander1.IsExpanded = Properties.Settings.Default.Group1Open;
            Expander2.IsExpanded = Properties.Settings.Default.Group2Open;
            Expander3.IsExpanded = Properties.Settings.Default.Group3Open;
            Expander4.IsExpanded = Properties.Settings.Default.Group4Open;

            // Attaching the handler before restoring the saved good means that selecting it also
            // sets the shared ElementProducer.Good.
            GoodsBox.SelectionChanged += GoodsBox_SelectionChanged;

            foreach (Good item in GoodsBox.ItemsSource)
            {
                if (Properties.Settings.Default.SelectedProGood == item.Id)
                {
                    GoodsBox.SelectedItem = item;
                    break;
                }
            }

            // The height box first holds only the current height; StickH_OnMouseEnter fills in the
            // full range. The handler is attached after the preselection, so that preselection
            // does not call SetNewStickHeight.
            StickH.Items.Clear();
            StickH.Items.Add(_stickHeight);
            StickH.SelectedIndex = 0;
            StickH.SelectionChanged += StickH_OnSelectionChanged;
            BuildRuler();
        }

        /// <summary>
        /// Fills two tiled grid layers. One uses 80-unit cells outlined in StickGridColorMaxCell
        /// and shifted 16 units to the right. The other uses 8-unit cells in StickGridColorMinCell.
        /// Each tile outlines only its own border pixels, so repeating it draws a continuous grid
        /// of lines.
        /// </summary>
        private void DrawCanvasBackground()
        {
            int width = 80;
            var backGround = GetBackground(width, width,
                Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF),
                Settings.StickGridColorMaxCell);

            ImageBrush br = new ImageBrush(backGround)
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(new Point(16, 0), new Size(width, width)),
                ViewportUnits = BrushMappingMode.Absolute
            };
            CanvasBackGroung1.Fill = br;


            width = 8;
            backGround = GetBackground(width, width,
                Color.FromArgb(0x00, 0xFF, 0xFF, 0xFF),
                Settings.StickGridColorMinCell);
            var br2 = new ImageBrush(backGround)
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(new Point(0, 0), new Size(width, width)),
                ViewportUnits = BrushMappingMode.Absolute
            };
            CanvasBackGroung2.Fill = br2;
        }

        #region plate background
        /// <summary>
        /// Builds a two-colour indexed bitmap. Index 0 is backColor, which both callers pass fully
        /// transparent, and index 1 is pxColor, set on the outermost ring of pixels. For an 8 by 8
        /// tile, the 28 edge pixels get 1 and the inner 36 get 0. With Indexed8 the stride is one
        /// byte per pixel, here 8.
        /// </summary>
        private WriteableBitmap GetBackground(int width, int height, Color backColor, Color pxColor)
        {
            var bitmap = new WriteableBitmap(width, height,
                Settings.DpiX, Settings.DpiY, PixelFormats.Indexed8,
                new BitmapPalette(new List<Color> { backColor, pxColor }));
            var pxs = new byte[width * height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    int px = 0;
                    if (x == 0 || x == width - 1) { px = 1; }
                    if (y == 0 || y == height - 1) { px = 1; }
                    // Pixels are stored row by row, so pixel (x, y) is at x + y * width.
                    pxs[x + y * width] = (byte)px;
                }
            }

            Int32Rect rect = new Int32Rect(0, 0, width, height);
            int stride = bitmap.PixelWidth * bitmap.Format.BitsPerPixel / 8;
            bitmap.Lock();
            bitmap.WritePixels(rect, pxs, stride, 0);
            bitmap.Unlock();
            return bitmap;
        }
        #endregion plate background

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // FormIni runs first, so the settings it restores can be overridden by the mode below.
            FormIni();
            // In this mode the height comes from App.FromSyviRen, and the height, goods,
            // background and Save/Cancel controls are hidden, so closing always goes through the
            // save prompt. Grid off and highlight on are also written to the user settings.
            // Hidden, not Collapsed, keeps the layout.
            if (App.FromSyviRen.work)
            {
                // Replaces the height read from the stored template and resizes the canvas to
                // match.
                SetNewStickHeight(App.FromSyviRen.openTeampleteHeight);
                StickHGrp.Visibility = Visibility.Hidden;
                ShowLbl.Visibility = Visibility.Hidden;
                GoodsBox.Visibility = Visibility.Hidden;
                LoadBackGroundBtn.Visibility = Visibility.Hidden;
                ClearBackGroundBtn.Visibility = Visibility.Hidden;

                ShowGrid.IsChecked = false;
                SetBackGroundGridVisible(ShowGrid);
                FillBack.IsChecked = true;
                SetBackFillValue();

                OkBtn.Visibility = Visibility.Hidden;
                CancelBtn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Scales stored units by 8 on both axes. The grid is Settings.DefaultStickWmm wide and the
        /// canvas is 4 stored units narrower. Height 40 gives a canvas 320 high.
        /// </summary>
        public void SetStickSize(int y)
        {
            StickGrid.Height = y * 8;
            StickGrid.Width = Settings.DefaultStickWmm * 8;

            StickCanvas.Height = y * 8;
            StickCanvas.Width = (Settings.DefaultStickWmm - 4) * 8;

            GetDpi();
        }

        /// <summary>
        /// Sets both Settings DPI values to 96 once the window has a presentation source with a
        /// composition target; before that it changes nothing. GetBackground reads these values for
        /// the grid tiles.
        /// </summary>
        private void GetDpi()
        {
            var source = PresentationSource.FromVisual(this);
            if (source == null) { return; }
            if (source.CompositionTarget == null) { return; }
            Settings.DpiX = 96.0;
            Settings.DpiY = 96.0;
        }

        private void ShowGrid_Click(object sender, RoutedEventArgs e)
        {
            SetBackGroundGridVisible((CheckBox)sender);
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so CanvasBackGroung1 keeps its ActualWidth, which
        /// BuildRuler measures. Collapsed would report zero and leave the ruler empty.
        /// </summary>
        private void SetBackGroundGridVisible(CheckBox cb)
        {
            if (cb.IsChecked == true)
            {
                CanvasBackGroung1.Visibility = Visibility.Visible;
                CanvasBackGroung2.Visibility = Visibility.Visible;
                Properties.Settings.Default.ShowGrid = true;
            }
            else
            {
                CanvasBackGroung1.Visibility = Visibility.Hidden;
                CanvasBackGroung2.Visibility = Visibility.Hidden;
                Properties.Settings.Default.ShowGrid = false;
            }
        }
        /// <summary>
        /// Double-click adds the selected producer at (0, 0). AddElement subtracts the height from
        /// Y and clamps it at 0, so the field lands in the top-left corner.
        /// </summary>
        private void ElementsPanelDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((ListBox)sender).SelectedItem is ElementProducer element)
            {
                AddElement(element, 0, 0);
            }
        }

        private void ElementsPanelMouseUp(object sender, MouseButtonEventArgs e)
        {
            _tryDrag = false;
        }

        /// <summary>
        /// DoDragDrop carries the producer and does not return until the drag ends. Setting
        /// _tryDrag first stops a repeated mouse-down from starting another drag.
        /// </summary>
        private void ElementsPanelMouseDown(object sender, MouseButtonEventArgs e)
        {
            ListBox lb = (ListBox)sender;
            if (lb.SelectedItem is ElementProducer element && !_tryDrag)
            {
                _tryDrag = true;
                DragDrop.DoDragDrop(lb, element, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// The drop point is clamped to non-negative values and both coordinates are snapped to the
        /// 8-unit grid. AddElement then treats Y as the new field's bottom edge.
        /// </summary>
        private void StickCanvas_OnDrop(object sender, DragEventArgs e)
        {
            e.Handled = true;
            var point = e.GetPosition(StickCanvas);
            //Для того чтобы элемент не "вылазил" за границу поля, необходимо в методе Drop проверять, 
            //не меньше ли координата X или Y (полученная с помощью e.GetPosition(myCanvasContainer)), чем 0.
            //Если меньше - принудительно устанавливаем ее равной 0. 

            if (point.X < 0) { point.X = 0; }
            if (point.Y < 0) { point.Y = 0; }
            _tryDrag = false;

            // GetData returns null when the drag carries no ElementProducer, and such drops add
            // nothing.
            object element = e.Data.GetData(typeof(ElementProducer));
            if (element != null)
            {
                ElementProducer elementProducer = (ElementProducer)element;
                AddElement(elementProducer, point.X.SnapToGrid(8), point.Y.SnapToGrid(8));
            }
        }

        /// <summary>
        /// CreateElement returns null when a dialog is cancelled, and then nothing is added. The
        /// given Y is the field's bottom, so the top is posY minus the height, clamped at 0: a drop
        /// at Y 40 with a 24-high field puts its top at 16. The new field becomes the selection.
        /// </summary>
        private void AddElement(ElementProducer element, double posX, double posY)
        {
            Element frameworkElementLocal = CreateElement(element);
            if (frameworkElementLocal == null)
            {
                return;
            }
            Canvas.SetLeft(frameworkElementLocal, posX);
            posY -= frameworkElementLocal.Height;
            if (posY < 0) { posY = 0; }
            Canvas.SetTop(frameworkElementLocal, posY);
            // add functions
            frameworkElementLocal.Template = (ControlTemplate)Resources["DesignerItemTemplate"];


            //  move, scale, rotate
            StickCanvas.Children.Add(frameworkElementLocal);
            _createdElements.Add(new ListElement { DisplayValue = element.Name, SelectedValue = frameworkElementLocal.Id });
            AddElementEditorBinding(frameworkElementLocal);
        }

        /// <summary>
        /// StickType decides which dialog runs and which Element is built. Null means the user
        /// cancelled or the dialog gave no result.
        /// </summary>
        private Element CreateElement(ElementProducer element)
        {
            switch (element.StickType)
            {
                case (int)StickElementType.Rst:
                    return new RstElement(element, 1);
                case (int)StickElementType.Barcode:
                    // Producer 131 skips the barcode editor and gets the fixed pattern below.
                    if (element.Id == 131)
                    {
                        // import ITF14
                        return new BarcodeElement(element, "0101010101010101010101010101010101010X0x0X0x0X0x0X0x0X0x0_0X0X0X0101010101010101", 1, false);
                    }
                    // BarcodeEdit returns an empty string when cancelled or unchanged; the
                    // starting value is empty, so any confirmed, non-empty result creates a field.
                    // vertical asks for the field to be rotated.
                    string barcode = BarcodeEdit(string.Empty, (BarcodeType)element.Id, out bool vertical);
                    BarcodeElement bar = barcode == string.Empty ? null : new BarcodeElement(element, barcode, 1, false);
                    if (bar != null && vertical)
                    {
                        bar.Rotated = true;
                    }
                    return bar;

                case (int)StickElementType.PictureLibrary:
                    // A "pictogram" producer picks a library image; a negative SelectedId counts
                    // as no choice.
                    if (element.Caption == "pictogram")
                    {
                        PictogramSelector chp = new PictogramSelector(this, -1);
                        if (chp.ShowDialog() != true)
                        {
                            return null;
                        }
                        if (chp.SelectedId < 0) { return null; }
                        return new LogoImg(element, chp.SelectedId);
                    }
                    // Other picture-library producers ask for a size, create a blank image 8 times
                    // that size, open it in the editor and store it. The field needs the Id that
                    // LogoImageUpdate assigns, so null is returned if the image has none.
                    ImageSizeSelector size = new ImageSizeSelector(this);
                    size.ShowDialog();
                    if (size.DialogResult != true)
                    {
                        return null;
                    }
                    LogoImage image = new LogoImage(size.ImageW * 8, size.ImageH * 8, "");
                    GfxEditor wnd = new GfxEditor(this, image);
                    wnd.ShowDialog();
                    if (wnd.DialogResult != true)
                    {
                        return null;
                    }
                    DataLayer.Instance.LogoImageUpdate(image);
                    if (image.Id.HasValue)
                    {
                        return new LogoImg(element, image.Id.Value);
                    }
                    return null;
                case (int)StickElementType.Picture:
                    // Frames and lines both start from the thickness dialog preset to 1; only the
                    // Caption "line" decides between LineElement and FrameElement.
                    var frame = new ThiknessSelecter(this) { Selected = 1 };
                    if (frame.ShowDialog() != true)
                    {
                        return null;
                    }
                    if (element.Caption == "line")
                    {
                        return new LineElement(element, frame.Selected);
                    }
                    else
                    {
                        return new FrameElement(element, frame.Selected);
                    }
                default:
                    // The default case covers text producers. Free text (ElementType.Text) asks
                    // for text and font; every other type asks only for a font, preset to 1.
                    if (element.Id == (int)ElementType.Text)
                    {
                        TextEditor textEditor = new TextEditor(this);
                        if (textEditor.ShowDialog() != true)
                        {
                            return null;
                        }
                        Font font = (Font)textEditor.FontNo;
                        return new TextElement(element, textEditor.Text, font);
                    }
                    FontSizeSelector fw = new FontSizeSelector(this) { FontNo = 1 };
                    if (fw.ShowDialog() != true)
                    {
                        return null;
                    }
                    Font intFont = (Font)fw.FontNo;
                    return new Text(element, intFont);
            }
        }

        /// <summary>
        /// Rebuilds one stored field and skips types no allowed producer has. Picture and
        /// PictureLibrary each share one Id between two producers, so Caption picks the producer: H
        /// 0 means "line", otherwise "frame"; an image in the library means "pictogram", otherwise
        /// "logotype". ToArray()[0] throws if that producer is not allowed.
        /// </summary>
        private void AddElement(LabelElement labelElement)
        {
            bool elementIsValid = _elementProducers.Any(el => el.Id == labelElement.ElementTypeId);

            if (!elementIsValid)
            {
                return;
            }

            ElementProducer element;
            if (labelElement.ElementTypeId == (int)ElementType.Picture)
            {
                element = _elementProducers.Where(el => el.Id == labelElement.ElementTypeId && el.Caption == (labelElement.H == 0 ? "line" : "frame")).ToArray()[0];
            }
            else if (labelElement.ElementTypeId == (int)ElementType.PictureLibrary)
            {
                var isInLib = DataLayer.Instance.LogoImageIsInLib(labelElement.Data);
                element = _elementProducers.Where(el => el.Id == labelElement.ElementTypeId && el.Caption == (isInLib ? "pictogram" : "logotype")).ToArray()[0];
            }
            else
            {
                element = _elementProducers.Where(el => el.Id == labelElement.ElementTypeId).ToArray()[0];
            }


            Element element1;
            switch (element.StickType)
            {
                case (int)StickElementType.Rst:
                    element1 = new RstElement(element, Convert.ToInt32(labelElement.Data));
                    break;
                case (int)StickElementType.Barcode:
                    element1 = new BarcodeElement(element, labelElement.Data, labelElement.BarcodeSize, labelElement.PrintVerticaly);
                    break;
                case (int)StickElementType.PictureLibrary:
                    int id = Convert.ToInt32(labelElement.Data);
                    element1 = new LogoImg(element, id);
                    break;
                case (int)StickElementType.Picture:
                    if (labelElement.H == 0)
                    {
                        element1 = new LineElement(element, Convert.ToInt32(labelElement.Data));
                    }
                    else
                    {
                        element1 = new FrameElement(element, Convert.ToInt32(labelElement.Data));
                    }
                    break;
                default:
                    if (element.Id == (int)ElementType.Text)
                    {
                        // Text data is the font digit followed by the text, where "A" is read as
                        // font 10. "3Hello" gives font 3 and text "Hello", and "A" alone gives
                        // font 10 with empty text. Empty Data throws, because Data[0] is read.
                        Font font1 = (Font)Convert.ToInt32(labelElement.Data[0].ToString() == "A" ? "10" : labelElement.Data[0].ToString());
                        element1 = new TextElement(element, labelElement.Data.Length > 1 ? labelElement.Data.Substring(1) : string.Empty, font1);
                    }
                    else
                    {
                        // Other text types store only the font number, again reading "A" as 10.
                        Font font = (Font)Convert.ToInt32(labelElement.Data == "A" ? "10" : labelElement.Data);
                        element1 = new Text(element, font);
                    }
                    break;
            }
            // Stored X, Y, W and H are multiplied by 8. Lines are saved with H 0, so their height
            // comes from the thickness in Data rounded up to the grid: 3 becomes 8.
            Canvas.SetLeft(element1, labelElement.X * 8);
            Canvas.SetTop(element1, labelElement.Y * 8);
            element1.Height = element.Caption == "line" ? ((double)Convert.ToInt32(labelElement.Data)).SnapToGridUp(8) : (labelElement.H * 8);
            element1.Width = labelElement.W * 8;
            element1.Template = (ControlTemplate)Resources["DesignerItemTemplate"];
            StickCanvas.Children.Add(element1);
            _createdElements.Add(new ListElement { DisplayValue = element.Name, SelectedValue = element1.Id });
            // Rotation and barcode size are restored after the field joins the canvas.
            element1.Rotated = labelElement.PrintVerticaly;
            element1.BarcodeSize = labelElement.BarcodeSize;
        }

        /// <summary>
        /// Selects the child under the pointer with the highest ZIndex. Because the test is &gt;=,
        /// ties go to the later child. If nothing is hit, null is passed and the selection is
        /// cleared. The event is not marked handled, so the field's thumbs still receive the press.
        /// </summary>
        private void StickCanvas_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int? maxZIndex = null;
            ContentControl mostTopElement = null;
            foreach (var obj in StickCanvas.Children)
            {
                if (obj is ContentControl ctrl)
                {
                    var pos = e.GetPosition(ctrl);
                    if (pos.X >= 0 && pos.Y >= 0 && pos.X < ctrl.ActualWidth && pos.Y < ctrl.ActualHeight)
                    {
                        var curZIndex = Panel.GetZIndex(ctrl);
                        if (maxZIndex == null || curZIndex >= maxZIndex.Value)
                        {
                            mostTopElement = ctrl;
                            maxZIndex = curZIndex;
                        }
                    }
                }
            }
            AddElementEditorBinding(mostTopElement as Element);
        }

        /// <summary>
        /// Drags the field on the 8-unit grid and keeps it inside the canvas.
        /// </summary>
        private void MoveThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is Element element)
            {
                Canvas.SetLeft(element, (Canvas.GetLeft(element) + e.HorizontalChange).SnapToGrid(8));
                Canvas.SetTop(element, (Canvas.GetTop(element) + e.VerticalChange).SnapToGrid(8));
                element.CheckOutside();
            }
        }

        /// <summary>
        /// Resizes the field on the 8-unit grid within the limits its builder sets; a minimum off the
        /// grid (a 19-high font) is rounded up, as saving keeps whole units only.
        /// </summary>
        private void ResizeThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is Element element)
            {
                // Each size is clamped between the minimum rounded up to the grid and the
                // element's maximum. A minimum of 19 becomes 24, so dragging below it yields 24.
                // The maximum is applied last, so it wins when it is smaller than the rounded
                // minimum.
                element.Width = Math.Min(element.GetMaxWidth(), Math.Max(element.GetMinWidth().SnapToGridUp(8), (element.Width + e.HorizontalChange).SnapToGrid(8)));
                element.Height = Math.Min(element.GetMaxHeight(), Math.Max(element.GetMinHeight().SnapToGridUp(8), (element.Height + e.VerticalChange).SnapToGrid(8)));
            }
        }

        #region SelectOnGotFocus

        /// <summary>
        /// Selects the whole text when the box gains keyboard focus; the next handler does the same
        /// on mouse capture.
        /// </summary>
        private void SelectTextOnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                tb.Select(0, tb.Text.Length);
            }
        }

        private void SelectTextOnGotMouseCapture(object sender, MouseEventArgs e)
        {
            if (sender is TextBox tb)
            {
                tb.Select(0, tb.Text.Length);
            }
        }

        #endregion SelectOnGotFocus

        /// <summary>
        /// Loads a JPEG or PNG chosen by the user as the background image and flips it vertically
        /// with a scale of (1, -1). The filter begins with a translated caption, followed by the
        /// file patterns.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fd = new OpenFileDialog
            {
                Title = Translate.Value("StickFormChooseBackGround"),
                Filter = Translate.Value("StickFormSupportedFormats")
                         + "|*.jpg;*.jpeg;*.png|JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|Portable Network Graphic (*.png)|*.png"
            };
            if (fd.ShowDialog() == true)
            {
                BackImage.Source = new BitmapImage(new Uri(fd.FileName));
                BackImage.RenderTransform = new ScaleTransform(1, -1);
            }
        }

        /// <summary>
        /// Clears the background image; the grid layers are not affected.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            BackImage.Source = null;
        }

        /// <summary>
        /// Writes the chosen colour id into the selected field when it is IRstable. During
        /// AddElementEditorBinding _selected is still null, so nothing is written then.
        /// </summary>
        private void RstBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_selected is IRstable rst)
            {
                rst.SetImageId((int)RstBox.SelectedValue);
            }
        }

        private void DeleteSelectedButtonClick(object sender, RoutedEventArgs e)
        {
            DeleteSelectedElement();
        }

        /// <summary>
        /// Asks for confirmation, using Yes and No captions from Translate that MessageBoxManager
        /// applies only between Register and Unregister. On Yes, the field leaves the canvas and
        /// the selection is cleared; otherwise nothing changes.
        /// </summary>
        private void DeleteSelectedElement()
        {
            if (_selected == null) { return; }


            System.Windows.Forms.MessageBoxManager.Yes = Translate.Value("Yes");
            System.Windows.Forms.MessageBoxManager.No = Translate.Value("No");
            System.Windows.Forms.MessageBoxManager.Register();
            MessageBoxResult res = MessageBox.Show(Translate.Value("StickFormDeleteField") + _selected.ElementProducer.Name + "?", "", MessageBoxButton.YesNo, MessageBoxImage.Question);
            System.Windows.Forms.MessageBoxManager.Unregister();

            if (res != MessageBoxResult.Yes)
            {
                return;
            }

            StickCanvas.Children.Remove(_selected);
            AddElementEditorBinding(null);
        }

        private List<int> GetUsedImagesId()
        {
            List<int> usedImagesId = new List<int>();
            // The Where is evaluated lazily during the loop, so each check sees the ids already
            // added; ids 5, 5, 7 yield [5, 7].
            foreach (LogoImg img in StickCanvas.Children.Cast<object>().OfType<LogoImg>().Where(pick => !usedImagesId.Contains(pick.GetImageId())))
            {
                usedImagesId.Add(img.GetImageId());
            }
            return usedImagesId;
        }

        /// <summary>
        /// Refuses, with a message, a template whose fields leave it.
        /// </summary>
        private bool Save(Stick stick)
        {
            // CheckElementsSize works in stored units, so the bounds check runs on the converted
            // Stick rather than on canvas positions.
            if (!CheckElementsSize(stick))
            {
                MessageBox.Show(this, Translate.Value("StickFormOutOfBounds"), "", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            DataLayer.Instance.UpdateStick(stick);
            return true;
        }

        /// <summary>
        /// Builds a Stick from the canvas children that are Elements. Sizes are divided by 8, and a
        /// rotated field takes W from its Height and H from its Width. Lines get H 0 through
        /// extCoef, which AddElement(LabelElement) reads to rebuild a line. A rotated field 160
        /// wide and 48 high becomes W 6, H 20.
        /// </summary>
        private Stick GetCurentStick()
        {
            Stick stick = new Stick { Id = _sickId, Descriptiont = _stickName, Height = _stickHeight };

            foreach (var child in StickCanvas.Children)
            {
                if (child is Element element)
                {
                    int extCoef = 1;
                    if (element.ElementProducer.Caption == "line") { extCoef = 0; }
                    stick.Elements.Add(new LabelElement
                    {
                        X = element.X,
                        Y = element.Y,
                        W = element.Rotated ? (int)element.Height / 8 : (int)element.Width / 8,
                        H = element.Rotated ? (int)element.Width * extCoef / 8 : (int)element.Height * extCoef / 8,
                        PrintVerticaly = element.Rotated,
                        BarcodeSize = element.BarcodeSize,
                        ElementTypeId = element.ValueCode,
                        Data = element.ElementData
                    });
                }
            }
            return stick;
        }

        /// <summary>
        /// Same dialog that double-click opens for text fields.
        /// </summary>
        private void ChangeText_Click(object sender, RoutedEventArgs e)
        {
            ChangeTextDialog(_selected);
        }

        private void FillBack_OnClick(object sender, RoutedEventArgs e)
        {
            SetBackFillValue();
        }

        /// <summary>
        /// Sets the ItemBackColor resource to a translucent grey (alpha 0x20) or a fully
        /// transparent one, and stores the choice in user settings.
        /// </summary>
        private void SetBackFillValue()
        {
            if (FillBack.IsChecked == true)
            {
                Resources["ItemBackColor"] = new SolidColorBrush(Color.FromArgb(0x20, 0x40, 0x40, 0x40));
                Properties.Settings.Default.HiLightElements = true;
            }
            else
            {
                Resources["ItemBackColor"] = new SolidColorBrush(Color.FromArgb(0x00, 0x40, 0x40, 0x40));
                Properties.Settings.Default.HiLightElements = false;
            }
        }

        private void ChangeFont(object sender, SelectionChangedEventArgs e)
        {
            if (_selected is IFontable font)
            {
                // Enum.Parse accepts the Tag's numeric text as well as a Font name.
                Font fonNo = (Font)Enum.Parse(typeof(Font), FontBox.SelectedValue.ToString());
                font.ChangeFont(fonNo);
            }
        }

        private void ChangeTickness(object sender, SelectionChangedEventArgs e)
        {
            if (_selected is IThicknessable thicknessable)
            {
                int thickn = int.Parse(ThicknessBox.SelectedValue.ToString());
                thicknessable.SetThicknes(thickn);
                if (_selected.ElementProducer.Caption == "line")
                {
                    // A line's height follows its thickness, as the loading code shows, so lines
                    // are re-fitted after a thickness change.
                    _selected.CorrectHeight();
                }

            }
        }

        private void GoodsBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ElementProducer.Good is static, so the chosen good applies to every producer; its Id
            // is kept in user settings and restored by FormIni.
            ElementProducer.Good = (Good)GoodsBox.SelectedItem;
            Properties.Settings.Default.SelectedProGood = ElementProducer.Good.Id;
        }

        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ChangeSelectedElement();
        }

        /// <summary>
        /// Runs every change dialog in turn. Each checks its own interface, so a field opens only
        /// the dialogs it supports, in this order.
        /// </summary>
        private void ChangeSelectedElement()
        {
            ChangeTextDialog(_selected);
            ChangeBarcodeDialog(_selected);
            ChangImageDialog(_selected);
            ChangeRstColor(_selected);
            ChangTicknessDialog(_selected);
            ChangFontDialog(_selected);
        }

        private void ChangFontDialog(Element element)
        {
            // Fields that are also ITextable are skipped, because ChangeTextDialog already edits
            // their font.
            if (element is IFontable font && !(font is ITextable))
            {
                FontSizeSelector fw = new FontSizeSelector(this) { FontNo = (int)font.GetFont() };
                fw.ShowDialog();
                if (fw.DialogResult == true)
                {
                    Font fontNo = (Font)fw.FontNo;
                    font.ChangeFont(fontNo);
                }
            }
        }

        private void ChangeRstColor(Element element)
        {
            if (element is IRstable rst)
            {
                // Swaps id 1 and id 2, then moves RstBox to the new id's index. That raises
                // RstBox_OnSelectionChanged, which writes the same id again.
                int curCol = rst.GetImageId();
                rst.SetImageId(curCol == 1 ? 2 : 1);
                RstBox.SelectedIndex = curCol == 1 ? 1 : 0;
            }
        }

        private void ChangeTextDialog(Element element)
        {
            if (element is ITextable text)
            {
                // The text field is cast to IFontable for its font, so an ITextable that is not
                // IFontable throws here.
                TextEditor te = new TextEditor(this) { Text = text.GetText(), FontNo = (int)((IFontable)text).GetFont() };
                te.ShowDialog();
                if (te.DialogResult == true)
                {
                    text.SetText(te.Text);
                    ((IFontable)text).ChangeFont((Font)te.FontNo);
                }
            }
        }

        private void ChangTicknessDialog(Element element)
        {
            if (element is IThicknessable thickness)
            {
                ThiknessSelecter fw = new ThiknessSelecter(this) { Selected = thickness.GetThicknes() };
                fw.ShowDialog();
                if (fw.DialogResult == true)
                {
                    thickness.SetThicknes(fw.Selected);
                }
                // CorrectHeight runs for lines whether the dialog was confirmed or not.
                if (element.ElementProducer.Caption == "line")
                {
                    element.CorrectHeight();
                }
            }
        }

        private void ChangImageDialog(Element element)
        {
            if (element is IImageable image)
            {
                // After a confirmed pictogram choice, the field is moved back inside the area. A
                // right edge past 432 canvas units or a bottom past StickHeight*8 is pulled in, so
                // left 400 with width 48 becomes 384. The early return skips the logo editor
                // below.
                if (element.ElementProducer.Caption == "pictogram")
                {
                    var chp = new PictogramSelector(this, image.GetImageId());
                    chp.ShowDialog();
                    if (chp.DialogResult == true && chp.SelectedId >= 0)
                    {
                        image.SetImageId(chp.SelectedId);
                        var bl = Canvas.GetTop((UIElement)image) + element.Height;
                        if (Canvas.GetLeft((UIElement)image) + element.Width > 432)
                        {
                            Canvas.SetLeft(element, 432 - element.Width);
                        }
                        if (bl > (StickHeight * 8))
                        {
                            Canvas.SetTop(element, (StickHeight * 8) - element.Height);
                        }
                    }
                    return;
                }
                // Logo images are loaded, edited and stored again; the field then takes ImageW and
                // ImageH directly as its Width and Height.
                LogoImage img = DataLayer.Instance.LogoImageGetOrDefault(image.GetImageId());

                GfxEditor wnd = new GfxEditor(this, img);
                wnd.ShowDialog();
                if (wnd.DialogResult == true)
                {
                    DataLayer.Instance.LogoImageUpdate(img);
                    element.Width = img.ImageW;
                    element.Height = img.ImageH;
                }
            }
        }

        private void ChangeBarcodeDialog(Element element)
        {
            // An empty result keeps the old barcode. The vertical flag can only turn rotation on
            // here; it never turns it off.
            if (element is IBarcodable be)
            {
                string result = BarcodeEdit(be.GetBarRule(), (BarcodeType)element.ValueCode, out bool vertical);
                if (result != string.Empty)
                {
                    be.SetBarRule(result);
                    if (vertical)
                    {
                        element.Rotated = true;
                    }
                }
            }
        }

        private void EditorFieldOnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ProcessSelectedElementKeyDown(e.Key))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only Delete is handled; true marks the key event handled so the focused control does not
        /// also act on it.
        /// </summary>
        private bool ProcessSelectedElementKeyDown(Key key)
        {
            if (key == Key.Delete)
            {
                DeleteSelectedElement();
                return true;
            }
            return false;
        }

        /// <summary>
        /// With _forceClose set, the window closes without any prompt. Otherwise, if the template
        /// differs from the stored one, the user chooses. Cancel keeps the window open. Yes saves,
        /// and the window stays open when the bounds check fails. No closes without saving.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_forceClose)
            {
                return;
            }

            if (IsStickChanged())
            {
                System.Windows.Forms.MessageBoxManager.Yes = Translate.Value("Yes");
                System.Windows.Forms.MessageBoxManager.No = Translate.Value("No");
                System.Windows.Forms.MessageBoxManager.Cancel = Translate.Value("Cancel");
                System.Windows.Forms.MessageBoxManager.Register();
                MessageBoxResult messageBoxResult = MessageBox.Show(Translate.Value("StickFormSaveChanges"), "", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                System.Windows.Forms.MessageBoxManager.Unregister();

                switch (messageBoxResult)
                {
                    case MessageBoxResult.Cancel:
                        e.Cancel = true;

                        return;

                    case MessageBoxResult.Yes:
                        Stick stick = GetCurentStick();
                        e.Cancel = !Save(stick);
                        break;

                    case MessageBoxResult.No:
                        break;
                }
            }
        }

        /// <summary>
        /// Every field must start at or after 0 and end within 58 units across and _stickHeight
        /// down; W and H swap for vertical fields. X 50 with W 10 ends at 60 and fails. A template
        /// with no fields passes.
        /// </summary>
        private bool CheckElementsSize(Stick stick)
        {
            foreach (var el in stick.Elements)
            {
                if (el.X < 0 || el.Y < 0)
                {
                    return false;
                }
                var endX = el.X + (el.PrintVerticaly ? el.H : el.W);
                var endY = el.Y + (el.PrintVerticaly ? el.W : el.H);
                if (endX > 58 || endY > _stickHeight)
                {
                    return false;
                }
            }
            return true;
        }

        #region StickIsChanged

        /// <summary>
        /// Reads the stored template again on every call and compares it with the canvas through
        /// Stick.Equals.
        /// </summary>
        private bool IsStickChanged()
        {
            // считаем сейчашний шаблон
            Stick stickNew = GetCurentStick();

            // берем шаблон из базы
            Stick stickOld = DataLayer.Instance.StickGet(_sickId);

            return !stickNew.Equals(stickOld);

        }
        #endregion StickIsChanged

        /// <summary>
        /// Each expander stores its open state in user settings; FormIni restores it.
        /// </summary>
        private void Expander1_OnExpanded(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Group1Open = Expander1.IsExpanded;
        }

        private void Expander2_OnExpanded(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Group2Open = Expander2.IsExpanded;
        }

        private void Expander3_OnExpanded(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Group3Open = Expander3.IsExpanded;
        }

        private void Expander4_OnExpanded(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Group4Open = Expander4.IsExpanded;
        }

        /// <summary>
        /// Opens the editor that matches the barcode type. It returns the new text only when the
        /// dialog is confirmed and the text differs from barcode; otherwise it returns an empty
        /// string with vertical false. Ean13 and Itf14 are never vertical. Other types open no
        /// dialog and return empty.
        /// </summary>
        private string BarcodeEdit(string barcode, BarcodeType barcodeType, out bool vertical)
        {
            int symbolsCount = 0;

            switch (barcodeType)
            {

                case BarcodeType.Ean13:
                case BarcodeType.Itf14:
                    var bcse = new BarcodeStructEditor(this, barcodeType, barcode);
                    if (bcse.ShowDialog() == true && bcse.BarCode != barcode)
                    {
                        vertical = false;
                        return bcse.BarCode;
                    }
                    break;

                case BarcodeType.Code128:
                case BarcodeType.Code39:
                case BarcodeType.I2Of5:
                case BarcodeType.DataMatrix:
                    // Both the Code128-like and the Ean128 editors receive the total symbol count
                    // of the current template.
                    symbolsCount = GetDataMatrixSymbolCountInStick();
                    var wnd = new CodeLike128Edit(this, barcodeType, barcode, symbolsCount);
                    wnd.ShowDialog();
                    if (wnd.DialogResult == true && wnd.BarCode != barcode)
                    {
                        vertical = wnd.Vertical;
                        return wnd.BarCode;
                    }
                    break;

                case BarcodeType.Ean128:
                case BarcodeType.GS1DataBarExpandedStacked:
                case BarcodeType.GS1DataMatrix:
                    symbolsCount = GetDataMatrixSymbolCountInStick();
                    Ean128Edit ean128Edit = new Ean128Edit(barcode, barcodeType, this, symbolsCount);
                    ean128Edit.ShowDialog();
                    if (ean128Edit.DialogResult == true && ean128Edit.retf != barcode)
                    {
                        vertical = ean128Edit.Vertical;
                        return ean128Edit.retf;
                    }
                    break;
                default:
                    break;
            }
            vertical = false;
            return string.Empty;
        }

        /// <summary>
        /// Sums the lengths of the values that the matching producer's Value gives for every
        /// DataMatrix, Ean128 and GS1DataMatrix field now on the canvas, including the field being
        /// edited. Fields of lengths 20 and 31 give 51.
        /// </summary>
        private int GetDataMatrixSymbolCountInStick()
        {
            int symbolsCount = 0;
            foreach (LabelElement labelElement in GetCurentStick().Elements)
            {
                // вытаскиваем дату маркс
                if (labelElement.ElementTypeId == (int)BarcodeType.DataMatrix || labelElement.ElementTypeId == (int)BarcodeType.Ean128 || labelElement.ElementTypeId == (int)BarcodeType.GS1DataMatrix)
                {
                    string barcode = _elementProducers
                        .Where(el => el.Id == labelElement.ElementTypeId)
                        .ToArray()[0].Value(labelElement.Data);
                    symbolsCount += barcode.Length;
                }
            }
            return symbolsCount;
        }

        /// <summary>
        /// Opens the help topic for the template editor.
        /// </summary>
        private void HelpClick(object sender, MouseButtonEventArgs e)
        {
            HelpHelper.Show(HelpHelper.HelpTopics.StickEdit);
        }

        /// <summary>
        /// Flips rotation of the selected field; nothing happens with no selection.
        /// </summary>
        private void RotateCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            if (_selected == null) { return; }
            _selected.Rotated = !_selected.Rotated;
        }

        private void RulerCanvas_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            BuildRuler();
        }

        /// <summary>
        /// Redraws both rulers from the grid's current size. The step is the width divided by 5.8,
        /// and each mark is labelled 10 more than the last. X marks start at 2/58 of the width:
        /// with width 464, the step is 80 and the first mark is at 16, matching the 80-unit grid
        /// shifted by 16. Y marks rise from the bottom until the canvas height plus half a step.
        /// </summary>
        private void BuildRuler()
        {
            // clear old
            XAxe.Children.Clear();
            YAxe.Children.Clear();
            // Lays out first, so ActualWidth reflects the current zoom before it is tested.
            UpdateLayout();

            // if empty canvas - return
            if (Double.IsNaN(CanvasBackGroung1.ActualWidth) || Math.Abs(CanvasBackGroung1.ActualWidth) < 0.01)
            { return; }

            // reset area size
            XAxe.Height = 30;
            // The ruler strips are reset to 30 and laid out again, so the RulerCanvas sizes are
            // measured before the strips are set to half the space around the grid.
            YAxe.Width = 30;
            XAxe0.Height = 30;
            YAxe0.Width = 30;
            UpdateLayout();
            // get canvas size
            var stepSize = CanvasBackGroung1.ActualWidth / 5.8;
            XAxe.Height = (RulerCanvas.ActualHeight - CanvasBackGroung1.ActualHeight) / 2;
            YAxe.Width = (RulerCanvas.ActualWidth - CanvasBackGroung1.ActualWidth) / 2;
            XAxe0.Height = (RulerCanvas.ActualHeight - CanvasBackGroung1.ActualHeight) / 2;
            YAxe0.Width = (RulerCanvas.ActualWidth - CanvasBackGroung1.ActualWidth) / 2;

            UpdateLayout();

            // build X axe ruler
            int intVal = 0;
            // Loop bound is the width, so at width 464 the marks fall at 16, 96 … 416, six labels
            // 0 to 50.
            for (double i = CanvasBackGroung1.ActualWidth * 2 / 58; i < CanvasBackGroung1.ActualWidth; i += stepSize)
            {
                XAxe.Children.Add(new Line
                {
                    Stroke = new SolidColorBrush(Colors.Black),
                    X1 = i,
                    Y1 = 0,
                    X2 = i,
                    Y2 = 20
                });
                var block = new TextBlock
                {
                    TextAlignment = TextAlignment.Right,
                    Text = (intVal++ * 10).ToString(),
                    FontSize = 15
                };
                XAxe.Children.Add(block);
                Canvas.SetTop(block, 5);
                Canvas.SetLeft(block, i + (stepSize / 20));
            }

            // build Y axe ruler
            intVal = 0;
            for (double i = 0; i < StickCanvas.ActualHeight + stepSize / 2; i += stepSize)
            {
                YAxe.Children.Add(new Line
                {
                    X1 = YAxe.ActualWidth,
                    Y1 = YAxe.ActualHeight - i,
                    X2 = YAxe.ActualWidth - 20,
                    Y2 = YAxe.ActualHeight - i,
                    Stroke = new SolidColorBrush(Colors.Black)
                });
                var block = new TextBlock
                {
                    TextAlignment = TextAlignment.Right,
                    Text = (intVal++ * 10).ToString(),
                    FontSize =
                        15
                };
                YAxe.Children.Add(block);
                Canvas.SetBottom(block, i);
                Canvas.SetRight(block, 5);
            }
        }

        /// <summary>
        /// Refills the box with heights 30 to 1000 in steps of 10 (98 items) and selects the
        /// current height when it is on that list. The handler is detached meanwhile, so refilling
        /// does not resize the template.
        /// </summary>
        private void StickH_OnMouseEnter(object sender, MouseEventArgs e)
        {
            StickH.SelectionChanged -= StickH_OnSelectionChanged;
            int curHeight = _stickHeight;
            int startHEight = 30;
            StickH.Items.Clear();
            for (int i = startHEight; i <= 1000; i += 10)
            {
                int index = StickH.Items.Add(i);
                if (i == curHeight)
                {
                    StickH.SelectedIndex = index;
                }
            }
            StickH.SelectionChanged += StickH_OnSelectionChanged;
        }

        private void StickH_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int newH = (int)StickH.SelectedItem;
            SetNewStickHeight(newH);
        }

        /// <summary>
        /// Shrinks the box back to the single chosen value, with the handler detached so this does
        /// not call itself again, then stores the height and resizes the canvas.
        /// </summary>
        private void SetNewStickHeight(int newH)
        {
            StickH.SelectionChanged -= StickH_OnSelectionChanged;
            StickH.Items.Clear();
            StickH.Items.Add(newH);
            StickH.SelectedIndex = 0;
            StickH.SelectionChanged += StickH_OnSelectionChanged;
            _stickHeight = newH;
            SetStickSize(newH);
        }

        /// <summary>
        /// The task runs on a pool thread, and Dispatcher.Invoke marshals BuildRuler back onto the
        /// UI thread. It therefore runs only after this handler returns and the UI thread is free.
        /// </summary>
        private void ScaleSlider_OnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ASYNC REBUILD RULER
            Task timerTask = new Task(() =>
            {
                Dispatcher.Invoke(DispatcherPriority.Normal,
                        new System.Action(BuildRuler));
            });
            timerTask.Start();
        }

        /// <summary>
        /// Closes without a prompt and without saving.
        /// </summary>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            _forceClose = true;
            Close();
        }

        /// <summary>
        /// Closes only after the template passed the bounds check and was stored; otherwise the
        /// window stays open with the message shown.
        /// </summary>
        private void SaveClick(object sender, RoutedEventArgs e)
        {
            Stick stick = GetCurentStick();
            if (!Save(stick)) { return; }
            _forceClose = true;
            Close();
        }

        private void BarcodeSizeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_selected is IBarcodable bar)
            {
                // The box index plus one is the size, so index 0 means size 1, as in
                // AddElementEditorBinding.
                int size = BarcodeSizeBox.SelectedIndex + 1;
                bar.ChangeBarcodeSize(size);
            }
        }
    }
}
