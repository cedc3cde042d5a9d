/*
 * Shows a frame drawn by FrameImage at a given thickness; thickness reads and writes go to that
 * builder, and a write refreshes the brush.
 */
using StickEditor.GfxClasses;

namespace StickEditor.Elements
{
    internal class FrameElement : Element, IThicknessable
    {
        public FrameElement(ElementProducer element, int thickness)
        {
            // A null producer skips all setup and leaves GfxBuilder unset, so a subclass such as
            // LineElement can install its own builder and call CreateElement itself.
            if (element != null)
            {
                ElementProducer = element;
                GfxBuilder = new FrameImage(thickness, Settings.PixelColor);
                CreateElement();
            }
        }
       
        #region IThicknessable Members

        public int GetThicknes()
        {
            return ((FrameImage)GfxBuilder).GetThicknes();
        }

        public void SetThicknes(int thickness)
        {
            ((FrameImage)GfxBuilder).SetThicknes(thickness);
            RefreshBrush();
        } 

        #endregion
    }
}
