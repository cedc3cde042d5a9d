/*
 * Contracts for label elements: IGfxBuilder renders into a WriteableBitmap and exposes size and
 * size limits. Each smaller interface adds one editable property: an image id, cert text with an
 * image id, a font, a thickness, or a barcode rule and size.
 */
using System.Windows.Media.Imaging;
using StickEditor.Classes;

namespace StickEditor.Elements
{
    public interface IGfxBuilder
    {
        WriteableBitmap GetImage();

        int DrawImage(ScaledBitmap image);

        int SetWidth(int width);
        int SetHeight(int height);
        int GetWidth();
        int GetHeight();

        double GetMinWidth();
        double GetMaxWidth();
        double GetMinHeight();
        double GetMaxHeight();
    }

    public interface IImageable
    {
        int  GetImageId();
        void SetImageId(int imageId);
    }

    public interface IRstable
    {
        int     GetImageId();
        string  GetCertText();
        void    SetImageId(int imageId);
        void    SetCertText(string certText);
    }

    public interface IFontable
    {
        void ChangeFont(Font font);
        Font GetFont();
    }

    /// <summary>
    /// Declared internal, so only this assembly can implement or reference it.
    /// </summary>
    internal interface IThicknessable
    {
        int GetThicknes();
        void SetThicknes(int thickness);
    }

    public interface IBarcodable
    {
        void SetBarRule(string reule);
        string GetBarRule();
        void ChangeBarcodeSize(int size); 
        int GetBarcodeSize();
    }
}
