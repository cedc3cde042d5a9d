using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using StickEditor;
using Xunit;

namespace Tests
{
    // Runs apart from every other test: Translate's texts are shared, unsynchronised state.
    [Collection("Database")]
    public class TranslateTests
    {
        [Fact]
        public void BuiltInTextsStandAtTheirKeys()
        {
            Translate.InitTr("419");

            Assert.Equal("Толщина линии", Translate.Value("ThiknessSelecterTitle"));
            Assert.Equal("Код товара", Translate.Value("code"));
            Assert.Equal("Знак сертификации", Translate.Value("ElementProducercertificationSymbol"));
            Assert.Equal("EAN13", Translate.Value("ElementProducerEan13"));
            Assert.Equal("Все изменения в текущей базе шаблонов будут утеряны.", Translate.Value("AllChangesWillBeLostCurDb"));
            Assert.Equal("No value", Translate.Value("NoSuchKey"));
        }

        [Fact]
        public void ShippedFileGivesEnglishTexts()
        {
            WithLanguageFile(File.ReadAllText(ShippedFile), () =>
            {
                Assert.Equal("Goods code", Translate.Value("Code"));
                Assert.Equal("Global Trade Item Number. A GTIN-13 can be \r\nencoded in EAN-13 (a zero and 13 digits)", Translate.Value("Ean128EditDesc2"));
            });
        }

        [Fact]
        public void KeyMissingFromFileKeepsBuiltInText()
        {
            XDocument doc = XDocument.Load(ShippedFile);
            doc.Descendants("Element").Single(e => e.Attribute("ID").Value == "Code").Remove();

            WithLanguageFile(doc.ToString(), () =>
            {
                Assert.Equal("Код товара", Translate.Value("Code"));
                Assert.Equal("PLU number", Translate.Value("Plu"));
            });
        }

        [Theory]
        // The keys HelpHelper asks for in each edition; help_te has TeTopicsEan13 where help_pf has the Pf ones.
        [InlineData("help_te.hhk", "TopicsMainMenu TopicsLite TopicsPro TopicsProLib TopicsProSet TopicsStickEdit TeTopicsEan13 TopicsPictograms TopicsGfxEditor TopicsImageImport")]
        [InlineData("help_pf.hhk", "TopicsMainMenu TopicsLite TopicsPro TopicsProLib TopicsProSet TopicsStickEdit TopicsPictograms TopicsGfxEditor TopicsImageImport " +
            "PfTopicsEan13 PfTopicsI2O5 PfTopicsItf14 PfTopicsCode39 PfTopicsCode128 PfTopicsEan128 PfTopicsGS1DataBarExpandedStacked PfTopicsDataMatrix PfTopicsGS1DataMatrix PfTopicsReceipt")]
        public void HelpIndexHoldsEveryKeywordOfItsEdition(string index, string keys)
        {
            Translate.InitTr("419");
            string text = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Help", index));
            // The compiled file is copied where HelpHelper falls back to (the test's output holds the program's).
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "LanguageResources", "419", Path.ChangeExtension(index, ".chm"))));

            string[] names = keys.Split(' ').Select(key => "<param name=\"Name\" value=\"" + Translate.Value(key) + "\">").ToArray();
            foreach (string name in names)
                Assert.Contains(name, text);
            // No other keyword stands in the index.
            Assert.Equal(names.Length, text.Split("<param name=\"Name\"").Length - 1);
        }

        // The file that the build copies beside the program (and the tests).
        static readonly string ShippedFile = Path.Combine(AppContext.BaseDirectory, "TranslateLabelEditor.xml");

        // Puts the text where InitTr looks for the file (its assembly's folder joined with '\', which on Linux
        // names a file beside that folder), loads English, and restores what was there afterwards.
        static void WithLanguageFile(string text, Action check)
        {
            string target = Path.GetDirectoryName(typeof(Translate).Assembly.Location) + "\\TranslateLabelEditor.xml";
            byte[] saved = File.Exists(target) ? File.ReadAllBytes(target) : null;
            File.WriteAllText(target, text);
            try
            {
                Translate.InitTr("409");
                check();
            }
            finally
            {
                if (saved == null) File.Delete(target); else File.WriteAllBytes(target, saved);
                Translate.InitTr("419");
            }
        }
    }
}
