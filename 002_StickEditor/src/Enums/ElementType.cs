namespace StickEditor.Enums
{
    /// <summary>
    /// Ids of the producers that are not a field of the good (ElementProducer.Id).
    /// </summary>
    public enum ElementType
    {
        /// <summary>
        /// Pictogram and logotype; the element's data is the picture id.
        /// </summary>
        PictureLibrary = 75,

        /// <summary>
        /// Line and frame; a line is stored with H = 0.
        /// </summary>
        Picture = 76,

        /// <summary>
        /// Free text; the element's data is the font character and the text.
        /// </summary>
        Text = 77
    }
}
