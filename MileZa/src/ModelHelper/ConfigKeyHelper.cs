using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;

namespace MileZa.ModelHelper
{
    /// <summary>
    /// The program's settings: one text value per key in the AppConfig table of its database.
    /// </summary>
    public class ConfigKeyHelper
    {
        #region Public Methods

        /// <summary>
        /// The stored value of the key; an empty string when the key is not stored.
        /// </summary>
        public string GetAppValue(string key)
        {
            try
            {
                using (SqlCeConnection conn = OpenConnection())
                    return ReadValue(conn, key) ?? string.Empty;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => GetAppValue");
                return string.Empty;
            }
        }

        /// <summary>
        /// Changes the value of a stored key; a key not stored stays absent.
        /// </summary>
        public void Update(string key, string value)
        {
            Execute("UPDATE AppConfig SET [ConfigValue] = @value WHERE [ConfigKey] = @key", key, value, "Update");
        }

        /// <summary>
        /// Stores a new key with its value.
        /// </summary>
        public void Insert(string key, string value)
        {
            Execute("INSERT INTO AppConfig ([ConfigKey], [ConfigValue]) VALUES (@key, @value)", key, value, "Insert");
        }

        /// <summary>
        /// Fills the value of each key given; keys not stored keep the value they came with.
        /// </summary>
        public void GetAppConfigItemValues(ref Dictionary<string, string> items)
        {
            try
            {
                using (SqlCeConnection conn = OpenConnection())
                {
                    foreach (string key in new List<string>(items.Keys))
                    {
                        string value = ReadValue(conn, key);
                        if (value != null)
                            items[key] = value;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => GetAppConfigItemValues");
            }
        }

        /// <summary>
        /// Adds the column to the table unless the table has it already. The names and the SQL
        /// type come from the code, never from input; defaultLiteral is SQL ('generic'), or empty
        /// for no default.
        /// </summary>
        public void CreateFieldIfNotExists(string table, string column, string sqlType, bool allowNull, string defaultLiteral)
        {
            try
            {
                using (SqlCeConnection conn = OpenConnection())
                {
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @table AND COLUMN_NAME = @column";
                    cmd.Parameters.AddWithValue("@table", table);
                    cmd.Parameters.AddWithValue("@column", column);
                    using (SqlCeDataReader rdr = cmd.ExecuteReader())
                    {
                        if (rdr.Read() && Convert.ToInt32(rdr[0]) > 0)
                            return;
                    }

                    cmd = conn.CreateCommand();
                    cmd.CommandText = string.Format("ALTER TABLE [{0}] ADD [{1}] {2} {3}{4}", table, column, sqlType, allowNull ? "NULL" : "NOT NULL",
                        string.IsNullOrWhiteSpace(defaultLiteral) ? string.Empty : " DEFAULT " + defaultLiteral);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => CreateFieldIfNotExists");
            }
        }

        /// <summary>
        /// Marks every browser's fingerprint masking as not intercepted.
        /// </summary>
        public void ResetUAInterceptForBrowsers()
        {
            try
            {
                using (SqlCeConnection conn = OpenConnection())
                {
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = "UPDATE UA_Intercept SET [UAInterceptStatus] = 0";
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => ResetUAInterceptForBrowsers");
            }
        }

        #endregion

        #region Private Methods

        private static SqlCeConnection OpenConnection()
        {
            SqlCeConnection conn = new SqlCeConnection(Helper.GetConnectionString());
            conn.Open();
            return conn;
        }

        /// <summary>
        /// The stored value of the key, or null when the key is not stored.
        /// </summary>
        private static string ReadValue(SqlCeConnection conn, string key)
        {
            SqlCeCommand cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT [ConfigValue] FROM AppConfig WHERE [ConfigKey] = @key";
            cmd.Parameters.AddWithValue("@key", key);
            using (SqlCeDataReader rdr = cmd.ExecuteReader())
                return rdr.Read() ? Convert.ToString(rdr[0]) : null;
        }

        private static void Execute(string sql, string key, string value, string method)
        {
            try
            {
                using (SqlCeConnection conn = OpenConnection())
                {
                    SqlCeCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sql;
                    cmd.Parameters.AddWithValue("@key", key);
                    cmd.Parameters.AddWithValue("@value", value);
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "ConfigKeyHelper => " + method);
            }
        }

        #endregion
    }
}
