/*
 * Tests of the LITE sticker and receipt models against a temp database. Settings are read through
 * DataLayer, changed through the models' setters, then read back to check that they were stored
 * and that change events fired. One test computes a LITE barcode string from a good, and another
 * shows that a receipt built with false as its last argument keeps changes in memory only.
 */
using System;
using StickEditor.Classes;
using StickEditor.Data;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The models of the LITE and receipt screens on a temp database made from the shipped script.
    /// </summary>
    [Collection("Database")]
    public class ScreensTests : TempDatabase
    {
        /// <summary>
        /// Puts the settings in the same order as the expected arrays, so Assert.Equal can compare
        /// them element by element.
        /// </summary>
        private static object[] Values(LiteSettings s) =>
            new object[] { s.Height, s.Prefix, s.BarcodeId, s.Info1, s.Info2, s.IsDatePrinting, s.WeightType };

        private static string[] Lines(Receipt r) =>
            new[] { r.Header1, r.Header2, r.Header3, r.Header4, r.Header5, r.Info1, r.Info2, r.Info3 };

        [Fact]
        public void LiteStickSettersReachTheDatabase()
        {
            var stick = new LiteStick(_dl.LiteSettingsGet());
            var changes = 0;
            stick.StickChanged += (s, e) => changes++;

            stick.Height = 40;
            stick.Prefix = 27;
            stick.BarcodeId = 3;
            stick.Info1 = "info 1";
            stick.Info2 = "info 2";
            stick.IsDatePrinting = false;
            stick.WeightType = 2;
            // An unchanged value is neither written nor told of.
            stick.Height = 40;

            // The settings are read again from the database, which proves the setters wrote
            // through and did not only change the model.
            Assert.Equal(new object[] { 40, 27, 3, "info 1", "info 2", false, 2 }, Values(_dl.LiteSettingsGet()));
            // The count is seven, not eight, because the repeated Height raised no event.
            Assert.Equal(7, changes);
        }

        [Fact]
        public void LiteBarcodeIsPrefixPluAndWeightOfTheFormat()
        {
            // Format 2: PP TTTTT WWWWW K; weight type 1 counts the weight in 10 g.
            var stick = new LiteStick(new LiteSettings { Height = 30, Prefix = 22, BarcodeId = 2, WeightType = 1 })
            {
                Good = new Good { Plu = 12, NetWeight = 1.236m }
            };

            // A weight of 1.236 kg in 10 g units gives 00123, so the fraction is dropped rather
            // than rounded, and the closing K digit here is 3.
            Assert.Equal("22" + "00012" + "00123" + "3", stick.BarcodeData());
        }

        [Fact]
        public void ReceiptSettersReachTheDatabase()
        {
            var receipt = _dl.ReceiptSettingsGet();
            object sender = null;
            receipt.ReceiptChanged += (s, e) => sender = s;

            receipt.Header1 = "h1";
            receipt.Header2 = "h2";
            receipt.Header3 = "h3";
            receipt.Header4 = "h4";
            receipt.Header5 = "h5";
            receipt.Info1 = "i1";
            receipt.Info2 = "i2";
            receipt.Info3 = "i3";

            Assert.Equal(new[] { "h1", "h2", "h3", "h4", "h5", "i1", "i2", "i3" }, Lines(_dl.ReceiptSettingsGet()));
            Assert.Same(receipt, sender);
        }

        [Fact]
        public void StructureReceiptDoesNotWrite()
        {
            var structure = new Receipt("c1", "c2", "c3", "c4", "c5", "i1", "i2", "i3", false);
            var changes = 0;
            structure.ReceiptChanged += (s, e) => changes++;

            structure.Header1 = "new";
            structure.Info3 = "new";

            Assert.Equal(new[] { "new", "c2", "c3", "c4", "c5", "i1", "i2", "new" }, Lines(structure));
            // The temp database starts with eight empty receipt lines, so any write would show up
            // here.
            Assert.Equal(new[] { "", "", "", "", "", "", "", "" }, Lines(_dl.ReceiptSettingsGet()));
            Assert.Equal(2, changes);
        }
    }
}
