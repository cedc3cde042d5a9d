using System;
using System.Linq;
using StickEditor;
using StickEditor.Classes;
using StickEditor.Elements;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Element producers, the sample goods' barcode rules and the extension helpers. Texts come
    /// through Translate, whose state other tests change, so nothing here asserts a text.
    /// </summary>
    public class ProducerTests
    {
        private const string Gs = "\u001d";

        private static Good Sample()
        {
            return new Good
            {
                Id = 0, Code = 1234, Plu = 12, BarcodePrefix = 22, NetWeight = 0.512m, Price = 1290m,
                Cost = 660.48m, UnitWeight = 0.095m, ReceiptNumber = 1547,
                PackDate = new DateTime(2025, 6, 10, 9, 35, 7), BestBeforeDate = new DateTime(2025, 7, 25)
            };
        }

        private static ElementProducer Producer(int id)
        {
            return ElementProducer.GetAllElementProducers().First(p => p.Id == id);
        }

        [Fact]
        public void TextProducerShowsTheCurrentGood()
        {
            ElementProducer.Good = Sample();

            Assert.Equal("0.512", Producer(5).Value(null));
            Assert.Equal("660.48", Producer(8).Value(null));
            Assert.Equal("10.06.25", Producer(9).Value(null));
            Assert.Equal("09:35", Producer(10).Value(null));
            Assert.Equal("95", Producer(39).Value(null));

            // The default good has no dates and no sample texts.
            ElementProducer.Good = new Good();
            Assert.Equal("", Producer(11).Value(null));
            Assert.Equal("", Producer(3).Value(null));
        }

        [Fact]
        public void SettingTheGoodNotifiesEveryProducer()
        {
            var producers = ElementProducer.GetAllElementProducers().ToList();
            var raised = 0;
            foreach (var producer in producers)
            {
                producer.ElementProducerChanged += (s, e) => raised++;
            }

            ElementProducer.Good = Sample();

            Assert.Equal(producers.Count, raised);
        }

        [Theory]
        [InlineData("0A0B0 0-", "AB -")]                       // constants
        [InlineData("N6N5N4N3N2N1", "001234")]                  // positions from the right, zero-padded
        [InlineData("T2T1", "12")]                              // positions cut from the right
        [InlineData("P2P1W5W4W3W2W1", "2200512")]              // prefix, weight in grams
        [InlineData("Z6Z5Z4Z3Z2Z1C6C5C4C3C2C1", "129000066048")] // money in kopecks
        [InlineData("Y6Y5Y4Y3Y2Y1I6I5I4I3I2I1", "250725250610")] // dates as YYMMDD
        [InlineData("K6K5K4K3K2K1", "093507")]                  // pack time
        [InlineData("0AK1", "A7")]                              // outside EAN/ITF K1 is a time digit
        [InlineData("0AN1X", "A4")]                             // a trailing odd character is ignored
        public void RulePairsGiveTheirCharacters(string rule, string expected)
        {
            Assert.Equal(expected, Good.BuildBarcode(Sample(), rule, BarcodeType.Code128));
        }

        [Fact]
        public void LoneK1IsTheCheckDigitOfEan13AndItf14()
        {
            Assert.Equal("4006381333931", Good.BuildBarcode(Sample(), "040000060308010303030903K1", BarcodeType.Ean13));
            Assert.Equal("2200012005125", Sample().GetBarcodeString("P2P1T5T4T3T2T1W5W4W3W2W1K1", BarcodeType.Ean13));
            Assert.Equal("04601234000017", Sample().GetBarcodeString("00040600010203040000000001K1", BarcodeType.Itf14));
        }

        [Fact]
        public void Itf14TakesTheTerminalTextsOtherCharactersAsZeros()
        {
            // The terminal text (R) holds letters in every language; ITF-14 keeps its 14 digits.
            Assert.Matches("^[0-9]{14}$", Sample().GetBarcodeString("01R5R4R3R2R100000000000000K1", BarcodeType.Itf14));
        }

        [Fact]
        public void Gs1DataHoldsTheAisSeparatedByGs()
        {
            ElementProducer.Good = Sample();
            var rule = "0" + Gs + "0100E4E3E2E1" + "0" + Gs + "03010003W6W5W4W3W2W1" + "0" + Gs;
            var expected = Gs + "10" + "1547" + Gs + "3103" + "000512";

            Assert.Equal(expected, Sample().GetGs1BarcodeData(rule));
            // The GS1 producers give GS1 data, the others the plain expansion.
            Assert.Equal(expected, Producer((int)BarcodeType.Ean128).Value(rule));
            Assert.Equal(expected + Gs, Producer((int)BarcodeType.Code128).Value(rule));
        }

        [Fact]
        public void SnapAndNewLineRules()
        {
            Assert.Equal(8, 3.SnapToGridUp(8));
            Assert.Equal(16, 10.SnapToGridUp(8));
            Assert.Equal(16, 16.SnapToGridUp(8));
            Assert.Equal(8.0, 0.5.SnapToGridUp(8));
            Assert.Equal(8.0, 11.0.SnapToGrid(8));
            Assert.Equal(16.0, 12.0.SnapToGrid(8));
            Assert.Equal("0425", "0 4-2a5".DigitsOnly());
            Assert.Equal("a|b|", "a\r\nb\r\n".ToSyrifenNewLine());
            Assert.Equal("a\r\nb", "a|b".ToWinNewLine());
        }
    }
}
