using System;
using System.Data.SQLite;
using System.IO;
using StickEditor;
using StickEditor.Data;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DataLayer reads the static Settings.BaseName, so every test class that uses the database (or
    /// other shared static state) joins this collection and runs apart from the rest.
    /// </summary>
    [CollectionDefinition("Database", DisableParallelization = true)]
    public class DatabaseCollection
    {
    }

    /// <summary>
    /// A temp database made from the shipped script, which DataLayer opens for one test.
    /// </summary>
    public abstract class TempDatabase : IDisposable
    {
        protected readonly string _file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
        protected readonly DataLayer _dl = DataLayer.Instance;

        protected TempDatabase()
        {
            DataLayer.CreateDatabaseIfMissing(_file);
            Settings.BaseName = _file;
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            File.Delete(_file);
        }
    }
}
