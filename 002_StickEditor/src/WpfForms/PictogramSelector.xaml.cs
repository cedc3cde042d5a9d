/*
 * A modal dialog for picking one pictogram. On load it fetches logo images from the data layer,
 * wraps each in a bordered Image scaled to the panel width, and marks the preselected one green.
 * Clicks hit-test every border, recolour them, and store the hit image's Id in _selected. The
 * caller reads it through SelectedId after the dialog returns true, and -1 means nothing is
 * chosen. Resizing the panel rescales all images with the same formula used at load.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using StickEditor.Classes;
using StickEditor.Data;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// Interaction logic for PictogramSelector.xaml
    /// </summary>
    public partial class PictogramSelector
    {
        #region private fields

        private System.Collections.ObjectModel.ObservableCollection<LogoImage> _imageList;
        private int _selected;

        /// <summary>
        /// Holds the borders in the order they were added to ImagePanel, for hit-testing in Click
        /// and rescaling on resize.
        /// </summary>
        private readonly List<Border> _elements = new List<Border>();

        #endregion
        #region public properties

        public int SelectedId => _selected;

        #endregion

        #region static methods

        private static int ExtractNumber(string text)
        {
            // Takes the second space-separated token and its first run of digits, so "Logo 12px"
            // gives 12. The text needs at least one space. A token without digits gives an empty
            // match that TryParse rejects, so the method returns 0.
            var match = Regex.Match(text.Split(' ')[1], @"(\d+)");
            if (match == null) return 0;

            int nr;

            return !int.TryParse(match.Value, out nr) ? 0 : nr;

        }

        #endregion

        #region ctor & overriden methods

        /// <summary>
        /// selected is the Id of an image to preselect; the default -1 preselects nothing.
        /// </summary>
        public PictogramSelector(Window parent, int selected=-1)
        {
            InitializeComponent();

           
            Title = Translate.Value("PictogramSelectorTitle");
            SizeCaptionLbl.Content = Translate.Value("PictogramSelectorSizeCaptionLbl");

            ApplyBtn.Content = Translate.Value("Apply2");
            CancelBtn.Content = Translate.Value("Cancel1");

            Owner = parent;

            _selected = selected;

            
        }

        #endregion

        #region event handlers

        /// <summary>
        /// Window loaded handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PictogramSelector_OnLoaded(object sender, RoutedEventArgs e)
        {
            _imageList = DataLayer.Instance.LogoImagesGet(true);

            // ActualWidth is known only after layout, so sizing happens here rather than in the
            // constructor. With a 545-wide panel zoomFactor is 10, so a 64-wide image is drawn 80
            // wide with a 2.5 border.
            var zoomFactor = ImagePanel.ActualWidth / 54.5;

            foreach (var logoImage in _imageList)
            {
                // The Tag text is height/8 x width/8; for example, ImageH 16 and ImageW 32 give
                // "2x4". Click copies this text into SizeLbl.
                var img = new Image
                {
                    Width = logoImage.ImageW * zoomFactor / 8,
                    Height = logoImage.ImageH * zoomFactor / 8,
                    Source = logoImage.Preview,
                    Tag = logoImage.ImageH/8 + "x" + logoImage.ImageW/8
                };

                var border = new Border
                {
                    BorderBrush = new SolidColorBrush(Colors.White),
                    BorderThickness = new Thickness(zoomFactor / 4),
                    Child = img,
                    Tag = logoImage
                };

                // Only the image whose Id equals the preselected value starts green and fills the
                // size label.
                if (_selected == logoImage.Id)
                {
                    border.BorderBrush = new SolidColorBrush(Colors.MediumSeaGreen);
                    SizeLbl.Content = logoImage.ImageH/8 + "x" + logoImage.ImageW/8;
                }

                _elements.Add(border);

                ImagePanel.Children.Add(border);
            }

            
        }

        /// <summary>
        /// Image panel mouse click handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PanelClick(object sender, MouseButtonEventArgs e)
        {
            Click(e);
        }

        private void Click(MouseButtonEventArgs e)
        {
            bool found = false;

            // Each border is tested in its own coordinates. Every hit turns green and overwrites
            // _selected, so where borders overlap the last hit wins; all other borders turn white.
            foreach (var el in _elements)
            {
                Point pos = e.GetPosition(el);

                if (pos.X >= 0 && pos.Y >= 0 && pos.X < el.ActualWidth && pos.Y < el.ActualHeight)
                {
                    el.BorderBrush = new SolidColorBrush(Colors.MediumSeaGreen);

                    var nullableId = ((LogoImage) el.Tag).Id;

                    // A null Id keeps the previous _selected value.
                    if (nullableId != null)
                        _selected = nullableId.Value;

                    SizeLbl.Content = ((Image) ((Border) el).Child).Tag.ToString();

                    found = true;
                }
                else
                {
                    el.BorderBrush = new SolidColorBrush(Colors.White);
                }
            }

            // A click on empty space clears both the size label and the selection.
            if (!found)
            {
                SizeLbl.Content = string.Empty;
                this._selected = -1;
            }
        }

        /// <summary>
        /// Button Ok (Apply) handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Button Cancel handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ImagePanel_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the same formula as loading, so sizes stay proportional to the panel width.
            // Entries without a LogoImage tag or an Image child are skipped.
            var zoomFactor = ImagePanel.ActualWidth / 54.5;

            foreach (var border in _elements)
            {
                var logoImage = border.Tag as LogoImage;
                if (logoImage == null) continue;

                var logImage = border.Child as Image;
                if (logImage == null) continue;

                logImage.Width = logoImage.ImageW * zoomFactor / 8;
                logImage.Height = logoImage.ImageH * zoomFactor / 8;
                border.BorderThickness = new Thickness(zoomFactor / 4);
            }
        }

        private void Control_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Runs the hit-test first so the double-clicked image becomes selected. The dialog
            // closes only if that left a selection.
            Click(e);

            if (_selected >= 0)
            {
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Button Help click handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HelpClick(object sender, MouseButtonEventArgs e)
        {
            HelpHelper.Show(HelpHelper.HelpTopics.Pictograms);
        }

        #endregion

    }
}
