/*
 * Reads and writes the TrackOFFEntries and UA_Intercept tables of a SQL Server Compact database.
 * TrackOFFEntries holds two kinds of rows: rows with a non-empty ParentUrl are tracking attempts,
 * and rows with both ParentUrl and ChildUrl empty are fingerprint changes. Each kind has its own
 * time-windowed query and delete. Every public data method creates a fresh connection in the
 * shared conn field, then opens it, runs its command and closes it through ConnectionOpen and
 * ConnectionClose. Failures are logged through Helper.WriteLogEntries and turned into false, zero
 * or an empty list rather than thrown.
 */
using MileZa.SDK.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;

namespace MileZa.SDK.Helper
{
    /// <summary>
    /// Operations on TrackOFFEntries table, for AntiTracking -> Blocking
    /// </summary>
    internal class MIDALINEntriesHelper
    {
        /// <summary>
        /// Replaced by a new connection at the start of each data method; ConnectionOpen and
        /// ConnectionClose act on whichever connection was assigned last, so they must run after
        /// that assignment.
        /// </summary>
        private SqlCeConnection conn = null;

        /// <summary>
        /// Returns Connection String
        /// </summary>
        public string connectionString
        {
            get
            {
                // Re-read on every access, so each new connection gets the current value.
                return Helper.GetConnectionString();
            }
        }

        /// <summary>
        /// Insert records into TrackOFFEntries table.
        /// </summary>
        /// <param name="trackOffEntryDate">Date and Time of the entry</param>
        /// <param name="parentUrl">Parent URL of the website on which URL has attempted to Track the visitor</param>
        /// <param name="childUrl">If present, URL that helps point to what kind of Tracking was identified in the TrackOFF</param>
        public bool Insert(DateTime trackOffEntryDate, string parentUrl, string childUrl)
        {
            try
            {
                // Both the open and the insert sit inside the try, so a failure here also ends in
                // the logged false result.
                conn = new SqlCeConnection(connectionString);
                ConnectionOpen();
                SqlCeCommand sqlcmd = conn.CreateCommand();
                sqlcmd.CommandText = "INSERT INTO TrackOFFEntries ([TrackOFFEntryDate],[ParentURL],[ChildURL]) " +
                                     "VALUES (@trackOffEntryDate ,@parentUrl,@childUrl)";

                sqlcmd.Parameters.AddWithValue("@trackOffEntryDate", trackOffEntryDate);
                sqlcmd.Parameters.AddWithValue("@parentUrl", parentUrl);
                sqlcmd.Parameters.AddWithValue("@childUrl", childUrl);
                // Returns the number of affected rows, so a single successful insert gives 1 and
                // the method returns true.
                int result = sqlcmd.ExecuteNonQuery();
                sqlcmd.Dispose();

                if (result > 0)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                // A failed insert is indistinguishable from a zero-row insert to the caller: both
                // return false.
                Helper.WriteLogEntries(ex, "AEH - Insert");
                return false;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Fetch Potential Tracking entries
        /// </summary>
        /// <param name="minutesBefore">Fetch entries made in the last X no. of minutes, given as -X</param>
        public List<TrackingDetails> GetPotentialTrackingAttempts(int minutesBefore)
        {
            List<TrackingDetails> TrackingDetailsList = new List<TrackingDetails>();
            try
            {
                conn = new SqlCeConnection(connectionString);
                SqlCeCommand sqlcmd = conn.CreateCommand();
                // The window is built by adding minutesBefore to the current time, so the value
                // must be negative for a past window: -60 gives rows newer than one hour ago,
                // returned newest first. Rows with an empty ParentUrl are fingerprint changes and
                // are left out here; a NULL ParentUrl also fails the != test in SQL and is
                // excluded.
                string query =
                    string.Format(
                        "SELECT * FROM TrackOFFEntries where ParentUrl != '' and TrackOFFEntryDate > dateadd(minute, {0}, getdate()) order by TrackOFFEntryDate desc",
                        minutesBefore);
                sqlcmd.CommandText = query;
                ConnectionOpen();
                SqlCeDataReader sqldr = sqlcmd.ExecuteReader();
                TrackingDetails tracking = new TrackingDetails();
                while (sqldr.Read())
                {
                    // A new object per row keeps each list entry separate; reusing one instance
                    // would make every entry point to the last row.
                    tracking = new TrackingDetails();
                    if ((string.IsNullOrEmpty(Convert.ToString(sqldr["ChildUrl"]))) || (Convert.ToString(sqldr["ChildUrl"]) == ""))
                    {
                        tracking.TrackingDateTime = Helper.ToLocalDateTime(sqldr["TrackOFFEntryDate"]);
                        tracking.TrackingSource = Convert.ToString(sqldr["ParentUrl"]);
                        tracking.TrackingChildSource = Convert.ToString(sqldr["ChildURL"]);
                        tracking.IsBlocked = Convert.ToBoolean(sqldr["IsBlocked"]);
                    }
                    else
                    {
                        tracking.TrackingDateTime = Helper.ToLocalDateTime(sqldr["TrackOFFEntryDate"]);
                        tracking.TrackingSource = Convert.ToString(sqldr["ParentUrl"]);
                        tracking.TrackingChildSource = Convert.ToString(sqldr["ChildURL"]);
                        tracking.IsBlocked = Convert.ToBoolean(sqldr["IsBlocked"]);
                    }
                    // Marks every entry read back from storage as not new.
                    tracking.IsNew = false;
                    TrackingDetailsList.Add(tracking);
                }
                return TrackingDetailsList;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AEH - GetPotentialTrackingAttempts");
                // A fresh empty list is returned, so entries read before the failure are
                // discarded.
                return new List<TrackingDetails>();
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Count of Tracking attempts so far
        /// </summary>
        /// <returns>Count</returns>
        public int GetTrackingCount()
        {
            try
            {
                conn = new SqlCeConnection(connectionString);
                SqlCeCommand sqlcmd = conn.CreateCommand();
                // Counts only tracking-attempt rows, using the same non-empty ParentUrl rule as
                // the fetch above, with no time window.
                sqlcmd.CommandText = "SELECT count(*) as totalcount FROM TrackOFFEntries where ParentUrl!=''";
                ConnectionOpen();
                SqlCeDataReader sqldr = sqlcmd.ExecuteReader();
                int totalCount = 0;
                // count(*) yields exactly one row, so the zero default only remains if that row
                // cannot be read.
                if (sqldr.Read())
                    totalCount = Convert.ToInt32(sqldr["totalcount"]);

                return totalCount;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AEH - GetTrackingCount");
                // An error also yields 0, the same value as an empty table.
                return 0;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Fetch Fingerprint Change details
        /// </summary>
        /// <param name="minutesBefore">Fetch entries made in the last X no. of minutes, given as -X</param>
        public List<ObfuscationDetails> GetObfuscationHistory(int minutesBefore)
        {
            List<ObfuscationDetails> ObfuscatedList = new List<ObfuscationDetails>();
            try
            {
                conn = new SqlCeConnection(connectionString);
                SqlCeCommand sqlcmd = conn.CreateCommand();
                string query =
                    string.Format(
                        "SELECT TrackOFFEntryDate FROM TrackOFFEntries where ParentUrl = '' and ChildUrl = '' and TrackOFFEntryDate > dateadd(minute, {0}, getdate()) order by TrackOFFEntryDate desc",
                        minutesBefore);
                sqlcmd.CommandText = query;
                ConnectionOpen();
                SqlCeDataReader sqldr = sqlcmd.ExecuteReader();

                while (sqldr.Read())
                {
                    // The single selected column is read by position 0, since only
                    // TrackOFFEntryDate is returned.
                    ObfuscatedList.Add(new ObfuscationDetails() { ObfuscatedDateTime = Helper.ToLocalDateTime(sqldr[0]) });
                }

                return ObfuscatedList;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AEH - GetObfuscationHistory");
                return new List<ObfuscationDetails>();
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Deletes History records, Potential Tracking or Fingerprint Change
        /// </summary>
        /// <param name="minutesBefore">Number of minutes ago</param>
        /// <param name="type">History type - PotentialTracking or FingerprintChange</param>
        public bool DeleteHistoryRecords(int minutesBefore, string type, out int RecordsDeleted)
        {
            // An out parameter must be assigned on every path, including the early return and the
            // catch.
            RecordsDeleted = 0;

            try
            {
                String deleteQuery = String.Empty;
                // Type is matched case-sensitively against the two exact strings. Any other value
                // leaves deleteQuery empty, and the method returns false with zero deleted rows
                // before any connection is made.
                switch (type)
                {
                    case "PotentialTracking":
                        deleteQuery =
                            string.Format(
                                "DELETE TrackOFFEntries WHERE ParentUrl != '' AND TrackOFFEntryDate < DATEADD(MINUTE, {0}, GETDATE())",
                                minutesBefore);
                        break;
                    case "FingerprintChange":
                        deleteQuery =
                            string.Format(
                                "DELETE TrackOFFEntries WHERE ParentUrl = '' AND ChildUrl = '' AND TrackOFFEntryDate < DATEADD(MINUTE, {0}, GETDATE())",
                                minutesBefore);
                        break;
                }

                if (String.IsNullOrEmpty(deleteQuery))
                    return false;
                conn = new SqlCeConnection(connectionString);
                SqlCeCommand sqlcmd = conn.CreateCommand();
                sqlcmd.CommandText = deleteQuery;
                ConnectionOpen();
                RecordsDeleted = sqlcmd.ExecuteNonQuery();
                sqlcmd.Dispose();
                // This method has no finally block, so the connection is closed here on success
                // and again in the catch on failure.
                ConnectionClose();

                // True means the delete ran, even when it removed nothing; RecordsDeleted then
                // stays 0.
                return true;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AEH - DeleteHistoryRecords");
                ConnectionClose();
                return false;
            }
        }

        /// <summary>
        /// Sets the fingerprint masking state of a browser in UA_Intercept: updates the browser's
        /// row, or adds one when it has none yet.
        /// </summary>
        /// <param name="browserFor">Browser the row is for</param>
        /// <param name="status">True when the browser's fingerprint is masked</param>
        public bool SetUAInterceptStatus(string browserFor, bool status)
        {
            try
            {
                conn = new SqlCeConnection(connectionString);
                ConnectionOpen();
                SqlCeCommand sqlcmd = conn.CreateCommand();
                // Update is tried first; a browser that already has a row keeps exactly that row
                // rather than gaining a second one.
                sqlcmd.CommandText = "UPDATE UA_Intercept SET [UAInterceptStatus] = @status WHERE [BrowserFor] = @browserFor";
                sqlcmd.Parameters.AddWithValue("@status", status);
                sqlcmd.Parameters.AddWithValue("@browserFor", browserFor);
                int result = sqlcmd.ExecuteNonQuery();
                // Zero affected rows means no row exists for this browser yet.
                if (result == 0)
                {
                    // The same command and its already bound @status and @browserFor parameters
                    // are reused, so the insert writes the values the update tried to set.
                    sqlcmd.CommandText = "INSERT INTO UA_Intercept ([UAInterceptStatus],[BrowserFor]) VALUES (@status, @browserFor)";
                    result = sqlcmd.ExecuteNonQuery();
                }
                sqlcmd.Dispose();
                // True when either the update or the fallback insert changed at least one row.
                return result > 0;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "AEH - SetUAInterceptStatus");
                return false;
            }
            finally
            {
                ConnectionClose();
            }
        }

        /// <summary>
        /// Open database connection - invoked when fetching or writing records
        /// </summary>
        public void ConnectionOpen()
        {
            try
            {
                // Opening only from Closed lets the method be called on a connection that is
                // already open without error.
                if (conn.State == ConnectionState.Closed)
                {
                    conn.Open();
                }
            }
            catch (Exception ex)
            {
                // The error is logged but not rethrown. The caller's next command then runs on an
                // unopened connection and throws, and that exception lands in the caller's own
                // catch.
                Helper.WriteLogEntries(ex, "AEH - ConnectionOpen");
            }
        }

        /// <summary>
        /// Closes database connection - invoked when fetching records is complete
        /// </summary>
        public void ConnectionClose()
        {
            try
            {
                // Closing only an open connection lets this run from both finally blocks and catch
                // blocks without failing on an already closed one.
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                // Also catches the NullReferenceException raised when conn has never been assigned
                // on this instance.
                Helper.WriteLogEntries(ex, "AEH - ConnectionClose");
            }
        }
    }
}
