/*
 * WPF dialog for composing a Code 128, Code 39, Interleaved 2 of 5 or DataMatrix barcode template
 * as a run of two-character pairs. A constant is "0" followed by its character, and a field is a
 * run of letter-digit pairs taken from the template lists. The constructor picks the template
 * list, help topic and sizing for the barcode type, builds the whitelist of allowed pairs through
 * GetAllPairs, and loads the incoming barcode into BarcodeBox in display form. Both add buttons go
 * through AddTetx, which checks width, the DataMatrix symbol limit and the whitelist before
 * appending. CorrectBarCodeView re-splits the box text into space-separated pairs after every
 * change, while BarCode, BarcodeWide and Vertical expose the result.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using StickEditor.BarcodeClasses;
using StickEditor.Classes;
using StickEditor.GfxClasses;

namespace StickEditor.WpfForms
{
    public partial class CodeLike128Edit
    {
        /// <summary>
        /// Whitelist of every pair AddTetx accepts, built once in the constructor from the constant
        /// pairs for the barcode type plus every pair of the chosen template list; CheckElements
        /// tests each pair of new text against it.
        /// </summary>
        private readonly List<string> _atamarElements;
        /// <summary>
        /// Templates offered for Code128 and both DataMatrix types; each value is a run of pairs
        /// inserted as is by the element button. Because these are instance fields, Translate.Value
        /// runs again for every new dialog.
        /// </summary>
        private readonly List<ListElement> _code128Elements = new List<ListElement>
        {
            new ListElement { DisplayValue = Translate.Value("Code"), SelectedStringValue = "N9N8N7N6N5N4N3N2N1" },
            new ListElement { DisplayValue = Translate.Value("Plu"), SelectedStringValue = "T8T7T6T5T4T3T2T1" },
            new ListElement { DisplayValue = Translate.Value("BestBeforeDate"), SelectedStringValue = "Y6Y5Y4Y3Y2Y1" },
            new ListElement { DisplayValue = Translate.Value("GroupCode"), SelectedStringValue = "G5G4G3G2G1" },
            new ListElement { DisplayValue = Translate.Value("OperatorCode"), SelectedStringValue = "O9O8O7O6O5O4O3O2O1" },
            new ListElement { DisplayValue = Translate.Value("OpStoreCode"), SelectedStringValue = "M9M8M7M6M5M4M3M2M1" },
            new ListElement { DisplayValue = Translate.Value("MoveReciveStoreCode"), SelectedStringValue = "V9V8V7V6V5V4V3V2V1" },
            new ListElement { DisplayValue = Translate.Value("ContractorCode"), SelectedStringValue = "L9L8L7L6L5L4L3L2L1" },
            new ListElement { DisplayValue = Translate.Value("NetWeight"), SelectedStringValue = "W9W8W7W6W5W4W3W2W1" },
            new ListElement { DisplayValue = Translate.Value("PureWeight"), SelectedStringValue = "A9A8A7A6A5A4A3A2A1" },
            new ListElement { DisplayValue = Translate.Value("GrossWeight"), SelectedStringValue = "B9B8B7B6B5B4B3B2B1" },
            new ListElement { DisplayValue = Translate.Value("ItemQuantity"), SelectedStringValue = "Q9Q8Q7Q6Q5Q4Q3Q2Q1" },
            new ListElement { DisplayValue = Translate.Value("Cost"), SelectedStringValue = "C9C8C7C6C5C4C3C2C1" },
            new ListElement { DisplayValue = Translate.Value("PackDate"), SelectedStringValue = "I6I5I4I3I2I1" },
            new ListElement { DisplayValue = Translate.Value("WorkShiftNumber"), SelectedStringValue = "F8F7F6F5F4F3F2F1" },
            new ListElement { DisplayValue = Translate.Value("ReceiptNumber"), SelectedStringValue = "E8E7E6E5E4E3E2E1" },
            new ListElement { DisplayValue = Translate.Value("DeviceTransactionNumber"), SelectedStringValue = "D8D7D6D5D4D3D2D1" },
            new ListElement { DisplayValue = Translate.Value("DeviceId"), SelectedStringValue = "H8H7H6H5H4H3H2H1" },
            new ListElement { DisplayValue = Translate.Value("TerminalLine"), SelectedStringValue = "R9R8R7R6R5R4R3R2R1" },
            new ListElement { DisplayValue = Translate.Value("ItemIdentifier"), SelectedStringValue = "S8S7S6S5S4S3S2S1" },
            new ListElement { DisplayValue = Translate.Value("Ean128EditParam3"), SelectedStringValue = "Z8Z7Z6Z5Z4Z3Z2Z1" },
            new ListElement { DisplayValue = Translate.Value("BarcodePrefix"), SelectedStringValue = "P2P1"},
            new ListElement { DisplayValue = Translate.Value("PackTime"), SelectedStringValue = "K6K5K4K3K2K1" },
            new ListElement { DisplayValue = Translate.Value("DocumentCode"), SelectedStringValue = "J9J8J7J6J5J4J3J2J1" },
            new ListElement { DisplayValue = Translate.Value("DigitsPanelControlExternalBarCode"), SelectedStringValue = "XXXXXXXXXXXXXXXXXXXXXXXXXX" }
        };

        /// <summary>
        /// Template list for Code39; its pairs also go into _atamarElements, so a field absent here
        /// is rejected by CheckElements even if typed into the structure box.
        /// </summary>
        private readonly List<ListElement> _code39Elements = new List<ListElement>
        {
            new ListElement { DisplayValue = Translate.Value("Code"), SelectedStringValue = "N9N8N7N6N5N4N3N2N1" },
            new ListElement { DisplayValue = Translate.Value("Plu"), SelectedStringValue = "T8T7T6T5T4T3T2T1" },
            new ListElement { DisplayValue = Translate.Value("BestBeforeDate"), SelectedStringValue = "Y6Y5Y4Y3Y2Y1" },
            new ListElement { DisplayValue = Translate.Value("GroupCode"), SelectedStringValue = "G5G4G3G2G1" },
            new ListElement { DisplayValue = Translate.Value("OperatorCode"), SelectedStringValue = "O9O8O7O6O5O4O3O2O1" },
            new ListElement { DisplayValue = Translate.Value("OpStoreCode"), SelectedStringValue = "M9M8M7M6M5M4M3M2M1" },
            new ListElement { DisplayValue = Translate.Value("MoveReciveStoreCode"), SelectedStringValue = "V9V8V7V6V5V4V3V2V1" },
            new ListElement { DisplayValue = Translate.Value("ContractorCode"), SelectedStringValue = "L9L8L7L6L5L4L3L2L1" },
            new ListElement { DisplayValue = Translate.Value("NetWeight"), SelectedStringValue = "W9W8W7W6W5W4W3W2W1" },
            new ListElement { DisplayValue = Translate.Value("PureWeight"), SelectedStringValue = "A9A8A7A6A5A4A3A2A1" },
            new ListElement { DisplayValue = Translate.Value("GrossWeight"), SelectedStringValue = "B9B8B7B6B5B4B3B2B1" },
            new ListElement { DisplayValue = Translate.Value("ItemQuantity"), SelectedStringValue = "Q9Q8Q7Q6Q5Q4Q3Q2Q1" },
            new ListElement { DisplayValue = Translate.Value("Cost"), SelectedStringValue = "C9C8C7C6C5C4C3C2C1" },
            new ListElement { DisplayValue = Translate.Value("PackDate"), SelectedStringValue = "I6I5I4I3I2I1" },
            new ListElement { DisplayValue = Translate.Value("WorkShiftNumber"), SelectedStringValue = "F8F7F6F5F4F3F2F1" },
            new ListElement { DisplayValue = Translate.Value("ReceiptNumber"), SelectedStringValue = "E8E7E6E5E4E3E2E1" },
            new ListElement { DisplayValue = Translate.Value("DeviceTransactionNumber"), SelectedStringValue = "D8D7D6D5D4D3D2D1" },
            new ListElement { DisplayValue = Translate.Value("DeviceId"), SelectedStringValue = "H8H7H6H5H4H3H2H1" },
            new ListElement { DisplayValue = Translate.Value("TerminalLine"), SelectedStringValue = "R9R8R7R6R5R4R3R2R1" },
            new ListElement { DisplayValue = Translate.Value("DigitsPanelControlExternalBarCode"), SelectedStringValue = "XXXXXXXXXXXXXXXXXXXXXXXXXX" }
        };

        /// <summary>
        /// Template list for Interleaved 2 of 5, the type whose constants GetAllPairs limits to the
        /// digits 0-9.
        /// </summary>
        private readonly List<ListElement> _codeI2O5Elements = new List<ListElement>
        {
            new ListElement { DisplayValue = Translate.Value("Code"), SelectedStringValue = "N9N8N7N6N5N4N3N2N1" },
            new ListElement { DisplayValue = Translate.Value("Plu"), SelectedStringValue = "T8T7T6T5T4T3T2T1" },
            new ListElement { DisplayValue = Translate.Value("BestBeforeDate"), SelectedStringValue = "Y6Y5Y4Y3Y2Y1" },
            new ListElement { DisplayValue = Translate.Value("OperatorCode"), SelectedStringValue = "O9O8O7O6O5O4O3O2O1" },
            new ListElement { DisplayValue = Translate.Value("NetWeight"), SelectedStringValue = "W9W8W7W6W5W4W3W2W1" },
            new ListElement { DisplayValue = Translate.Value("PureWeight"), SelectedStringValue = "A9A8A7A6A5A4A3A2A1" },
            new ListElement { DisplayValue = Translate.Value("GrossWeight"), SelectedStringValue = "B9B8B7B6B5B4B3B2B1" },
            new ListElement { DisplayValue = Translate.Value("ItemQuantity"), SelectedStringValue = "Q9Q8Q7Q6Q5Q4Q3Q2Q1" },
            new ListElement { DisplayValue = Translate.Value("Cost"), SelectedStringValue = "C9C8C7C6C5C4C3C2C1" },
            new ListElement { DisplayValue = Translate.Value("PackDate"), SelectedStringValue = "I6I5I4I3I2I1" },
            new ListElement { DisplayValue = Translate.Value("PackTime"), SelectedStringValue = "K6K5K4K3K2K1" },
            new ListElement { DisplayValue = Translate.Value("WorkShiftNumber"), SelectedStringValue = "F8F7F6F5F4F3F2F1" },
            new ListElement { DisplayValue = Translate.Value("ReceiptNumber"), SelectedStringValue = "E8E7E6E5E4E3E2E1" },
            new ListElement { DisplayValue = Translate.Value("DeviceTransactionNumber"), SelectedStringValue = "D8D7D6D5D4D3D2D1" },
            new ListElement { DisplayValue = Translate.Value("DeviceId"), SelectedStringValue = "H8H7H6H5H4H3H2H1" },
            new ListElement { DisplayValue = Translate.Value("TerminalLine"), SelectedStringValue = "R9R8R7R6R5R4R3R2R1" },
            new ListElement { DisplayValue = Translate.Value("DigitsPanelControlExternalBarCode"), SelectedStringValue = "XXXXXXXXXXXXXXXXXXXXXXXXXX" }
        };

        /// <summary>
        /// For I2Of5 every space is removed, since no pair there holds a space. Other types drop
        /// every third character, the separator slots of the display form, so a constant space "0 "
        /// survives: "0A N9 N8" loses indices 2 and 5 and gives "0AN9N8". This depends on
        /// BarcodeBox holding the single-space layout that CorrectBarCodeView produces.
        /// </summary>
        public string BarCode
        {
            get
            {
                if (_barType == BarcodeType.I2Of5)
                {
                    return new string(BarcodeBox.Text.Where(c => c != ' ').ToArray());
                }
                var newString = "";
                for (var i = 0; i < BarcodeBox.Text.Length; i++)
                {
                    if ((i + 1) % 3 != 0)
                    {
                        newString += BarcodeBox.Text[i].ToString();
                    }
                }
                return newString;
            }
        }

        /// <summary>
        /// Width in whole millimetres of the compact barcode; OkClick compares it with 54 to decide
        /// on vertical placement.
        /// </summary>
        public int BarcodeWide
        {
            get { return GetBarcodeLenInMm(BarCode); }
        }

        /// <summary>
        /// Set only by OkClick, so it stays false unless the confirmed barcode was wider than 54
        /// mm.
        /// </summary>
        public bool Vertical
        {
            get { return _vertical; }
        }

        /// <summary>
        /// Millimetres per non-space character in GetBarcodeLenInMm's first estimate; only the
        /// I2Of5 branch keeps that estimate, and the other types replace it.
        /// </summary>
        private readonly double _letterSizeInMm = 1.5;
        /// <summary>
        /// Limit used by IsNewBarcodeTooWide and shown in its message; the constructor lowers it to
        /// 54 for DataMatrix.
        /// </summary>
        private int MaxWide = 200;
        /// <summary>
        /// Characters kept from Code39 constant text after upper-casing; AddConstantClick drops any
        /// other character without notice.
        /// </summary>
        private const string Code39Alphabet = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

        /// <summary>
        /// Filter for constant text in Code128 and DataMatrix; it ends with a space, so a typed
        /// space becomes the pair "0 ".
        /// </summary>
        private const string Code128Alphabet =
            "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-/#:;<=>?!\"%&'()*+,._$|@{}[]^~\\` ";

        /// <summary>
        /// Second characters of all constant pairs, with space shown as a translated word, listed
        /// in the wrong-symbol message; filled as a side effect of GetAllPairs.
        /// </summary>
        private string _validSymbols;
        private bool _vertical;

        private readonly HelpHelper.HelpTopics _helpTopics;
        private readonly BarcodeType _barType;
        private List<ListElement> codeElements;
        /// <summary>
        /// DataMatrix symbol budget; after the constructor it holds the passed count minus the
        /// pairs of the starting barcode, so AddTetx can add the current pair count back without
        /// counting those pairs twice.
        /// </summary>
        private int CounSymbolBarcodeInLb;

        public CodeLike128Edit(Window owner, BarcodeType barType, string barcode, int inCounSymbolBarcodeInLb = 0)
        {
            InitializeComponent();
            CounSymbolBarcodeInLb = inCounSymbolBarcodeInLb;

            ConstantTitle.Content = Translate.Value("CodeLike128EditConstantTitle");
            Title = Translate.Value("CodeLike128EditTitle");
            AddConstantButton.Content = Translate.Value("CodeLike128EditAddButton");
            BarcodeTitle.Content = Translate.Value("CodeLike128EditBarcodeTitle");
            ParamNameLabel.Content = Translate.Value("CodeLike128EditParamNameLabel");
            StructLabel.Content = Translate.Value("CodeLike128EditStructLabel");
            AddElementButton.Content = Translate.Value("CodeLike128EditAddButton");
            ClearButton.Content = Translate.Value("Clear");
            OkButton.Content = Translate.Value("Apply2");
            CancelButton.Content = Translate.Value("Cancel1");
            DeleteLastParametr.Content = Translate.Value("DeleteLastParametr");
            // Code39 keeps the 1.5 mm letter size and the 200 mm limit from the field
            // initializers, and any other type throws, so later methods only meet these five
            // types.
            switch (barType)
            {
                case BarcodeType.Code128:
                    _helpTopics = HelpHelper.HelpTopics.Code128;
                    codeElements = _code128Elements;
                    Title += "Code-128";
                    BarcodeTitle.Content = Translate.Value("CodeLike128EditTitle128");
                    Title = Translate.Value("CodeLike128EditTitle128");
                    _letterSizeInMm = 1.5;
                    break;

                case BarcodeType.Code39:
                    _helpTopics = HelpHelper.HelpTopics.Code39;
                    codeElements = _code39Elements;
                    Title += "Code-39";
                    BarcodeTitle.Content = Translate.Value("CodeLike128EditTitle39");
                    Title = Translate.Value("CodeLike128EditTitle39");
                    break;

                case BarcodeType.I2Of5:
                    _helpTopics = HelpHelper.HelpTopics.I2O5;
                    codeElements = _codeI2O5Elements;
                    Title += "Interleaved 2 of 5";
                    BarcodeTitle.Content = Translate.Value("CodeLike128EditTitle2of5");
                    Title = Translate.Value("CodeLike128EditTitle2of5");
                    _letterSizeInMm = 1.0;
                    break;

                // Both DataMatrix variants share the Code128 templates and constants, and their
                // titles reuse the Code128 text with the name replaced.
                case BarcodeType.DataMatrix:                
                case BarcodeType.DataMatrixHonestSign:
                    _helpTopics = HelpHelper.HelpTopics.DataMatrix;
                    codeElements = _code128Elements;
                    Title += "DataMatrix";
                    BarcodeTitle.Content = Translate.Value("CodeLike128EditTitle128").Replace("Code128", "DataMatrix");
                    Title = Translate.Value("CodeLike128EditTitle128").Replace("Code128", "DataMatrix");
                    _letterSizeInMm = 1.0;
                    MaxWide = 54;
                    break;

                default:
                    throw new Exception(Translate.Value("CodeLike128EditWrongBarcodetype"));
            }

            // Besides returning the whitelist, GetAllPairs fills _validSymbols here.
            _atamarElements = GetAllPairs(codeElements, barType);
            Owner = owner;
            ShowInTaskbar = false;
            ElementComboBox.ItemsSource = codeElements;

            // _barType has to be assigned before CorrectBarCodeView and BarCode run on the next
            // lines, since both branch on it.
            _barType = barType;
            // Converts the incoming text to display form, for example "0A  N9" becomes "0A N9".
            BarcodeBox.Text = CorrectBarCodeView(barcode);
            // A 10-pair barcode passed with a count of 40 leaves 30; AddTetx then adds the 10
            // current pairs back, giving 40 before anything new is added.
            CounSymbolBarcodeInLb -= BarCode.Length / 2;
        }

        /// <summary>
        /// Turns text into pairs joined by single spaces. For non-I2Of5 types a small state machine
        /// keeps the first character and the character right after each pair start, even a space,
        /// and skips spaces while waiting for the next pair start, so runs of separators collapse
        /// but the space in a "0 " constant survives. I2Of5 simply drops every space.
        /// </summary>
        private string CorrectBarCodeView(string barcode)
        {
            if (_barType == BarcodeType.I2Of5)
            {
                barcode = new string(barcode.Where(c => c != ' ').ToArray());
            }
            else
            {
                // isOnce marks the very first character; isFirst means the previous kept character
                // started a pair.
                var newString = "";
                var isOnce = true;
                var isFirst = false;
                foreach (var c in barcode)
                {
                    if (isOnce)
                    {
                        newString += c.ToString();
                        isOnce = false;
                        isFirst = true;
                    }
                    else if (isFirst)
                    {
                        newString += c.ToString();
                        isFirst = false;
                    }
                    else if (c != ' ')
                    {
                        newString += c.ToString();
                        isFirst = true;
                    }
                }

                barcode = newString;
            }

            // "0AN9N8" splits into "0A", "N9", "N8" and joins to "0A N9 N8"; an odd trailing
            // character is dropped by the integer division.
            var ss = new List<string>();
            for (var i = 0; i < barcode.Length / 2; i++)
            {
                ss.Add(barcode.Substring(i * 2, 2));
            }
            var sb = new StringBuilder();
            foreach (var s in ss)
            {
                if (sb.Length > 0)
                {
                    sb.Append(" ");
                }
                sb.Append(s);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the accepted pair list in order: first the constant pairs "0" plus each character
        /// valid for the type, then each pair of every template that is not already present. For
        /// Code128 and DataMatrix only single-character entries of Code128B.Chars become constants.
        /// </summary>
        private List<string> GetAllPairs(List<ListElement> elements, BarcodeType bt)
        {
            var pairs = new List<string>();

            switch (bt)
            {
                case BarcodeType.Code128:
                case BarcodeType.DataMatrix:
                case BarcodeType.DataMatrixHonestSign:
                    pairs.AddRange(from c in Code128B.Chars where c.Length == 1 select "0" + c);
                    break;

                case BarcodeType.Code39:
                    pairs.AddRange(from pair in Code39.Chars select "0" + pair.Key);
                    break;

                case BarcodeType.I2Of5:
                    pairs = new List<string> { "00", "01", "02", "03", "04", "05", "06", "07", "08", "09" };
                    break;
            }

            // Reads the second character of each constant pair; template pairs are appended only
            // afterwards, so _validSymbols lists constants alone.
            var symbolsString = new StringBuilder(pairs.Capacity);
            foreach (var pair in pairs)
            {
                symbolsString.Append(pair[1]);
            }
            _validSymbols = symbolsString.ToString().Replace(" ", Translate.Value("CodeLike128EditSpace"));

            //добавляем все остальные тоже в список
            foreach (var element in elements)
            {
                // A template such as "T8T7" contributes "T8" and "T7", and the all-X template
                // contributes a single "XX".
                for (var i = 0; i < element.SelectedStringValue.Length / 2; i++)
                {
                    var s = element.SelectedStringValue.Substring(i*2, 2);
                    if (!pairs.Contains(s))
                    {
                        pairs.Add(s);
                    }
                }
            }

            return pairs;
        }

        /// <summary>
        /// Shows the selected template in display form in the structure box, where the user may
        /// edit it before adding; when the selection is cleared only the read-only lock is lifted
        /// and the text stays.
        /// </summary>
        private void ElementSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            StructureTextBox.IsReadOnly = false;
            if (ElementComboBox.SelectedIndex == -1)
            {
                return;
            }

            StructureTextBox.Text = CorrectBarCodeView(ElementComboBox.SelectedValue.ToString());
            // The all-X template is locked so it is added whole; AddTetx unlocks the box after any
            // successful add.
            if (StructureTextBox.Text == "XX XX XX XX XX XX XX XX XX XX XX XX XX")
            {
                StructureTextBox.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Estimates printed width in millimetres, rounded up, for either display or compact text.
        /// Code128 and Code39 count pairs: if index 2 holds a space the string is in display form
        /// with (length+1)/3 pairs, otherwise it has length/2.
        /// </summary>
        private int GetBarcodeLenInMm(string barcodeString)
        {
            double newLen = barcodeString.Count(c => c != ' ') * _letterSizeInMm;
            switch (_barType)
            {
                case BarcodeType.Code128:
                    var count128 = barcodeString.Length == 0
                        ? 0
                        : barcodeString.Length == 2
                            ? 1
                            : barcodeString[2] == ' '
                                ? (barcodeString.Length + 1) / 3
                                : barcodeString.Length / 2;
                    // "0A N9 N8" has length 8, so 3 pairs; (3+2)*0.287*12+1.5 = 18.72, rounded up
                    // to 19 mm.
                    newLen = count128 == 0
                        ? 0
                        : (count128 + 2) * 0.287 * 12 + 1.5;
                    break;

                case BarcodeType.Code39:
                    // A single pair gets a fixed 10.332, the same value the formula below yields
                    // for one pair.
                    if (barcodeString.Length == 2)
                    {
                        newLen = 10.332;
                    }
                    else
                    {
                        var count39 = barcodeString.Length == 0
                        ? 0
                        : barcodeString.Length < 3
                            ? 1
                            : barcodeString[2] == ' '
                                ? (barcodeString.Length + 1) / 3
                                : barcodeString.Length / 2;

                        // Same formula without the 1.5 term: "0A 0B" holds 2 pairs, 4*3.444 =
                        // 13.776, so 14 mm.
                        newLen = count39 == 0
                            ? 0
                            : (count39 + 2) * 0.287 * 12;
                    }
                    break;

                case BarcodeType.I2Of5:
                    // Rounds up to a multiple of 4: 10 characters at 1.0 mm give 12.
                    newLen = Math.Ceiling(newLen / 4) * 4;
                    break;

                // Builds the symbol, always with the plain DataMatrix type, and scales its width
                // by 0.3: a width of 24 gives 7.2, so 8.
                case BarcodeType.DataMatrix:
                case BarcodeType.DataMatrixHonestSign:
                    if(barcodeString.Length == 0) return 0;
                    double width = 0;
                    var boolBoard = Good.BuildBarcode(new Good(), barcodeString, BarcodeType.DataMatrix);
                    width = DataMatrixDraw.GetWidthFromString(boolBoard);
                    // A zero width returns 10000, above any MaxWide, so IsNewBarcodeTooWide
                    // rejects the text.
                    if(width == 0) return 10000;
                    newLen = width* 3.0 / 10.0;
                    break;
            }
            return (int) Math.Ceiling(newLen);
        }

        /// <summary>
        /// Code128 never counts as too wide. DataMatrix measures the compact result as one string,
        /// while the other types add the width of the current box text to the width of the new text
        /// measured alone, each with its own +2 term.
        /// </summary>
        private bool IsNewBarcodeTooWide(string addingString = "")
        {
            if (_barType == BarcodeType.Code128) return false;
            if (_barType == BarcodeType.DataMatrix || _barType == BarcodeType.DataMatrixHonestSign)
            {
                return GetBarcodeLenInMm(BarCode + addingString) >  MaxWide;
            }
            else
                return (GetBarcodeLenInMm(BarcodeBox.Text) + GetBarcodeLenInMm(addingString) > MaxWide);
        }

        /// <summary>
        /// Returns false for an odd length or for any pair missing from _atamarElements; an empty
        /// string passes.
        /// </summary>
        private bool CheckElements(string elements)
        {
            // The text is checked as it will be added, so a lower-case field or a character
            // outside the alphabet is rejected. Only I2of5 drops spaces, its separators.
            elements = _barType == BarcodeType.I2Of5
                ? new string(elements.Where(c => c != ' ').ToArray())
                : elements;

            if (elements.Length % 2 != 0)
            {
                return false;
            }
            for (var i = 0; i < elements.Length / 2; i++)
            {
                if (!_atamarElements.Contains(elements.Substring(i * 2, 2)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Turns constant text into "0" plus character pairs. I2Of5 keeps every non-space character
        /// and leaves digit checking to CheckElements; Code39 and Code128 upper-case first,
        /// DataMatrix keeps case, and characters outside the alphabet are dropped. For Code128,
        /// "ab" gives "0A0B".
        /// </summary>
        private void AddConstantClick(object sender, RoutedEventArgs e)
        {
            var sb = new StringBuilder();
            string newString;
            if (_barType == BarcodeType.I2Of5)
            {
                foreach (var c in from c in ConstantTextBox.Text where c != ' ' select c)
                {
                    sb.Append('0');
                    sb.Append(c);
                }
            }
            else if (_barType == BarcodeType.Code39)
            {
                foreach (var c in from c in ConstantTextBox.Text.ToUpper() where Code39Alphabet.Contains(c) select c)
                {
                    sb.Append('0');
                    sb.Append(c);
                }
            }
            else if (_barType == BarcodeType.DataMatrix || _barType == BarcodeType.DataMatrixHonestSign)
            {
                foreach (var c in from c in ConstantTextBox.Text where Code128Alphabet.Contains(c) select c)
                {
                    sb.Append('0');
                    sb.Append(c);
                }
            }
            else
            {
                foreach (var c in from c in ConstantTextBox.Text.ToUpper() where Code128Alphabet.Contains(c) select c)
                {
                    sb.Append('0');
                    sb.Append(c);
                }
            }
            newString = sb.ToString();
            AddTetx(newString);
            // The constant box is cleared even when AddTetx rejected the text.
            ConstantTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Shared by both add buttons: width comes first, then the DataMatrix limit of 1000
        /// symbols, then the whitelist; any failure shows a message and leaves the box unchanged.
        /// </summary>
        private void AddTetx(string addValue)
        {
            if (IsNewBarcodeTooWide(addValue))
            {
                MessageBox.Show(this, string.Format(Translate.Value("CodeLike128EditBigWidth"), MaxWide), "",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            else if (_barType == BarcodeType.DataMatrix || _barType == BarcodeType.DataMatrixHonestSign)
            {
                // A budget of 990 with 5 pairs in the box and 6 new pairs makes 1001, which is
                // rejected.
                if (CounSymbolBarcodeInLb + addValue.Length / 2 + BarCode.Length / 2 > 1000)
                {
                    MessageBox.Show(this, string.Format(Translate.Value("CodeDataMatrixMaxCout"), MaxWide), "",
                   MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }

            if (!CheckElements(addValue))
            {
                MessageBox.Show(this, Translate.Value("CodeLike128EditWrongSymbols1") +
                    Environment.NewLine + Environment.NewLine +
                    Translate.Value("CodeLike128EditWrongSymbols2") +
                    Environment.NewLine + _validSymbols, "",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // The separator is added only to non-empty text, because CorrectBarCodeView would keep
            // a leading space as the first character of a pair; extra spaces between pairs are
            // collapsed there.
            if (BarcodeBox.Text.Any())
            {
                BarcodeBox.Text += "  ";
            }
            if (StructureTextBox.IsReadOnly)
            {
                StructureTextBox.IsReadOnly = false;
            }
            BarcodeBox.Text = CorrectBarCodeView(BarcodeBox.Text + addValue);
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // A barcode longer than the printable width of the label (54 mm) is placed vertically.
            if (BarcodeWide > 54)
            {
                MessageBox.Show(this, Translate.Value("WarningSetVertical"), "", MessageBoxButton.OK, MessageBoxImage.Information);
                // Nothing in the dialog clears this flag once it is set.
                _vertical = true;
            }
            DialogResult = true;
        }

        /// <summary>
        /// If an element was selected, deselecting fires ElementSelectionChanged, which lifts the
        /// read-only lock; the structure box text is not cleared.
        /// </summary>
        private void ClearButton_OnClick(object sender, RoutedEventArgs e)
        {
            ElementComboBox.SelectedIndex = -1;
            BarcodeBox.Text = string.Empty;
        }

        /// <summary>
        /// Removes the trailing run of pairs that share the last pair's first character, so a whole
        /// template or a run of constants goes in one click. For "0AN9N8", lastChar is 'N', index 2
        /// is 'N' so count grows to 4, index 0 is '0' so the loop stops and "0A" remains. Adjacent
        /// fields with the same letter, or constants added in separate clicks, are removed
        /// together.
        /// </summary>
        private void DeleteLastParametr_Click(object sender, RoutedEventArgs e)
        {
            // BarCode drops only the separators; a space constant ("0 ") stays a pair.
            string oldBarCode = BarCode;
            if (oldBarCode.Length < 2)
            {
                return;
            }

            int count = 2;
            char lastChar = oldBarCode[oldBarCode.Length - count];
            var oldLenght = oldBarCode.Length;
            while (true)
            {
                // The length test stops the loop before an index would fall below zero.
                if ((oldLenght < (count + 2)) || oldBarCode[oldLenght - (count + 2)] != lastChar) break;
                count += 2;
            }
            oldBarCode = oldBarCode.Substring(0, oldLenght - count);
            BarcodeBox.Text = CorrectBarCodeView(oldBarCode);
        }

        /// <summary>
        /// Spaces are removed, including one inside a "0 " pair, before AddTetx; the structure box
        /// is cleared even if the add was rejected.
        /// </summary>
        private void AddElementClick(object sender, RoutedEventArgs e)
        {
            AddTetx(
                new string(StructureTextBox.Text.Where(cr => cr != ' ')
                .ToArray()));
            StructureTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Opens the help topic chosen in the constructor for this barcode type.
        /// </summary>
        private void HelpClick(object sender, MouseButtonEventArgs e)
        {
            HelpHelper.Show(_helpTopics);
        }
    }
}
