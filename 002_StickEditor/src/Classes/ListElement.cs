namespace StickEditor.Classes
{
    /// <summary>
    /// Item of a combo box or list: the text shown and the value behind it, a number or a string.
    /// </summary>
    public class ListElement
    {
        public string DisplayValue { get; set; }
        public int SelectedValue { get; set; }
        public string SelectedStringValue { get; set; }
    }
}
