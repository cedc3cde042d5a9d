/*
 * Enumerations for interface language, fonts and barcode types; Font and BarcodeType carry
 * explicit numeric values.
 */
namespace StickEditor
{
    public enum Lang
    {
        Rus,
        Eng,
        Arm,
        Ita,
        Kaz,
        Fra,
    }

    public enum Font
    {
        /// <summary>
        /// Numbering starts at 1, so default(Font), which is 0, matches no named font.
        /// </summary>
        font_s_8x16 = 1,
        font_s_8x19 = 2,
        font_s_8x22 = 3,
        font_s_12x20 = 4,
        font_s_12x24 = 5,

        font_m_8x16 = 6,
        font_m_8x19 = 7,
        font_m_8x22 = 8,
        font_m_12x20 = 9,
        font_m_12x24 = 10
    }



    public enum BarcodeType
    {
        /// <summary>
        /// The values are explicit codes in one byte range; 0x7F is skipped between Itf14 and
        /// GS1DataBarExpandedStacked.
        /// </summary>
        Ean13                       = 0x79,
        Ean128                      = 0x7A,
        Code128                     = 0x7B,
        Code39                      = 0x7C,
        I2Of5                       = 0x7D,
        Itf14                       = 0x7E,
        GS1DataBarExpandedStacked   = 0x80,
        DataMatrix                  = 0x81,
        GS1DataMatrix               = 0x82,
        DataMatrixHonestSign        = 0x83
    }



}
