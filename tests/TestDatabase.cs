using Microsoft.Win32;
using System;
using System.Data.SQLite;
using System.IO;
using Xunit;

// The tests share the registry and the database the install key names, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MileZa.Tests
{
    /// <summary>
    /// A fresh database made from the shipped schema, named in the install key as an installer
    /// would, with the program's local app data folder in a temporary folder.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public const string InstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\CalriVo";

        public string Folder { get; }
        public string DatabasePath { get; }

        public TestDatabase()
        {
            Folder = Path.Combine(Path.GetTempPath(), "MileZaTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", Folder);
            DatabasePath = Path.Combine(Folder, "MIDALIN.sdf");
            using (var connection = new SQLiteConnection("Data Source=" + DatabasePath))
            {
                connection.Open();
                using (var command = new SQLiteCommand(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MIDALIN.sql")), connection))
                    command.ExecuteNonQuery();
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstallKeyPath))
                key.SetValue("DBRelativePath", DatabasePath);
        }

        /// <summary>
        /// Runs SQL straight on the database, to arrange rows or read them back.
        /// </summary>
        public object Scalar(string sql, params SQLiteParameter[] parameters)
        {
            using (var connection = new SQLiteConnection("Data Source=" + DatabasePath))
            {
                connection.Open();
                using (var command = new SQLiteCommand(sql, connection))
                {
                    command.Parameters.AddRange(parameters);
                    return command.ExecuteScalar();
                }
            }
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(InstallKeyPath, false);
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
