/*
 * Shows a certification mark through RstImage, built from a logo id and the certification symbol
 * of the producer's Good. The id and symbol setters pass straight to the builder, which redraws
 * only when a value differs, and the brush is refreshed after each.
 */
using StickEditor.Classes;
using StickEditor.GfxClasses;

namespace StickEditor.Elements
{
    internal class RstElement : Element, IRstable
    {
        public RstElement(ElementProducer element, int logoId)
        {
            ElementProducer = element;

            GfxBuilder = new RstImage(logoId, ElementProducer.Good.certificationSymbol);
            CreateElement();
        }

        public int GetImageId()
        {
            return ((RstImage)GfxBuilder).LogoId; 
        }

        public void SetImageId( int imageId)
        {
            ( (RstImage )GfxBuilder).LogoId = imageId;
            RefreshBrush();
        }


        public string GetCertText()
        {
            return ((RstImage)GfxBuilder).CertificationSymbol;
        }

        public void SetCertText(string certText)
        {
         
            ((RstImage)GfxBuilder).CertificationSymbol = certText;

            RefreshBrush();
        }


    }
}
