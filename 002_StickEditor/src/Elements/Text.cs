/*
 * Renders an element producer's value as a label graphic, updating its text and alignment and
 * refreshing the brush whenever the producer raises its change event, and lets callers swap the
 * label's font.
 */
using System;
using System.Drawing;
using StickEditor.BarcodeClasses;

namespace StickEditor.Elements
{
	public class Text : Element, IFontable
	{
		private string _text;

		public Text(ElementProducer element, Font font)
		{
			// Alignment is read from ShiftRight only once; the change handler reuses this value
			// and falls back to left whenever the good ignores alignment.
			_horizontalAlignment = element.ShiftRight ? System.Windows.HorizontalAlignment.Right : System.Windows.HorizontalAlignment.Left;
			ElementProducer = element;
			_text = element.Value(null);
			var pixelColor = element.Id == 77 ? Settings.PixelColor : Settings.TextPixelColor;
			GfxBuilder = new Label(_text, font, pixelColor);
			((Label) GfxBuilder).HorisontalAligment = ElementProducer.Good.IgnoreAligment
				? System.Windows.HorizontalAlignment.Left
				: _horizontalAlignment;
			element.ElementProducerChanged += ElementOnElementProducerChanged;
			CreateElement();
		}

		private void ElementOnElementProducerChanged(object sender, EventArgs eventArgs)
		{
			string text = ElementProducer.Value(null);
			_text = text;
			((Label) GfxBuilder).SetText(_text);
			((Label) GfxBuilder).HorisontalAligment = ElementProducer.Good.IgnoreAligment
				? System.Windows.HorizontalAlignment.Left
				: _horizontalAlignment;
			RefreshBrush();
		}

		public void ChangeFont(Font font)
		{
			((Label) GfxBuilder).SetFont(font);
			// Refreshing the brush after the font changes lets the rendered element show the new
			// label.
			RefreshBrush();
		}

		public Font GetFont()
		{
			return ((Label) GfxBuilder).GetFont();
		}
	}
}
