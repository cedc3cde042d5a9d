/*
 * Shows an image inside a canvas framed by horizontal and vertical rulers whose tick spacing is
 * scaled to the image's displayed width. Setting Image and any resize of RulerCanvas both call
 * BuildRuler, which clears and redraws the tick lines and labels in XAxe and YAxe. BuildRuler
 * forces layout passes between its steps because each stage reads ActualWidth/ActualHeight values
 * produced by the stage before.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// Logique d'interaction pour PreviewStickScrollControl.xaml
    /// </summary>
    public partial class PreviewStickScrollControl
    {
        #region Public Properties
        /// <summary>
        /// Assigning a new source redraws the rulers at once; assigning null leaves them empty,
        /// because BuildRuler returns right after clearing when there is no source.
        /// </summary>
        public ImageSource Image
        {
            get { return LabelPreview.Source; }
            set
            {
                LabelPreview.Source = value;
                BuildRuler();
            }
        }

        #endregion Public Properties

        #region Constructors

        public PreviewStickScrollControl()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Ticks are one 5.8th of the displayed image width apart and labels rise by 10 per tick,
        /// so the width spans 58 label units; for a 580-wide image the step is 100 and x ticks sit
        /// at 20, 120, ..., 520, labelled 0 to 50.
        /// </summary>
        private void BuildRuler()
        {
            XAxe.Children.Clear();
            YAxe.Children.Clear();
            // Layout is flushed so ActualWidth is current; before the first layout, or with no
            // image, the axes stay cleared.
            UpdateLayout();
            if (double.IsNaN(LabelPreview.ActualWidth) || (LabelPreview.ActualWidth==0) || (LabelPreview.Source == null))
                return;
            // Leaves 30 on each side for the axis strips.
            LabelPreview.Width = RulerCanvas.ActualWidth - 60;

            XAxe.Height = 30;
            YAxe.Width = 30;

            XAxe0.Height = 30;

            YAxe0.Width = 30;
            UpdateLayout();
            double fMm = 0;
            fMm = LabelPreview.ActualWidth / ( 5.8);
            // Leftover canvas space is split evenly on both sides, so the axis strips sit flush
            // against the centred image.
            XAxe.Height = (RulerCanvas.ActualHeight - LabelPreview.ActualHeight) / 2.0;
            YAxe.Width = (RulerCanvas.ActualWidth - LabelPreview.ActualWidth) / 2;
            XAxe0.Height = (RulerCanvas.ActualHeight - LabelPreview.ActualHeight) / 2;
            YAxe0.Width = (RulerCanvas.ActualWidth - LabelPreview.ActualWidth) / 2;
            // YAxe.ActualHeight must reflect the new sizes because the vertical ticks are placed
            // from its bottom edge.
            UpdateLayout();
            int count = 0;
            // The first x tick is offset by 2 of the 58 units, a fifth of a step.
            for (double lpos = LabelPreview.ActualWidth * 2 / 58; lpos < LabelPreview.ActualWidth; lpos += fMm)
            {
                XAxe.Children.Add(new Line
                    {
                        Stroke = new SolidColorBrush(Colors.Black),
                        X1 = lpos,
                        Y1 = 0,
                        X2 = lpos,
                        Y2 = 20
                    });
                var t = new TextBlock
                    {
                        TextAlignment = TextAlignment.Right,
                        Text = (count++ * 10).ToString(),
                        FontSize = 15
                    };
                XAxe.Children.Add(t);
                Canvas.SetTop(t, 5);
                Canvas.SetLeft(t, lpos + fMm / 20);
            }
            count = 0;
            // The loop runs half a step past the image height, so a tick up to half a step above
            // the image's top is still drawn.
            for (double lpos = 0; lpos < LabelPreview.ActualHeight+fMm/2 ; lpos += fMm)
            {
                YAxe.Children.Add(new Line
                    {
                        X1 = 10,
                        Y1 = YAxe.ActualHeight - lpos,
                        X2 = 30,
                        Y2 = YAxe.ActualHeight - lpos,
                        Stroke = new SolidColorBrush(Colors.Black)
                    });
                var t = new TextBlock
                    {
                        TextAlignment = TextAlignment.Right,
                        Text = (count++ * 10).ToString(),
                        FontSize = 15
                    };
                YAxe.Children.Add(t);
                Canvas.SetBottom(t,lpos);
                Canvas.SetRight(t,5);
            }
        }

        #endregion Methods

        #region Event Handler

        /// <summary>
        /// Rebuilding on every size change keeps tick spacing tied to the current image width.
        /// </summary>
        private void RulerCanvas_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            BuildRuler();
        }

        #endregion Event Handler
    }
}
