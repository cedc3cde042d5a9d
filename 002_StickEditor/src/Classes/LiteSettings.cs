namespace StickEditor.Classes
{
    /// <summary>
    /// Settings of the LITE label (InnerData rows 1-6 and 9).
    /// </summary>
    public class LiteSettings
    {
        /// <summary>
        /// Label height, 30 or 40.
        /// </summary>
        public int Height { get; set; }
        public int Prefix { get; set; }
        public int BarcodeId { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public bool IsDatePrinting { get; set; }
        /// <summary>
        /// Weight format, 0..3.
        /// </summary>
        public int WeightType { get; set; }
    }
}
