// Stands in for TerminalMassaK.DeviceClass, the scale driver's device list (a COM class of the
// driver, which is not on these machines). It keeps the records for real, in a JSON file:
// %LOCALAPPDATA%\TerminalMassaK\Devices.json, or the path in the environment variable
// TERMINALMASSAK_DEVICES (tests point it at a temp file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace TerminalMassaK
{
    /// <summary>
    /// A cursor over the device list plus one record buffer. Records are keyed by Connection.
    /// </summary>
    public class DeviceClass
    {
        public const string PathVariable = "TERMINALMASSAK_DEVICES";

        private List<Record> _records = new List<Record>();
        private int _position;

        public string Connection { get; set; }

        public string Name { get; set; }

        public int Mark { get; set; }

        public DateTime LastUpdate { get; set; }

        public int ID { get; set; }

        /// <summary>
        /// Positions on the first record and loads it into the buffer: 0 when there is one,
        /// 1 when the list is empty.
        /// </summary>
        public int GetFirst()
        {
            _records = Load();
            _position = 0;
            return Fetch();
        }

        /// <summary>
        /// Moves to the next record: 0 while there is one, 1 past the end.
        /// </summary>
        public int GetNext()
        {
            _position++;
            return Fetch();
        }

        /// <summary>
        /// Writes the buffer as the record of its Connection, replacing one that is there.
        /// </summary>
        public void Add()
        {
            List<Record> records = Load();
            Record record = new Record
            {
                Connection = Connection,
                Name = Name,
                Mark = Mark,
                LastUpdate = LastUpdate,
                ID = ID
            };
            int index = records.FindIndex(r => r.Connection == Connection);
            if (index >= 0)
            {
                records[index] = record;
            }
            else
            {
                records.Add(record);
            }
            Save(records);
        }

        /// <summary>
        /// Removes the record of the buffer's Connection.
        /// </summary>
        public void Delete()
        {
            List<Record> records = Load();
            if (records.RemoveAll(r => r.Connection == Connection) > 0)
            {
                Save(records);
            }
        }

        private int Fetch()
        {
            if (_position >= _records.Count)
            {
                return 1;
            }
            Record record = _records[_position];
            Connection = record.Connection;
            Name = record.Name;
            Mark = record.Mark;
            LastUpdate = record.LastUpdate;
            ID = record.ID;
            return 0;
        }

        private static string FilePath()
        {
            string path = Environment.GetEnvironmentVariable(PathVariable);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "TerminalMassaK", "Devices.json");
            }
            return path;
        }

        private static List<Record> Load()
        {
            string path = FilePath();
            if (!File.Exists(path))
            {
                return new List<Record>();
            }
            return JsonSerializer.Deserialize<List<Record>>(File.ReadAllText(path)) ?? new List<Record>();
        }

        private static void Save(List<Record> records)
        {
            string path = FilePath();
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(records));
        }

        private class Record
        {
            public string Connection { get; set; }
            public string Name { get; set; }
            public int Mark { get; set; }
            public DateTime LastUpdate { get; set; }
            public int ID { get; set; }
        }
    }
}
