/*
 * Contract for elements whose text can be read and replaced.
 */
namespace StickEditor.GfxClasses
{
    public interface ITextable
    {
        void SetText(string text);
        string GetText();
    }
}
