namespace StickEditor.Classes
{
    /// <summary>
    /// Language of the interface and of its help files, as an LCID in hex without leading zeros:
    /// "419" Russian (the built-in texts), "409" English.
    /// </summary>
    public static class FontsSet
    {
        public static string Language { get; set; } = "419";
    }
}
