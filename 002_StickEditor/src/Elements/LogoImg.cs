/*
 * Shows a stored logo, chosen by id, through the Logo builder. On any saved-logo event from
 * DataLayer the builder is rebuilt for the same id, whichever logo the event names, and the brush
 * is refreshed. Changing the id resizes the field to the new image before redrawing.
 */
using StickEditor.Classes;
using StickEditor.Data;
using StickEditor.GfxClasses;

namespace StickEditor.Elements
{
    internal class LogoImg : Element, IImageable
    {
        public LogoImg(ElementProducer element, int logoId)
        {
            ElementProducer = element;
            GfxBuilder = new Logo(logoId, true); 
            CreateElement();

            // The DataLayer singleton holds this handler, and through it a reference to the field.
            DataLayer.Instance.LogoImageChangeSaved += InstanceOnLogoImageChangeSaved; 
        }

        private void InstanceOnLogoImageChangeSaved(object sender, LogoImageEventArgs logoImageEventArgs)
        {
            GfxBuilder = new Logo(((Logo) GfxBuilder).LogoId, true);
            RefreshBrush(); 
        }


        public int GetImageId()
        {
            return ((Logo)GfxBuilder).LogoId;
        }

        public void SetImageId(int imageId)
        {
            ((Logo)GfxBuilder).LogoId = imageId;
            var image = ((Logo)GfxBuilder).GetImage(); 

            Height = image.Height;
            Width = image.Width;

            RefreshBrush(); 
        }
    }
}
