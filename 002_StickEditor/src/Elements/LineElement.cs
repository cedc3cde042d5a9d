/*
 * A FrameElement that draws with LineImage. It passes a null producer to the base so the frame
 * setup is skipped. Its Rotate turns +90 instead of -90 and swaps Width and Height without the
 * rotateInProgress guard, so both size sets reach MySizeChanded.
 */
using StickEditor.GfxClasses;
using System.Windows.Media;

namespace StickEditor.Elements
{
    internal class LineElement: FrameElement
    {
        public LineElement(ElementProducer element, int thickness)
            : base (null,thickness)
        {
            ElementProducer = element;
            GfxBuilder =  new LineImage(thickness, Settings.PixelColor);
            CreateElement();
        }


        protected override void Rotate(bool value)
        {
            var angle = value ? 90 : 0;
            _gfxContent.LayoutTransform = new RotateTransform(angle);           
            var height = Height;
            Height = Width;
            Width = height;

            CheckOutside();
        }
    }
}
