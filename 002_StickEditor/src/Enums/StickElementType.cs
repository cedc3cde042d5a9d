namespace StickEditor.Enums
{
    /// <summary>
    /// Category of an ElementProducer (ElementProducer.StickType).
    /// </summary>
    public enum StickElementType
    {
        Text = 0,
        Rst = 1,
        Barcode = 2,
        PictureLibrary = 3,
        Picture = 4
    }
}
