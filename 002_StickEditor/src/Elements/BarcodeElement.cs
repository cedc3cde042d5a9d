/*
 * Shows a barcode on the label and keeps it in step with its producer. The constructor reads the
 * producer's value for a rule string, picks a barcode builder by the producer's type code and
 * subscribes to the producer's change event. When the producer changes, or the rule is replaced,
 * the value is read again. Only if it differs is it fed to the builder, the brush redrawn and the
 * field resized from the builder's minimum sizes. A size change goes both to the builder and to
 * the BarcodeSize dependency property, whose callback in Element rescales the field.
 */
using System;
using StickEditor.BarcodeClasses;
using StickEditor.GfxClasses;
using Ean13 = StickEditor.BarcodeClasses.Ean13;
// ReSharper disable UnusedAutoPropertyAccessor.Global

namespace StickEditor.Elements
{
    /// <summary>
    /// Класс всех баркодов
    /// </summary>
    internal class BarcodeElement : Element, IBarcodable
    {
        /// <summary>
        /// Last value read from the producer; the change handler compares against it so an
        /// unchanged value costs no redraw or resize.
        /// </summary>
        private string _text;
        /// <summary>
        /// Handed to ElementProducer.Value to choose what gets encoded; GetBarRule returns it,
        /// which makes it the ElementData text for barcode fields.
        /// </summary>
        private string _rule;

        /// <summary>
        /// Order matters here. BarcodeSize is set while GfxBuilder is still null, so OnBarcodeSize
        /// returns at its BaseBarcode check and does not rescale. CreateElement comes last because
        /// it reads GfxBuilder.GetImage and ElementProducer.Id. The Rotated parameter only reaches
        /// the builder; the field's own Rotated property is not set here.
        /// </summary>
        public BarcodeElement(ElementProducer element, string rule, int size, bool Rotated)
        {
            ElementProducer = element;
            _rule = rule; 
            BarcodeSize = size; 
            _text =  element.Value(_rule); 

            GfxBuilder = GetGfxBuilder(element, _text, size, Rotated);

            ElementProducer.ElementProducerChanged += ElementProducerElementProducerChanged;
     
            CreateElement();
        }

        private void ElementProducerElementProducerChanged(object sender, EventArgs e)
        {
            string currentValue = ElementProducer.Value(_rule); 
            // String inequality compares contents, so a producer change that yields the same text
            // skips all of the work below.
            if ( currentValue != _text)
            {
                _text = currentValue;

                ((BaseBarcode)GfxBuilder).Input = _text; 

                RefreshBrush();

                // The three 2D types take the builder's minimum width and height as they are, with
                // no swap for rotation.
                if ( ((BaseBarcode)GfxBuilder).barcodeType == StickEditor.ValueCode.DataMatrix
                    || ((BaseBarcode)GfxBuilder).barcodeType == StickEditor.ValueCode.QR_CODE
                    || ((BaseBarcode)GfxBuilder).barcodeType == StickEditor.ValueCode.MaxiCode )
                {
                     Width = ((BaseBarcode)GfxBuilder).GetMinWidth();
                     Height = ((BaseBarcode)GfxBuilder).GetMinHeight(); 
                }
                else
                {
                    // Linear codes set the length along the symbol from the builder's minimum
                    // width, which goes to Height when the field is turned. The cross size is only
                    // raised, never lowered, and only for CODE128: unrotated with Height 30 and a
                    // minimum of 50 it becomes 50, while Height 80 stays 80. Other linear types
                    // keep their cross size.
                    var minHeight = ((BaseBarcode)GfxBuilder).GetMinHeight();

                    if (!Rotated)
                    {
                        Width = ((BaseBarcode)GfxBuilder).GetMinWidth();
                        if (((BaseBarcode)GfxBuilder).barcodeType == StickEditor.ValueCode.CODE128 && Height < minHeight)
                            Height = minHeight;
                    }
                    else
                    {
                        Height = ((BaseBarcode)GfxBuilder).GetMinWidth();
                        if (((BaseBarcode)GfxBuilder).barcodeType == StickEditor.ValueCode.CODE128 && Width < minHeight)
                            Width = minHeight;
                    }
                }
            }
        }

        /// <summary>
        /// The producer's type code picks the builder. CODE128_A, CODE128_B, CODE128 and the three
        /// 2D types all get Code128B with the code passed on, so that one class tells them apart.
        /// EAN13, UPC_E, ISBN and any unknown code fall to Ean13. Code39, Interleaved2Of5, Itf14
        /// and Ean13 receive no rotation flag.
        /// </summary>
        public static IGfxBuilder GetGfxBuilder(ElementProducer element, string text, int barcodeSize, bool Rotated)
        {
            switch (element.Id)
            {
                case StickEditor.ValueCode.CODE128_A:
                    return new Code128B(text, Settings.PixelColor, StickEditor.ValueCode.CODE128_A, barcodeSize, Rotated);
                case StickEditor.ValueCode.CODE128_B:
                    return new Code128B(text, Settings.PixelColor, StickEditor.ValueCode.CODE128_B, barcodeSize, Rotated);
                case StickEditor.ValueCode.CODE39:
                    return new Code39(text, Settings.PixelColor, barcodeSize);
                case StickEditor.ValueCode.INTERLEAVED2_OF_5:
                    return new Interleaved2Of5(text, Settings.PixelColor, barcodeSize);
                case StickEditor.ValueCode.ITF14:
                    return new Itf14(text, Settings.PixelColor, barcodeSize);
                case StickEditor.ValueCode.CODE128:
                    return new Code128B(text, Settings.PixelColor, StickEditor.ValueCode.CODE128, barcodeSize, Rotated);
                case StickEditor.ValueCode.DataMatrix:
                    return new Code128B(text, Settings.PixelColor, StickEditor.ValueCode.DataMatrix, barcodeSize, Rotated);
                case StickEditor.ValueCode.QR_CODE:
                    return new Code128B(text, Settings.PixelColor, StickEditor.ValueCode.QR_CODE, barcodeSize, Rotated);
                case StickEditor.ValueCode.MaxiCode:
                    return new Code128B(text, Settings.PixelColor, StickEditor.ValueCode.MaxiCode, barcodeSize, Rotated);
                case StickEditor.ValueCode.EAN13:
                case StickEditor.ValueCode.UPC_E:
                case StickEditor.ValueCode.ISBN:
                default:
                    return new Ean13(text, Settings.PixelColor, barcodeSize);
            }
        }

        #region IBarcodable Members

        /// <summary>
        /// Reuses the producer-change handler so the new rule takes effect the same way. A rule
        /// that yields the same text redraws nothing.
        /// </summary>
        public void SetBarRule(string reule)
        {
            _rule = reule; 
            ElementProducerElementProducerChanged(this, EventArgs.Empty);
        }

        public string GetBarRule()
        {
            return _rule;
        } 
        
        /// <summary>
        /// The builder gets the new size first, so when the BarcodeSize callback runs OnBarcodeSize
        /// (whose CODE128 branch measures the builder) the builder already holds it. Passing the
        /// current size fires no callback and leaves the field as it is.
        /// </summary>
        public void ChangeBarcodeSize(int size)
        {
            ((BaseBarcode)GfxBuilder).barcodeSize = size;
            BarcodeSize = size; 
        }


        public int GetBarcodeSize()
        {
            return BarcodeSize;
        } 

        #endregion
    }
}
