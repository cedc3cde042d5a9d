using System;
using System.Collections.Generic;
using System.Globalization;
using StickEditor.Classes;
using StickEditor.Enums;

namespace StickEditor.Elements
{
    /// <summary>
    /// One kind of label field: a palette entry of the editor and the source of the field's value
    /// for the current good (ElementProducer.Good). Producer ids are the element type ids stored
    /// in StickElements.ValueCode; barcode producers use the BarcodeType numbers.
    /// </summary>
    public class ElementProducer
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Every producer made so far, weakly held: the Good setter tells each one that is still in
        /// use, and a producer nobody holds any more is dropped.
        /// </summary>
        private static readonly List<WeakReference<ElementProducer>> Producers = new List<WeakReference<ElementProducer>>();

        private static Good _good = new Good();

        /// <summary>
        /// The field's text for a good; null for producers that are no field of the good.
        /// </summary>
        private readonly Func<Good, string> _text;

        private ElementProducer(Func<Good, string> text)
        {
            _text = text;
            lock (Producers)
            {
                Producers.Add(new WeakReference<ElementProducer>(this));
            }
        }

        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Sub-kind: "line", "frame", "pictogram", "logotype"; the Translate key for the others.
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// (int)StickElementType.
        /// </summary>
        public int StickType { get; set; }
        public int SortPriority { get; set; }

        /// <summary>
        /// The text is right-aligned (unless the good says IgnoreAligment).
        /// </summary>
        public bool ShiftRight { get; set; }

        public event EventHandler ElementProducerChanged;

        /// <summary>
        /// The good all fields show. Setting it raises ElementProducerChanged on every producer.
        /// </summary>
        public static Good Good
        {
            get { return _good; }
            set
            {
                _good = value;
                foreach (var producer in Alive())
                {
                    producer.ElementProducerChanged?.Invoke(producer, EventArgs.Empty);
                }
            }
        }

        private static List<ElementProducer> Alive()
        {
            lock (Producers)
            {
                Producers.RemoveAll(w => !w.TryGetTarget(out _));
                var alive = new List<ElementProducer>();
                foreach (var w in Producers)
                {
                    if (w.TryGetTarget(out var producer))
                    {
                        alive.Add(producer);
                    }
                }
                return alive;
            }
        }

        /// <summary>
        /// The field's text for the current good, or for a barcode the data its rule gives (GS1 data
        /// for EAN-128, GS1 DataBar Expanded Stacked and GS1 DataMatrix). "" for the RST sign, line,
        /// frame, pictures and the free text, whose content is the element's own.
        /// </summary>
        public string Value(string rule)
        {
            if (StickType == (int)StickElementType.Barcode)
            {
                if (Id == (int)BarcodeType.Ean128 || Id == (int)BarcodeType.GS1DataBarExpandedStacked || Id == (int)BarcodeType.GS1DataMatrix)
                {
                    return Good.GetGs1BarcodeData(rule);
                }
                return Good.GetBarcodeString(rule, (BarcodeType)Id);
            }
            return _text == null ? string.Empty : _text(Good);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// A new set of all producers with names in the current language. Line and frame share one
        /// id, as do pictogram and logotype; Caption tells them apart.
        /// </summary>
        public static IEnumerable<ElementProducer> GetAllElementProducers()
        {
            // Previews ask for a new set per element: forget the sets nobody holds any more.
            Alive();
            var list = new List<ElementProducer>
            {
                Other((int)ElementType.Text, "TextField", StickElementType.Text, "TextField"),
                Field(1, "Code", g => g.Code.ToString(Inv)),
                Field(2, "Plu", g => g.Plu.ToString(Inv)),
                Field(3, "Name", g => g.Name),
                Field(4, "Ingredients", g => g.Ingredients),
                Field(5, "NetWeight", g => Kg(g.NetWeight), true),
                Field(6, "PureWeight", g => Kg(g.PureWeight), true),
                Field(7, "Price", g => Money(g.Price), true),
                Field(8, "Cost", g => Money(g.Cost), true),
                Field(9, "PackDate", g => Good.DateText(g.PackDate, "dd.MM.yy")),
                Field(10, "PackTime", g => Good.DateText(g.PackDate, "HH:mm")),
                Field(11, "BestBeforeDate", g => Good.DateText(g.BestBeforeDate, "dd.MM.yy")),
                Field(12, "BestBeforeTime", g => Good.DateText(g.BestBeforeDate, "HH:mm")),
                Field(13, "GroupCode", g => g.GroupCode.ToString(Inv)),
                Field(14, "WeightingQuantity", g => g.WeightingQuantity.ToString(Inv), true),
                Field(15, "ItemQuantity", g => g.ItemQuantity.ToString(Inv), true),
                Field(16, "BasicUnit", g => g.BasicUnit),
                Field(17, "BarcodePrefix", g => g.BarcodePrefix.ToString(Inv)),
                Field(18, "GoodsId", g => g.GoodsId.ToString(Inv)),
                Field(19, "TareWeight", g => Kg(g.TareWeight), true),
                Field(20, "UnitWeight", g => Kg(g.UnitWeight), true),
                Field(21, "OperatorName", g => g.OperatorName),
                Field(22, "OperatorCode", g => g.OperatorCode.ToString(Inv)),
                Field(23, "OpStoreName", g => g.OpStoreName),
                Field(24, "OpStoreCode", g => g.OpStoreCode.ToString(Inv)),
                Field(25, "MoveStoreName", g => g.MoveStoreName),
                Field(26, "MoveStoreCode", g => g.MoveStoreCode.ToString(Inv)),
                Field(27, "DeviceId", g => g.DeviceId.ToString(Inv)),
                Field(28, "DeviceTransactionNumber", g => g.DeviceTransactionNumber.ToString(Inv)),
                Field(29, "ReceiptNumber", g => g.ReceiptNumber.ToString(Inv)),
                Field(30, "DocumentCode", g => g.DocumentCode),
                Field(31, "WorkShiftNumber", g => g.WorkShiftNumber.ToString(Inv)),
                Field(32, "TerminalNumber", g => g.TerminalNumber.ToString(Inv)),
                Field(33, "TerminalLine", g => g.TerminalLine),
                Field(34, "ContractorName", g => g.ContractorName),
                Field(35, "ContractorCode", g => g.ContractorCode),
                Field(36, "CertificationSymbol", g => g.certificationSymbol),
                Field(37, "GrossWeight", g => Kg(g.GrossWeight), true),
                Field(38, "TareWeightId", g => g.TareWeightId.ToString(Inv)),
                Field(39, "ElementProducerunitWeight", g => Math.Round(g.UnitWeight * 1000).ToString("0", Inv), true),

                Barcode(BarcodeType.Ean13, "ElementProducerEan13"),
                Barcode(BarcodeType.Ean128, "ElementProducerEan128"),
                Barcode(BarcodeType.Code128, "ElementProducerCode128"),
                Barcode(BarcodeType.Code39, "ElementProducerCode39"),
                Barcode(BarcodeType.I2Of5, "ElementProducerI2of5"),
                Barcode(BarcodeType.Itf14, "ElementProducerITF14"),
                Barcode(BarcodeType.GS1DataBarExpandedStacked, "ElementProducerGS1DataBarExpandedStacked"),
                Barcode(BarcodeType.DataMatrix, "ElementProducerDataMatrix"),
                Barcode(BarcodeType.GS1DataMatrix, "ElementProducerGS1DataMatrix"),
                Barcode(BarcodeType.DataMatrixHonestSign, "ElementProducerDataMatrixHonestSign"),

                Other(74, "ElementProducercertificationSymbol", StickElementType.Rst, "certificationSymbol"),
                Other((int)ElementType.PictureLibrary, "ElementProducerlogotype", StickElementType.PictureLibrary, "pictogram"),
                Other((int)ElementType.PictureLibrary, "ElementProducerImage", StickElementType.PictureLibrary, "logotype"),
                Other((int)ElementType.Picture, "ElementProducerLine", StickElementType.Picture, "line"),
                Other((int)ElementType.Picture, "ElementProducerFrame", StickElementType.Picture, "frame")
            };
            // Palettes keep the order of this list.
            for (var i = 0; i < list.Count; i++)
            {
                list[i].SortPriority = i;
            }
            return list;
        }

        private static ElementProducer Field(int id, string key, Func<Good, string> text, bool shiftRight = false)
        {
            return new ElementProducer(text)
            {
                Id = id,
                Name = Translate.Value(key),
                Caption = key,
                StickType = (int)StickElementType.Text,
                ShiftRight = shiftRight
            };
        }

        private static ElementProducer Barcode(BarcodeType type, string key)
        {
            return new ElementProducer(null)
            {
                Id = (int)type,
                Name = Translate.Value(key),
                Caption = key,
                StickType = (int)StickElementType.Barcode
            };
        }

        private static ElementProducer Other(int id, string key, StickElementType stickType, string caption)
        {
            return new ElementProducer(null)
            {
                Id = id,
                Name = Translate.Value(key),
                Caption = caption,
                StickType = (int)stickType
            };
        }

        private static string Kg(decimal kg)
        {
            return kg.ToString("0.000", Inv);
        }

        private static string Money(decimal money)
        {
            return money.ToString("0.00", Inv);
        }
    }
}
