/*
 * Draws a horizontal bar as a frame image whose height never follows the caller. Every sizing
 * method sets or reports Height as BorderThickness passed through SnapToGridUp with step 8.
 * Drawing fills the bottom BorderThickness rows across the full Width.
 */
using System.Drawing;
using StickEditor.Classes;
using StickEditor.GfxClasses;
using Colors = System.Windows.Media.Colors;

namespace StickEditor.GfxClasses
{
    public class LineImage : FrameImage
    {
        public LineImage(int borderThickness, System.Windows.Media.Color pixelColor) : base(borderThickness, pixelColor)
        {
        }
        protected override void SetDefaultSizes()
        {
            Height = (int)Extensions.SnapToGridUp(BorderThickness, 8);
            Width = Settings.DefaultFrameW * 8;
        }

        public override int DrawImage(ScaledBitmap image)
        {
            // The figure is drawn with the current Height, and Height is reset only afterwards.
            DrawFigure(image);
            Height = (int)Extensions.SnapToGridUp(BorderThickness, 8);
            return Height;
        }

        protected override void DrawFigure(ScaledBitmap sb)
        {
            for (var x = 0; x < Width; x++)
            {
                for (var y = 0; y < BorderThickness; y++)
                {
                    // Rows are counted up from the bottom edge, so with Height 8 and
                    // BorderThickness 3 the rows 7, 6 and 5 are set.
                    sb.SetPixel(x, Height - y - 1, 255);
                }
            }
        }
        public override double GetMinHeight()
        {
            return (int)Extensions.SnapToGridUp(BorderThickness, 8);
        }

        public override double GetMaxHeight()
        {
            return (int)Extensions.SnapToGridUp(BorderThickness, 8);
        }
        /// <summary>
        /// The requested height is ignored; the caller learns the height actually kept from the
        /// return value.
        /// </summary>
        public override int SetHeight(int height)
        {
            Height = (int)Extensions.SnapToGridUp(BorderThickness, 8);
            return Height;
        }
    }
}
