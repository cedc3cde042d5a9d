using System;
using System.Globalization;
using System.Text;

namespace StickEditor.Classes
{
    /// <summary>
    /// A sample good whose data fill the label fields in the previews. Its texts are the
    /// Translate keys numbered Id + 1 (SelectingName1, Name1, ... for Id 0), read on every get so
    /// that a language change shows; the numbers are set where the goods are declared (App.xaml).
    /// A new Good is the default good: SelectingName6 and no data.
    /// </summary>
    public class Good
    {
        /// <summary>
        /// Goods 0..4 have sample texts; good 5 (SelectingName6) is the default good.
        /// </summary>
        private const int SampleCount = 5;
        private const int DefaultId = 5;

        private const char Gs = (char)29;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public Good()
        {
            Id = DefaultId;
        }

        public int Id { get; set; }

        /// <summary>
        /// Sort key of the PRO goods lists; "" = not listed there.
        /// </summary>
        public string ProOrder { get; set; } = "";

        public string certificationSymbol { get; set; } = "";
        public bool IgnoreAligment { get; set; }

        #region тексты товара

        public string SelectingName => Translate.Value("SelectingName" + (Id + 1));
        public string Name => SampleText("Name");
        public string Ingredients => SampleText("Ingredients");
        public string BasicUnit => SampleText("basicUnit");
        public string OperatorName => SampleText("operatorName");
        public string OpStoreName => SampleText("opStoreName");
        public string DocumentCode => SampleText("documentCode");
        public string TerminalLine => SampleText("terminalLine");
        public string ContractorName => SampleText("contractorName");
        public string ContractorCode => SampleText("contractorCode");
        public string MoveStoreName => SampleText("moveStoreName");

        private string SampleText(string key)
        {
            return Id >= 0 && Id < SampleCount ? Translate.Value(key + (Id + 1)) : string.Empty;
        }

        #endregion

        #region числовые данные

        public long Code { get; set; }
        public int Plu { get; set; }
        public int GoodsId { get; set; }
        public int GroupCode { get; set; }
        public int BarcodePrefix { get; set; }

        /// <summary>
        /// Weights in kg.
        /// </summary>
        public decimal NetWeight { get; set; }
        public decimal PureWeight { get; set; }
        public decimal GrossWeight { get; set; }
        public decimal TareWeight { get; set; }
        public decimal UnitWeight { get; set; }
        public int TareWeightId { get; set; }

        /// <summary>
        /// Price per kg or per piece, and the cost of the good.
        /// </summary>
        public decimal Price { get; set; }
        public decimal Cost { get; set; }

        public int WeightingQuantity { get; set; }
        public int ItemQuantity { get; set; }

        /// <summary>
        /// Date and time; default(DateTime) means the good has none.
        /// </summary>
        public DateTime PackDate { get; set; }
        public DateTime BestBeforeDate { get; set; }

        public int OperatorCode { get; set; }
        public int OpStoreCode { get; set; }
        public int MoveStoreCode { get; set; }
        public int DeviceId { get; set; }
        public int DeviceTransactionNumber { get; set; }
        /// <summary>
        /// Номер партии.
        /// </summary>
        public int ReceiptNumber { get; set; }
        public int WorkShiftNumber { get; set; }
        public int TerminalNumber { get; set; }

        /// <summary>
        /// A barcode read from outside (the X pairs of a rule).
        /// </summary>
        public string ExternalBarcode { get; set; } = "";

        #endregion

        public override string ToString()
        {
            return SelectingName;
        }

        #region штрихкоды

        public string GetBarcodeString(string rule, BarcodeType type)
        {
            return Expand(rule, type == BarcodeType.Ean13 || type == BarcodeType.Itf14);
        }

        public static string BuildBarcode(Good good, string rule, BarcodeType type)
        {
            return good.GetBarcodeString(rule, type);
        }

        /// <summary>
        /// GS1 data (Ean128, GS1 DataBar Expanded Stacked, GS1 DataMatrix): the rule's pairs give the
        /// AIs and their data, a GS constant ("0" + GS) starts the data and separates the elements.
        /// A GS at the end separates nothing and is left out.
        /// </summary>
        public string GetGs1BarcodeData(string rule)
        {
            return Expand(rule, false).TrimEnd(Gs);
        }

        /// <summary>
        /// A rule is a row of pairs, each giving one character: "0" and a constant character, or a
        /// field letter and a digit position counted from the right of the field's value ("N3N2N1"
        /// gives the last three digits of the code, zero-padded where the value is shorter). "XX"
        /// pairs give the external barcode from its left. With checkDigit, K1 not preceded by K2 is
        /// the EAN/ITF check digit of the characters before it (K6..K1 is otherwise the pack time).
        /// A trailing odd character is ignored.
        /// </summary>
        private string Expand(string rule, bool checkDigit)
        {
            var sb = new StringBuilder();
            if (rule == null)
            {
                return string.Empty;
            }
            var externalPos = 0;
            for (var i = 0; i + 1 < rule.Length; i += 2)
            {
                var letter = rule[i];
                var second = rule[i + 1];
                if (letter == '0')
                {
                    sb.Append(second);
                }
                else if (letter == 'X')
                {
                    sb.Append(externalPos < ExternalBarcode.Length ? ExternalBarcode[externalPos] : '0');
                    externalPos++;
                }
                else if (checkDigit && letter == 'K' && second == '1' && (i < 2 || rule.Substring(i - 2, 2) != "K2"))
                {
                    sb.Append(CheckDigit(sb.ToString()));
                }
                else
                {
                    var value = FieldValue(letter);
                    var at = value.Length - (second - '0');
                    var c = second >= '1' && second <= '9' && at >= 0 ? value[at] : '0';
                    // EAN-13 and ITF-14 hold digits only: another character of a text (R) is a 0,
                    // which keeps every digit at its place.
                    sb.Append(checkDigit && (c < '0' || c > '9') ? '0' : c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Mod-10 check digit of EAN/ITF: weights 3 and 1 alternate from the rightmost digit.
        /// </summary>
        private static char CheckDigit(string data)
        {
            var digits = data.DigitsOnly();
            var sum = 0;
            for (var i = 0; i < digits.Length; i++)
            {
                sum += (digits[digits.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
            }
            return (char)('0' + (10 - sum % 10) % 10);
        }

        /// <summary>
        /// The value behind a field letter: weights in grams, money in kopecks, dates as YYMMDD, the
        /// pack time as HHMMSS. An unknown letter gives "", so its positions are zeros.
        /// </summary>
        private string FieldValue(char letter)
        {
            switch (letter)
            {
                case 'P': return BarcodePrefix.ToString(Inv);
                case 'N': return Code.ToString(Inv);
                case 'T': return Plu.ToString(Inv);
                case 'Z': return Hundredths(Price);
                case 'O': return OperatorCode.ToString(Inv);
                case 'W': return Grams(NetWeight);
                case 'A': return Grams(PureWeight);
                case 'B': return Grams(GrossWeight);
                case 'Q': return ItemQuantity.ToString(Inv);
                case 'C': return Hundredths(Cost);
                case 'E': return ReceiptNumber.ToString(Inv);
                case 'R': return TerminalLine;
                case 'Y': return DateText(BestBeforeDate, "yyMMdd");
                case 'I': return DateText(PackDate, "yyMMdd");
                case 'K': return DateText(PackDate, "HHmmss");
                case 'G': return GroupCode.ToString(Inv);
                case 'M': return OpStoreCode.ToString(Inv);
                case 'V': return MoveStoreCode.ToString(Inv);
                case 'L': return ContractorCode;
                case 'F': return WorkShiftNumber.ToString(Inv);
                case 'D': return DeviceTransactionNumber.ToString(Inv);
                case 'H': return DeviceId.ToString(Inv);
                case 'S': return GoodsId.ToString(Inv);
                case 'J': return DocumentCode;
                default: return string.Empty;
            }
        }

        private static string Grams(decimal kg)
        {
            return Math.Round(kg * 1000).ToString("0", Inv);
        }

        private static string Hundredths(decimal money)
        {
            return Math.Round(money * 100).ToString("0", Inv);
        }

        /// <summary>
        /// "" for a good without this date.
        /// </summary>
        public static string DateText(DateTime date, string format)
        {
            return date == default(DateTime) ? string.Empty : date.ToString(format, Inv);
        }

        #endregion
    }
}
