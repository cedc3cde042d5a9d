using StickEditor.Elements;
using StickEditor.GfxClasses;

namespace StickEditor.GfxClasses
{
    internal class TextElement : Text, ITextable
    {
        private string _text;

        public TextElement(ElementProducer element, string text, Font font)
            : base(element, font)
        {
            _text = text;

            ((BarcodeClasses.Label)GfxBuilder).SetText(_text);
            // Text's constructor sized the field to the empty text; a stored field is resized later.
            SetSizeAsImage(GfxBuilder.GetImage());
            // Runs after Text's handler, which writes the producer's value ("" for free text).
            element.ElementProducerChanged += (sender, e) => SetText(_text);
        }

        /// <summary>
        /// The label builder needs the new text before RefreshBrush can repaint the picture with
        /// it.
        /// </summary>
        public void SetText(string text)
        {
            _text = text;
            ((BarcodeClasses.Label)GfxBuilder).SetText(_text);
            // Builds a new brush from the builder, so the changed text shows.
            base.RefreshBrush();
        }

        public string GetText()
        {
            return _text;
        }
    }
}
