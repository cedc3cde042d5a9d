/*
 * Each test gets its own temp JSON list, named in the environment variable that the DeviceClass
 * stub reads, and starts with two scales inserted through ComCall.InsertScale. It then changes the
 * list through ComCall or a Scale's setters and reads it back with ComCall.GetList. xUnit builds a
 * new instance for every test, so the constructor reseeds the list and Dispose deletes the file
 * each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SearchDrv;
using TerminalMassaK;
using Xunit;

namespace Tests.SearchDrv
{
    /// <summary>
    /// The device-list jobs through ComCall and Scale, on a temp list file.
    /// </summary>
    public class DeviceListTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID name means no test sees records left over from another.
        /// </summary>
        private readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

        public DeviceListTests()
        {
            // This must come before the inserts, or they would be written to the default list file
            // under LocalApplicationData.
            Environment.SetEnvironmentVariable(DeviceClass.PathVariable, _file);
            ComCall.InsertScale("COM3", "Весы 1");
            ComCall.InsertScale("10.0.0.5:5001", "Весы 2");
        }

        public void Dispose()
        {
            // File.Delete does not throw when the file is missing.
            File.Delete(_file);
        }

        private static Scale Find(string connection)
        {
            // SingleOrDefault gives null when no scale has that connection and throws when two do,
            // so every lookup also checks that connections stay unique.
            return ComCall.GetList().SingleOrDefault(s => s.Interface == connection);
        }

        [Fact]
        public void InsertedScalesAreListed()
        {
            List<Scale> list = ComCall.GetList().ToList();

            // The expected order is the order of insertion.
            Assert.Equal(new[] { "COM3", "10.0.0.5:5001" }, list.Select(s => s.Interface));
            Assert.Equal(new[] { "Весы 1", "Весы 2" }, list.Select(s => s.Description));
            // A freshly inserted scale is not selected, not online and has no last-update date.
            Assert.All(list, s => Assert.False(s.Selected || s.Online || s.LastUpdateDate.HasValue));
        }

        [Fact]
        public void InterfaceChangeReplacesTheRecordWithTheNormalisedAddress()
        {
            Scale scale = Find("COM3");
            scale.Selected = true;

            scale.Interface = "010.000.000.001:080";

            Assert.Equal("10.0.0.1:80", scale.Interface);
            Assert.Null(Find("COM3"));
            Scale stored = Find("10.0.0.1:80");
            Assert.Equal("Весы 1", stored.Description);
            Assert.True(stored.Selected);
        }

        [Fact]
        public void DescriptionChangeIsStored()
        {
            // The setter writes straight to the list; the count of 2 shows the record was replaced
            // under its connection, not added again.
            Find("10.0.0.5:5001").Description = "Склад";

            Assert.Equal("Склад", Find("10.0.0.5:5001").Description);
            Assert.Equal(2, ComCall.GetList().Count);
        }

        [Fact]
        public void SelectionMarksOnlyTheGivenInterfaces()
        {
            ComCall.SendSelectionIntoScale(new List<string> { "10.0.0.5:5001" });
            Assert.Equal(new[] { false, true }, ComCall.GetList().Select(s => s.Selected));

            ComCall.SendSelectionIntoScale(new List<string> { "COM3" });
            Assert.Equal(new[] { true, false }, ComCall.GetList().Select(s => s.Selected));
        }

        [Fact]
        public void DeleteRemovesOnlyThatScale()
        {
            // Only the record with this connection goes; the other keeps its place.
            ComCall.DeleteScale("COM3");

            Assert.Equal(new[] { "10.0.0.5:5001" }, ComCall.GetList().Select(s => s.Interface));
        }
    }
}
