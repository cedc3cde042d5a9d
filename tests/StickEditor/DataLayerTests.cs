/*
 * Tests DataLayer against a temp copy of the shipped database provided by TempDatabase, which
 * supplies _file and _dl. The tests cover template headers and elements, the library template,
 * element filters, logo storage and the checks TestDb makes on a file. The Database collection
 * keeps these tests from running in parallel with others in it. That matters because
 * Settings.BaseName is static and one test repoints it. Sql opens its own connection to damage the
 * file or to change it behind DataLayer's back.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using StickEditor;
using StickEditor.Classes;
using StickEditor.Data;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DataLayer on a temp database made from the shipped script.
    /// </summary>
    [Collection("Database")]
    public class DataLayerTests : TempDatabase
    {
        /// <summary>
        /// These are the same pairs as the library template's element of type 121: prefix, code,
        /// weight and a lone K1, which is the EAN-13 check digit.
        /// </summary>
        private const string Ean13Rule = "P2P1N5N4N3N2N1W5W4W3W2W1K1";

        private void Sql(string sql)
        {
            using (var conn = new SQLiteConnection("Data Source=" + _file))
            {
                conn.Open();
                using (var command = new SQLiteCommand(sql, conn))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void NewTemplateIsStoredCopiedAndDeleted()
        {
            // A header with Id -1 is inserted as new, and StickUpdateHeader writes the assigned Id
            // back into it.
            var header = new StickListElement("Test", 30, -1);
            _dl.StickUpdateHeader(header);

            // The library template holds Id 1.
            Assert.Equal(2, header.Id);
            // SticksGet(false) lists only user templates, so the library template is not here.
            Assert.Equal(new[] { "2 Test 30" }, _dl.SticksGet(false).Select(s => s.Id + " " + s.Descriptiont + " " + s.Height));

            var stick = new Stick { Id = header.Id, Descriptiont = "Test", Height = 35 };
            stick.Elements.Add(new LabelElement { X = 1, Y = 2, W = 20, H = 3, Data = "A", ElementTypeId = 3, BarcodeSize = 1 });
            stick.Elements.Add(new LabelElement { X = 5, Y = 6, W = 26, H = 14, Data = Ean13Rule, ElementTypeId = 121, BarcodeSize = 2, PrintVerticaly = true });
            _dl.UpdateStick(stick);

            var stored = _dl.StickGet(header.Id);
            // Equality compares the elements' values. Changing one X afterwards makes the two
            // differ, so it is not a reference check.
            Assert.Equal(stick, stored);
            stored.Elements[1].X = 6;
            Assert.NotEqual(stick, stored);

            var raised = new List<string>();
            header.SticHeightChanged += (s, e) => raised.Add("height");
            header.StickDescriptionChanged += (s, e) => raised.Add("name");
            // UpdateHeader reloads the row; only the height differs, 30 against 35, so only the
            // height event fires.
            header.UpdateHeader();
            Assert.Equal(new[] { "height" }, raised);
            Assert.Equal(35, header.Height);

            // The library template's elements (Id 1) replace those of template 2, which also takes
            // the library height of 40.
            _dl.StickElementsCopy(header.Id, 1);
            var library = _dl.StickGet(1);
            var copy = _dl.StickGet(header.Id);
            Assert.Equal(library.Elements, copy.Elements);
            Assert.Equal(40, copy.Height);

            _dl.StickDelete(header.Id);
            Assert.Empty(_dl.SticksGet(false));
            // Deleting a template also removes its elements, and the library template stays equal
            // to what it was.
            Assert.Empty(_dl.StickGet(header.Id).Elements);
            Assert.Equal(library, _dl.StickGet(1));
        }

        [Fact]
        public void LibraryHoldsTemplateAndPictograms()
        {
            var library = _dl.SticksGet(true).Single();
            // The library's only template is the one that holds the EAN-13 rule.
            Assert.Contains(_dl.StickGet(library.Id).Elements, e => e.ElementTypeId == 121 && e.Data == Ean13Rule);

            var pictograms = _dl.LogoImagesGet(true);
            Assert.NotEmpty(pictograms);
            // Every hash in the list matches the hash read by Id.
            Assert.All(pictograms, p => Assert.Equal(_dl.LogoImageGetHash(p.Id), p.Hash));
        }

        [Fact]
        public void FilteredElementHidesTemplates()
        {
            // A library template is hidden when it holds any of the listed element types: 121
            // hides the only one, while 122 and an empty list hide nothing.
            _dl.StickSetFiltredElements(new List<int> { 121 });
            Assert.Empty(_dl.SticksGet(true));

            _dl.StickSetFiltredElements(new List<int> { 122 });
            Assert.Single(_dl.SticksGet(true));

            _dl.StickSetFiltredElements(new List<int>());
            Assert.Single(_dl.SticksGet(true));

            // A reader in another connection keeps the commit from its lock; the failed change
            // must not leave its transaction holding the file.
            using (var reader = new SQLiteConnection("Data Source=" + _file))
            {
                reader.Open();
                // BEGIN opens a transaction, and the SELECT takes a read lock that lasts until the
                // reader is disposed, so _dl's write cannot commit.
                using (var command = new SQLiteCommand("BEGIN; SELECT count(*) FROM Sticks;", reader))
                {
                    command.ExecuteNonQuery();
                }
                Assert.ThrowsAny<SQLiteException>(() => _dl.StickSetFiltredElements(new List<int> { 121 }));
            }
            // Disposing the reader ended its transaction, and the same change now succeeds.
            _dl.StickSetFiltredElements(new List<int> { 121 });
            Assert.Empty(_dl.SticksGet(true));
        }

        [Fact]
        public void MissingFileLeavesNoConnectionBehind()
        {
            // DataLayer reads the static Settings.BaseName on each call; restoring it must be
            // enough for the next call to work.
            Settings.BaseName = _file + ".missing";
            Assert.ThrowsAny<SQLiteException>(() => _dl.StickGet(1));

            Settings.BaseName = _file;
            Assert.Single(_dl.SticksGet(true));
        }

        [Fact]
        public void TestDbRefusesFileWithoutMarker()
        {
            // The shipped file passes. The next step changes the marker string in InnerData row
            // 10, after which TestDb throws.
            _dl.TestDb(_file);

            Sql("UPDATE InnerData SET StringValue = 'other' WHERE Id = 10");
            Assert.ThrowsAny<Exception>(() => _dl.TestDb(_file));
        }

        [Fact]
        public void TestDbAddsBarcodeSize()
        {
            // TestDb puts the dropped column back, and every existing element gets a BarcodeSize
            // of 1.
            Sql("ALTER TABLE StickElements DROP COLUMN BarcodeSize");

            _dl.TestDb(_file);

            Assert.All(_dl.StickGet(1).Elements, e => Assert.Equal(1, e.BarcodeSize));
        }

        [Fact]
        public void DbOnCloseRemovesOnlyUnusedLogos()
        {
            var used = new LogoImage(16, 16, "used");
            var unused = new LogoImage(16, 16, "unused");
            _dl.LogoImageUpdate(used);
            _dl.LogoImageUpdate(unused);
            var header = new StickListElement("Logo", 30, -1);
            _dl.StickUpdateHeader(header);
            var stick = new Stick { Id = header.Id, Descriptiont = "Logo", Height = 30 };
            // Element type 75 refers to a logo by its Id in Data; that reference is what keeps the
            // used logo alive.
            stick.Elements.Add(new LabelElement { W = 2, H = 2, Data = used.Id.ToString(), ElementTypeId = 75, BarcodeSize = 1 });
            _dl.UpdateStick(stick);
            // The library count is taken first to show that DbOnClose leaves library logos alone.
            var libraryCount = _dl.LogoImagesGet(true).Count;

            _dl.DbOnClose();

            // Only user logos no element refers to are removed.
            Assert.Equal(new int?[] { used.Id }, _dl.LogoImagesGet(false).Select(l => l.Id));
            Assert.Equal(libraryCount, _dl.LogoImagesGet(true).Count);
        }

        [Fact]
        public void LogoPixelsSurviveStorage()
        {
            // 13 x 7 pixels do not fill the last byte.
            var logo = new LogoImage(13, 7, "Logo");
            logo.SetPixel(0, 0, true);
            logo.SetPixel(12, 0, true);
            logo.SetPixel(5, 3, true);
            logo.SetPixel(12, 6, true);
            // SetPixel marks the logo changed; LogoImageUpdate clears the mark and assigns the Id
            // read below.
            Assert.True(logo.IsChanged);

            _dl.LogoImageUpdate(logo);
            Assert.False(logo.IsChanged);

            var stored = _dl.LogoImageGetOrDefault(logo.Id);
            Assert.Equal(logo.Id, stored.Id);
            Assert.Equal((13, 7), (stored.ImageW, stored.ImageH));
            Assert.Equal(logo.GetPackedBits(), stored.GetPackedBits());
            // The last pixel set and its unset neighbour show that the bit order survives the
            // round trip.
            Assert.True(stored.GetPixel(12, 6) && !stored.GetPixel(11, 6));
            Assert.Equal(logo.Hash, _dl.LogoImageGetHash(logo.Id));
            // Looking up by hash finds the same logo again.
            Assert.Equal(logo.Id, _dl.LogoImageGetFromHash(logo.Hash).Id);
        }
    }
}
