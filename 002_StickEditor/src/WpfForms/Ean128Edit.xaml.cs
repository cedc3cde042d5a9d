using DatabarExpandedStacked;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using StickEditor.Classes;

namespace StickEditor.WpfForms
{
    /// <summary>
    /// Builds the GS1 structure of EAN-128 (GS1-128), GS1 DataBar Expanded Stacked and GS1
    /// DataMatrix: element strings of an AI and its data. As in CodeLike128Edit the data are pairs:
    /// "0" and a constant character, or a field letter and the place of its digit from the right
    /// (W3 = third digit of the net weight in grams). The rule starts with "0" + GS, and "0" + GS
    /// follows each element whose AI has no predefined length.
    /// </summary>
    public partial class Ean128Edit
    {
        private const char Gs = (char)29;
        private static readonly string GsPair = "0" + Gs;

        /// <summary>
        /// The AIs in the order of the texts Ean128EditDesc1…110: the AI, the GS1 format of its data
        /// and the letters of the fields recommended for it. A last letter of the AI is a digit the
        /// user gives: n the number of decimals (of a length indicator for the format L), s the
        /// process number. Format parts, joined by "+": N numeric, X alphanumeric (GS1 character
        /// set), D date YYMMDD, T time HHMMSS, L numeric of 2n + 1 digits; then the length or
        /// min..max.
        /// </summary>
        private static readonly string[] AiTable =
        {
            "00 N18", "01 N14", "02 N14", "10 X1..20 E", "11 D6 I", "12 D6", "13 D6 I", "15 D6 Y", "17 D6 Y",
            "20 N2", "21 X1..20", "22 X1..29", "23n L1..19", "240 X1..30", "241 X1..30", "242 N1..6",
            "250 X1..30", "251 X1..30", "253 N13+X0..17", "254 X1..20", "30 N1..8 Q", "310n N6 WA",
            "311n N6", "312n N6", "313n N6", "314n N6", "315n N6", "316n N6",
            "320n N6", "321n N6", "322n N6", "323n N6", "324n N6", "325n N6", "326n N6", "327n N6", "328n N6",
            "329n N6", "330n N6 B", "331n N6", "332n N6", "333n N6", "334n N6", "335n N6", "336n N6",
            "340n N6", "341n N6", "342n N6", "343n N6", "344n N6", "345n N6", "346n N6", "347n N6", "348n N6",
            "349n N6", "350n N6", "351n N6", "352n N6", "353n N6", "354n N6", "355n N6", "356n N6", "357n N6",
            "360n N6", "361n N6", "362n N6", "363n N6", "364n N6", "365n N6", "366n N6", "367n N6", "368n N6",
            "369n N6", "37 N1..8 Q", "390n N1..15 C", "391n N3+N1..15", "392n N1..15 Z", "393n N3+N1..15",
            "400 X1..30 J", "401 X1..30 E", "402 N17", "403 X1..30", "410 N13", "411 N13", "412 N13", "413 N13",
            "414 N13", "420 X1..20", "421 N3+X1..9", "422 N3", "423 N3+N0..12", "424 N3", "425 N3", "426 N3",
            "7001 N13", "7002 X1..30", "7003 D6+T4 Y", "7004 N1..4", "703s N3+X1..27", "8001 N14",
            "8002 X1..20", "8003 N14+X0..16", "8004 X1..30", "8005 N6 Z", "8006 N18", "8007 X1..34",
            "8008 D6+T2..6 IK", "8018 N18", "90 X1..30", "91 X1..30"
        };

        /// <summary>
        /// Two-digit starts of the AIs of predefined length (GS1 General Specifications): no GS
        /// needs to follow their elements.
        /// </summary>
        private static readonly string[] PredefinedLength =
        {
            "00", "01", "02", "03", "04", "11", "12", "13", "14", "15", "16", "17", "18", "19", "20",
            "31", "32", "33", "34", "35", "36", "41"
        };

        /// <summary>
        /// The fields of CodeLike128Edit's Code-128 list: text key, letter and highest digit place
        /// (X: 13 pairs "XX" of the external barcode).
        /// </summary>
        private static readonly string[] FieldTable =
        {
            "Code N9", "Plu T8", "Ean128EditParam3 Z8", "BestBeforeDate Y6", "PackDate I6", "PackTime K6",
            "GroupCode G5", "OperatorCode O9", "OpStoreCode M9", "Ean128EditParam10 W9", "Ean128EditParam11 A9",
            "Ean128EditParam12 B9", "ItemQuantity Q9", "Ean128EditParam14 C9", "ReceiptNumber E8",
            "WorkShiftNumber F8", "DeviceTransactionNumber D8", "Ean128EditParam18 J9", "MoveReciveStoreCode V9",
            "ContractorCode L9", "DeviceId H8", "TerminalLine R9", "ItemIdentifier S8", "BarcodePrefix P2",
            "DigitsPanelControlExternalBarCode X13"
        };

        private const string Digits = "0123456789";
        private const string Gs1Chars = "!\"%&'()*+,-./0123456789:;<=>?ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// Fields whose values are text: only alphanumeric parts take them.
        /// </summary>
        private const string TextLetters = "JLR";

        private readonly List<ListElement> _fields = new List<ListElement>();
        private readonly HashSet<string> _fieldPairs = new HashSet<string>();
        private readonly List<(string Ai, string Data)> _elements = new List<(string Ai, string Data)>();
        private readonly BarcodeType _barType;
        private readonly int _otherSymbols;
        private bool _vertical;

        /// <summary>
        /// The rule; empty while the structure has no element.
        /// </summary>
        public string retf = string.Empty;

        public bool Vertical
        {
            get { return _vertical; }
        }

        /// <summary>
        /// symbolsCount is the number of symbols of the DataMatrix and GS1 fields on the label,
        /// this barcode's own included.
        /// </summary>
        public Ean128Edit(string barcode, BarcodeType barcodeType, Window owner, int symbolsCount)
        {
            InitializeComponent();
            Owner = owner;
            ShowInTaskbar = false;
            _barType = barcodeType;

            Title = barcodeType == BarcodeType.Ean128
                ? Translate.Value("Ean128EditTitle")
                : Translate.Value("BarcodeStructEditorTitle") + " " + Translate.Value(barcodeType == BarcodeType.GS1DataMatrix
                    ? "ElementProducerGS1DataMatrix" : "ElementProducerGS1DataBarExpandedStacked");
            BarcodeTitle.Content = Title;
            AiLabel.Content = Translate.Value("Ean128EditAICodeLabel");
            DataLabel.Content = Translate.Value("Ean128EditDataLabel");
            AddElementButton.Content = Translate.Value("Ean128EditAddButton");
            ConstantTitle.Content = Translate.Value("CodeLike128EditConstantTitle");
            AddConstantButton.Content = Translate.Value("CodeLike128EditAddButton");
            ParamNameLabel.Content = Translate.Value("CodeLike128EditParamNameLabel");
            StructLabel.Content = Translate.Value("CodeLike128EditStructLabel");
            AddFieldButton.Content = Translate.Value("CodeLike128EditAddButton");
            ClearButton.Content = Translate.Value("Clear");
            DeleteLastButton.Content = Translate.Value("DeleteLastParametr");
            OkButton.Content = Translate.Value("Apply2");
            CancelButton.Content = Translate.Value("Cancel1");

            foreach (var field in FieldTable.Select(f => f.Split(' ')))
            {
                var letter = field[1][0];
                var pairs = Enumerable.Range(1, int.Parse(field[1].Substring(1)))
                    .Select(place => letter == 'X' ? "XX" : letter.ToString() + place).Reverse().ToList();
                _fields.Add(new ListElement { DisplayValue = Translate.Value(field[0]), SelectedStringValue = string.Concat(pairs) });
                _fieldPairs.UnionWith(pairs);
            }
            AiBox.ItemsSource = AiTable.Select((row, i) => "(" + Row(i)[0] + ") " +
                Translate.Value("Ean128EditDesc" + (i + 1)).Replace("\r\n", " ")).ToList();

            if (!Parse(barcode))
            {
                _elements.Clear();
                MessageBox.Show(Translate.Value("Ean128EditWrongbarcode"), "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            ShowBarcode();
            _otherSymbols = symbolsCount - GetEan128BarcodeData(barcode, new Good()).Length;
        }

        public static string GetEan128BarcodeData(string rule, Good good)
        {
            return good.GetGs1BarcodeData(rule);
        }

        private static string[] Row(int row)
        {
            return AiTable[row].Split(' ');
        }

        private static List<(char Type, int Min, int Max)> Parts(int row)
        {
            return Row(row)[1].Split('+').Select(part =>
            {
                var range = part.Substring(1).Split(new[] { ".." }, StringSplitOptions.None);
                return (part[0], int.Parse(range[0]), int.Parse(range[range.Length - 1]));
            }).ToList();
        }

        /// <summary>
        /// The field letters a part of the format takes.
        /// </summary>
        private string Letters(char type)
        {
            var all = string.Concat(_fields.Select(f => f.SelectedStringValue[0]));
            return type == 'D' ? "YI" : type == 'T' ? "K" : type == 'X' ? all : new string(all.Where(c => TextLetters.IndexOf(c) < 0).ToArray());
        }

        private string FieldNames(string letters)
        {
            return string.Join(", ", _fields.Where(f => letters.IndexOf(f.SelectedStringValue[0]) >= 0).Select(f => f.DisplayValue));
        }

        private static List<string> Pairs(string rule)
        {
            return Enumerable.Range(0, (rule ?? "").Length / 2).Select(i => rule.Substring(i * 2, 2)).ToList();
        }

        private static string Spaced(IEnumerable<string> pairs)
        {
            return string.Join(" ", pairs);
        }

        /// <summary>
        /// Reads the elements of a rule; false when it is not a structure this editor builds.
        /// </summary>
        private bool Parse(string rule)
        {
            var pairs = Pairs(rule);
            var i = pairs.Count > 0 && pairs[0] == GsPair ? 1 : 0;
            while (i < pairs.Count)
            {
                var at = i;
                var row = Array.FindIndex(AiTable, r => MatchesAi(r.Split(' ')[0], pairs, at));
                if (row < 0)
                {
                    return false;
                }
                var ai = string.Concat(pairs.GetRange(i, Row(row)[0].Length).Select(p => p[1]));
                i += ai.Length;
                // An element of fixed length is read by its length, any other one up to the next GS.
                var parts = Parts(row);
                var end = parts.All(p => p.Min == p.Max) ? i + parts.Sum(p => p.Max) : pairs.IndexOf(GsPair, i);
                end = end < 0 ? pairs.Count : end;
                if (end > pairs.Count)
                {
                    return false;
                }
                _elements.Add((ai, string.Concat(pairs.GetRange(i, end - i))));
                i = end < pairs.Count && pairs[end] == GsPair ? end + 1 : end;
            }
            return true;
        }

        /// <summary>
        /// Whether the constant pairs from index at spell the AI; its last letter stands for any digit.
        /// </summary>
        private static bool MatchesAi(string ai, List<string> pairs, int at)
        {
            for (var k = 0; k < ai.Length; k++)
            {
                if (at + k >= pairs.Count || pairs[at + k][0] != '0' || Digits.IndexOf(pairs[at + k][1]) < 0
                    || (Digits.IndexOf(ai[k]) >= 0 && pairs[at + k][1] != ai[k]))
                {
                    return false;
                }
            }
            return true;
        }

        private static string BuildRule(IEnumerable<(string Ai, string Data)> elements)
        {
            var sb = new StringBuilder();
            foreach (var element in elements)
            {
                sb.Append(string.Concat(element.Ai.Select(c => "0" + c))).Append(element.Data);
                if (!PredefinedLength.Contains(element.Ai.Substring(0, 2)))
                {
                    sb.Append(GsPair);
                }
            }
            return sb.Length == 0 ? string.Empty : GsPair + sb;
        }

        private void ShowBarcode()
        {
            retf = BuildRule(_elements);
            BarcodeBox.Text = string.Join(Environment.NewLine, _elements.Select(e => "(" + e.Ai + ") " + Spaced(Pairs(e.Data))));
        }

        /// <summary>
        /// The first fault of the data (pairs without spaces) for the AI of row, with digit typed
        /// for its last letter, or null when the element can be added.
        /// </summary>
        private string CheckElement(int row, string digit, string data)
        {
            var pairs = Pairs(data);
            var parts = Parts(row);
            if (parts[0].Type == 'L')
            {
                var n = digit.Length == 1 && Digits.IndexOf(digit[0]) >= 0 ? digit[0] - '0' : pairs.Count / 2;
                parts[0] = ('N', 2 * n + 1, 2 * n + 1);
            }
            if (pairs.Count < parts.Sum(p => p.Min))
            {
                return Translate.Value("Ean128EditTooSmall");
            }
            if (pairs.Count > parts.Sum(p => p.Max))
            {
                return Translate.Value("Ean128EditTooBig");
            }
            var start = 0;
            foreach (var part in parts)
            {
                var error = CheckPart(part.Type, pairs.Skip(start).Take(part.Max).ToList());
                if (error != null)
                {
                    return error;
                }
                start += part.Max;
            }
            return null;
        }

        /// <summary>
        /// The first fault of the pairs of one part of the format, or null.
        /// </summary>
        private string CheckPart(char type, List<string> pairs)
        {
            var letters = Letters(type);
            var dateTime = type == 'D' || type == 'T';
            foreach (var pair in pairs)
            {
                var allowed = pair[0] == '0'
                    ? (type == 'X' ? Gs1Chars : Digits).IndexOf(pair[1]) >= 0
                    : _fieldPairs.Contains(pair) && letters.IndexOf(pair[0]) >= 0;
                if (!allowed)
                {
                    return dateTime && pair[0] != '0'
                        ? Translate.Value("Ean128EditIsntDate") + pair
                        : Translate.Value("CodeLike128EditWrongSymbols1") + " " + pair + Environment.NewLine +
                          Translate.Value("Ean128EditAvaliable") + " " + FieldNames(letters);
                }
            }
            if (!dateTime)
            {
                return null;
            }
            // Fields keep their own places: Y6 is the first digit of the year, K6 of the hour.
            if (pairs.Where((p, i) => p[0] != '0' && p[1] - '0' != 6 - i).Any())
            {
                return Translate.Value("Ean128EditIsntDate") + Spaced(pairs);
            }
            if (pairs.Where(p => p[0] != '0').Select(p => p[0]).Distinct().Count() > 1)
            {
                return Translate.Value("Ean128EditDiffSource") + Spaced(pairs);
            }
            // Groups of two constant digits: year, month, day (00 = the whole month) or hour,
            // minute, second.
            var keys = type == 'D'
                ? new[] { "", "Ean128EditWrongMonth", "Ean128EditWrongDay" }
                : new[] { "Ean128EditWrongHour", "Ean128EditWrongMinute", "Ean128EditWrongSec" };
            var highest = type == 'D' ? new[] { 99, 12, 31 } : new[] { 23, 59, 59 };
            for (var g = 0; g * 2 + 1 < pairs.Count; g++)
            {
                if (pairs[g * 2][0] != '0' || pairs[g * 2 + 1][0] != '0')
                {
                    continue;
                }
                var value = (pairs[g * 2][1] - '0') * 10 + pairs[g * 2 + 1][1] - '0';
                if (value > highest[g] || (type == 'D' && g == 1 && value == 0))
                {
                    return Translate.Value(keys[g]) + value.ToString("00");
                }
            }
            return null;
        }

        /// <summary>
        /// The data with each run of one field's pairs in falling order: W1W2W3 becomes W3W2W1.
        /// </summary>
        private static string Ordered(string data)
        {
            var pairs = Pairs(data);
            for (var i = 0; i < pairs.Count;)
            {
                var j = i;
                while (j < pairs.Count && pairs[j][0] == pairs[i][0])
                {
                    j++;
                }
                if (pairs[i][0] != '0')
                {
                    pairs.Sort(i, j - i, Comparer<string>.Create((a, b) => b[1].CompareTo(a[1])));
                }
                i = j;
            }
            return string.Concat(pairs);
        }

        /// <summary>
        /// Settles the digit given for the AI's last letter: decimals fall back to 0 with a notice,
        /// the process number must be given, the length indicator is offered from the data. False
        /// stops the adding.
        /// </summary>
        private bool SetDigit(int row, int length)
        {
            var ai = Row(row)[0];
            var given = DigitBox.Text.Length == 1 && Digits.IndexOf(DigitBox.Text[0]) >= 0 ? DigitBox.Text[0] - '0' : -1;
            if (Digits.IndexOf(ai[ai.Length - 1]) >= 0)
            {
                return true;
            }
            if (ai.EndsWith("s"))
            {
                if (given < 0)
                {
                    Warn(Translate.Value("Ean128EditNoProcessNumber"));
                }
                return given >= 0;
            }
            if (Parts(row)[0].Type == 'L')
            {
                var actual = Math.Min(9, length / 2);
                if (given != actual)
                {
                    if (Ask(given < 0 ? "Ean128EditFieldLengthQuestion1" : "Ean128EditFieldLengthQuestion2") != MessageBoxResult.Yes)
                    {
                        return given >= 0;
                    }
                    DigitBox.Text = actual.ToString();
                }
                return true;
            }
            // Six-digit measures take up to 5 decimals, amounts and prices up to 9.
            if (given < 0 || given > Math.Min(9, Parts(row).Sum(p => p.Max) - 1))
            {
                MessageBox.Show(this, Translate.Value(DigitBox.Text.Length == 0 ? "Ean128EditNoLength" : "Ean128EditWrongNumberLength"),
                    "", MessageBoxButton.OK, MessageBoxImage.Information);
                DigitBox.Text = "0";
            }
            return true;
        }

        /// <summary>
        /// The fault of the whole barcode: GS1-128 holds 48 data characters, GS1 DataBar Expanded
        /// 74 digits or 41 characters as far as its encoder takes them, and all DataMatrix
        /// symbols of a label 1000.
        /// </summary>
        private string CheckSize(string rule)
        {
            var data = GetEan128BarcodeData(rule, new Good());
            var length = data.Length;
            switch (_barType)
            {
                case BarcodeType.GS1DataMatrix:
                    return _otherSymbols + length > 1000 ? Translate.Value("CodeDataMatrixMaxCout") : null;
                case BarcodeType.GS1DataBarExpandedStacked:
                    var numeric = Pairs(rule).All(p => p == GsPair || (p[0] == '0' ? Digits.IndexOf(p[1]) >= 0 : TextLetters.IndexOf(p[0]) < 0));
                    if (length - 1 > (numeric ? 74 : 41))
                        return Translate.Value("Ean128EditTooBig");
                    // The encoder has general-purpose compaction alone, whose 252 data bits can
                    // hold less than that; data it refuses would stop the editor.
                    try
                    {
                        new DatabarExpandedStackedEncoder(data, 1, 8);
                        return null;
                    }
                    catch (ArgumentException)
                    {
                        return Translate.Value("Ean128EditTooBig");
                    }
                default:
                    return length - 1 > 48 ? Translate.Value("Ean128EditTooBig") : null;
            }
        }

        private void Warn(string text)
        {
            MessageBox.Show(this, text, "", MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private MessageBoxResult Ask(string key)
        {
            System.Windows.Forms.MessageBoxManager.Yes = Translate.Value("Yes");
            System.Windows.Forms.MessageBoxManager.No = Translate.Value("No");
            System.Windows.Forms.MessageBoxManager.Register();
            var result = MessageBox.Show(this, Translate.Value(key), "", MessageBoxButton.YesNo, MessageBoxImage.Question);
            System.Windows.Forms.MessageBoxManager.Unregister();
            return result;
        }

        private void AiSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (AiBox.SelectedIndex < 0)
            {
                return;
            }
            var row = Row(AiBox.SelectedIndex);
            DigitBox.Text = string.Empty;
            DigitBox.Visibility = Digits.IndexOf(row[0][row[0].Length - 1]) < 0 ? Visibility.Visible : Visibility.Hidden;
            DescText.Text = Translate.Value("Ean128EditDesc" + (AiBox.SelectedIndex + 1)) + (row.Length > 2
                ? Environment.NewLine + Translate.Value("Ean128EditRecomended") + " " + FieldNames(row[2]) : "");
            var letters = string.Concat(Parts(AiBox.SelectedIndex).Select(p => Letters(p.Type)));
            ElementComboBox.ItemsSource = _fields.Where(f => letters.IndexOf(f.SelectedStringValue[0]) >= 0).ToList();
            DataChanged(sender, e);
        }

        /// <summary>
        /// Shows the first fault of the data typed so far, or that the element can be added.
        /// </summary>
        private void DataChanged(object sender, RoutedEventArgs e)
        {
            var data = DataBox.Text.Replace(" ", "");
            StatusText.Text = AiBox.SelectedIndex < 0 || data.Length == 0 ? string.Empty
                : data.Length % 2 != 0 ? Translate.Value("Ean128EditNotFull")
                : CheckElement(AiBox.SelectedIndex, DigitBox.Text, data) ?? Translate.Value("Ean128EditAllGood");
        }

        private void AppendData(string pairs)
        {
            DataBox.Text = Spaced(Pairs(DataBox.Text.Replace(" ", "") + pairs));
        }

        private void AddConstantClick(object sender, RoutedEventArgs e)
        {
            AppendData(string.Concat(ConstantTextBox.Text.Where(c => c != ' ').Select(c => "0" + c)));
            ConstantTextBox.Text = string.Empty;
        }

        private void ElementSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (ElementComboBox.SelectedIndex >= 0)
            {
                StructureTextBox.Text = Spaced(Pairs(ElementComboBox.SelectedValue.ToString()));
            }
        }

        private void AddFieldClick(object sender, RoutedEventArgs e)
        {
            AppendData(StructureTextBox.Text.Replace(" ", ""));
            StructureTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Adds the AI and its data to the structure once they pass every check.
        /// </summary>
        private void AddElementClick(object sender, RoutedEventArgs e)
        {
            var row = AiBox.SelectedIndex;
            if (row < 0)
            {
                return;
            }
            var data = DataBox.Text.Replace(" ", "");
            if (data.Length % 2 != 0)
            {
                Warn(Translate.Value("Ean128EditNotFull"));
                return;
            }
            if (Ordered(data) != data)
            {
                if (Ask("Ean128EditWrongOrder") != MessageBoxResult.Yes)
                {
                    return;
                }
                data = Ordered(data);
                DataBox.Text = Spaced(Pairs(data));
            }
            if (!SetDigit(row, data.Length / 2))
            {
                return;
            }
            var error = CheckElement(row, DigitBox.Text, data);
            var ai = Row(row)[0];
            var element = (Digits.IndexOf(ai[ai.Length - 1]) >= 0 ? ai : ai.Substring(0, ai.Length - 1) + DigitBox.Text, data);
            error = error ?? CheckSize(BuildRule(_elements.Concat(new[] { element })));
            if (error != null)
            {
                Warn(error);
                return;
            }
            _elements.Add(element);
            ShowBarcode();
            DataBox.Text = string.Empty;
        }

        private void DeleteLastClick(object sender, RoutedEventArgs e)
        {
            if (_elements.Count > 0)
            {
                _elements.RemoveAt(_elements.Count - 1);
                ShowBarcode();
            }
        }

        private void ClearClick(object sender, RoutedEventArgs e)
        {
            _elements.Clear();
            ShowBarcode();
            DataBox.Text = string.Empty;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // A GS1-128 longer than the printable width of the label (54 mm), by CodeLike128Edit's
            // Code-128 estimate, is placed vertically.
            if (_barType == BarcodeType.Ean128 && retf.Length > 0
                && (GetEan128BarcodeData(retf, new Good()).Length + 2) * 0.287 * 12 + 1.5 > 54)
            {
                MessageBox.Show(this, Translate.Value("WarningSetVertical"), "", MessageBoxButton.OK, MessageBoxImage.Information);
                _vertical = true;
            }
            DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void HelpClick(object sender, RoutedEventArgs e)
        {
            HelpHelper.Show(_barType == BarcodeType.GS1DataMatrix ? HelpHelper.HelpTopics.GS1DataMatrix
                : _barType == BarcodeType.GS1DataBarExpandedStacked ? HelpHelper.HelpTopics.GS1DataBarExpandedStacked
                : HelpHelper.HelpTopics.Ean128);
        }
    }
}
