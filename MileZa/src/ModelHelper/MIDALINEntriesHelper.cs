/*
 * Stores and reads browser-tracking activity in a SQL Server Compact table, TrackOFFEntries, and
 * trims a second table, FoundJS. Most data methods follow one pattern: create a new
 * SqlCeConnection in the shared conn field, open it through ConnectionOpen, run one command, and
 * close it through ConnectionClose in a finally block. Any exception is logged through
 * Helper.WriteLogEntries and turned into a false, zero, empty or null result. Rows are told apart
 * only by their URL columns: a non-empty ParentURL marks a tracking attempt, an empty ParentURL
 * and ChildURL mark the entries the code calls FG or DG, and a non-empty ChildURL adds a child
 * script to a tracking row. The two id-based counters use a data adapter on a local connection
 * instead of the shared field.
 */
using MileZa.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Web;

namespace MileZa.ModelHelper
{
    /// <summary>
    /// Holds one connection field per instance, so each data call on an instance replaces the
    /// connection that the open and close helpers act on; the data methods need no earlier setup
    /// call.
    /// </summary>
    public class MIDALINEntriesHelper
    {

        #region Private Property
        /// <summary>
        /// Most data methods assign this before opening; ConnectionOpen and ConnectionClose skip
        /// their work while it is null, so calling them before any data method does nothing.
        /// </summary>
        private SqlCeConnection conn = null;
        #endregion

        /// <summary>
        ///  Property
        /// </summary>
        public string connectionString
        {
            // Asks Helper for the connection string on every read, so each new connection uses
            // whatever value Helper returns at that moment.
            get
            {
                return Helper.GetConnectionString();
            }
        }

        

        /// <summary>
        /// insert the tracklist and fingerprint list
        /// </summary>
        /// <param name="trackOffEntryDate"></param>
        /// <param name="parentUrl"></param>
        /// <param name="childUrl"></param>
        /// <returns></returns>
        public bool Insert(DateTime trackOffEntryDate, string parentUrl, string childUrl)
        {
            try
            {
                // The connection must go into the field, because ConnectionOpen and
                // ConnectionClose act only on the field.
                conn = new SqlCeConnection(this.connectionString);
                // ConnectionOpen logs and swallows an open failure, so a failed open surfaces as
                // an exception from ExecuteNonQuery below, which this method's catch logs again
                // and turns into false.
                this.ConnectionOpen();
                SqlCeCommand cmd = conn.CreateCommand();
                // A row inserted with an empty parentUrl and childUrl is what DeleteDG and
                // GetFGList later select, while a non-empty parentUrl makes the row count as
                // tracking in the other queries of this class.
                cmd.CommandText = "INSERT INTO TrackOFFEntries ([TrackOFFEntryDate],[ParentURL],[ChildURL]) VALUES (@trackOffEntryDate ,@parentUrl,@childUrl)";
                cmd.Parameters.AddWithValue("@trackOffEntryDate", trackOffEntryDate);
                cmd.Parameters.AddWithValue("@parentUrl", parentUrl);
                cmd.Parameters.AddWithValue("@childUrl", childUrl);
                var res = cmd.ExecuteNonQuery();
                cmd.Dispose();
                // ExecuteNonQuery reports the affected row count, so one successful insert gives 1
                // and yields true.
                if (res > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any failure, including a type or constraint error from the parameters, is logged
                // with the method name and reported only as false.
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => Insert");
                return false;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// Deletes the list
        /// </summary>
        /// <returns></returns>
        public bool Delete()
        {
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                SqlCeCommand cmd = conn.CreateCommand();
                // Removes every row regardless of kind; on an already empty table zero rows are
                // affected and the method returns false even though nothing failed.
                cmd.CommandText = "DELETE FROM TrackOFFEntries";
                var res = cmd.ExecuteNonQuery();
                cmd.Dispose();
                if (res > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => Delete");
                return false;
            }
            finally
            {
                this.ConnectionClose();
            }
        }


        /// <summary>
        /// Delete trackoffEntries
        /// </summary>
        /// <returns></returns>
        public bool DeleteTrackOffEntries(int trackID)
        {
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                SqlCeCommand cmd = conn.CreateCommand();
                // Removes tracking rows up to and including trackID; with ids 1 to 10 and trackID
                // 6, rows 1 through 6 that have a non-empty ParentURL go, while rows with an empty
                // ParentURL stay for DeleteFingerPrintEntries. Returns false when no row matched.
                cmd.CommandText = "Delete FROM TrackOFFEntries where id <= @ID AND [ParentURL] != '' AND [ParentURL] IS NOT NULL";
                cmd.Parameters.AddWithValue("@ID", trackID);
                var res = cmd.ExecuteNonQuery();
                cmd.Dispose();
                return res > 0;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => DeleteTrackOffEntries");
                return false;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// Delete FingerPrintEntries
        /// </summary>
        /// <returns></returns>
        public bool DeleteFingerPrintEntries(int trackID)
        {
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                SqlCeCommand cmd = conn.CreateCommand();
                // Counterpart of DeleteTrackOffEntries for the same id bound: rows whose ParentURL
                // equals the empty string are removed whatever their ChildURL, while rows with a
                // NULL ParentURL do not match '=' and are kept.
                cmd.CommandText = "Delete FROM TrackOFFEntries where id <= @ID AND [ParentURL] = ''";
                cmd.Parameters.AddWithValue("@ID", trackID);
                var res = cmd.ExecuteNonQuery();
                cmd.Dispose();
                return res > 0;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => DeleteFingerPrintEntries");
                return false;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// delete datagathering list
        /// </summary>
        /// <returns></returns>
        public bool DeleteDG()
        {
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                SqlCeCommand cmd = conn.CreateCommand();
                // Removes only rows where both URLs are empty strings, the same set GetFGList
                // reads; NULL URLs fail the equality and stay.
                cmd.CommandText = "DELETE FROM TrackOFFEntries where ParentUrl='' and ChildUrl=''";
                var res = cmd.ExecuteNonQuery();
                cmd.Dispose();
                if (res > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => DeleteDG");
                return false;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// delete tracking list
        /// </summary>
        /// <returns></returns>
        public bool DeleteTracking()
        {
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                SqlCeCommand cmd = conn.CreateCommand();
                // Removes every row with a non-empty ParentURL, whatever its id; rows with a NULL
                // ParentURL fail the comparison and stay, as do the rows DeleteDG targets.
                cmd.CommandText = "DELETE FROM TrackOFFEntries where ParentUrl<>''";
                var res = cmd.ExecuteNonQuery();
                cmd.Dispose();
                if (res > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => DeleteTracking");
                return false;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// Get Detailed List
        /// </summary>
        /// <returns></returns>
        public string Select()
        {
            // Accumulates a plain-text report, newest entry first; it stays empty when the table
            // has no rows.
            String strList = string.Empty;
            try
            {
                conn = new SqlCeConnection(this.connectionString);


                SqlCeCommand cmd = conn.CreateCommand();
                // SELECT * is read by ordinal below, so ordinals 1, 2 and 3 are taken as the entry
                // date, ParentURL and ChildURL, which ties this output to the table's column
                // order.
                cmd.CommandText = "SELECT * FROM TrackOFFEntries order by TrackOFFEntryDate desc";
                this.ConnectionOpen();
                SqlCeDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {

                    // Convert.ToString turns a DBNull into an empty string, so a NULL ChildURL and
                    // an empty one both take the single-source layout.
                    if (String.IsNullOrEmpty(Convert.ToString(rdr[3])))
                    {
                        // Every entry after the first is prefixed with "***", which separates
                        // entries; two rows give "Potential Tracking Attempt" with its lines, then
                        // "***Potential Tracking Attempt" with the next.
                        if (!String.IsNullOrEmpty(strList))
                        {
                            strList = strList + "***Potential Tracking Attempt" + Environment.NewLine + Convert.ToString(rdr[1]) + Environment.NewLine + "Source: " + Environment.NewLine + "\t" + Convert.ToString(rdr[2]) + "\n";
                        }
                        else
                        {
                            // The first entry has no prefix; the date follows on its own line,
                            // then "Source:" and the tab-indented ParentURL, ended by "\n".
                            strList = "Potential Tracking Attempt" + Environment.NewLine + Convert.ToString(rdr[1]) + Environment.NewLine + "Source: " + Environment.NewLine + "\t" + Convert.ToString(rdr[2]) + "\n";
                        }
                    }
                    else
                    {
                        if (!String.IsNullOrEmpty(strList))
                        {
                            // Rows with a ChildURL list ParentURL and ChildURL on separate
                            // tab-indented lines labelled Parent and Child.
                            strList = strList + "***Potential Tracking Attempt" + Environment.NewLine + Convert.ToString(rdr[1]) + Environment.NewLine + "Source: " + Environment.NewLine + "\t Parent: " + Convert.ToString(rdr[2]) + Environment.NewLine + "\t Child: " + Convert.ToString(rdr[3]) + "\n";
                        }
                        else
                        {
                            strList = "Potential Tracking Attempt" + Environment.NewLine + Convert.ToString(rdr[1]) + Environment.NewLine + "Source: " + Environment.NewLine + "\t Parent: " + Convert.ToString(rdr[2]) + Environment.NewLine + "\t Child: " + Convert.ToString(rdr[3]) + "\n";
                        }
                    }
                }
                return strList;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => Select");
                // The partial report is discarded, so a failure looks the same to callers as an
                // empty table.
                return "";
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// Gets the Tracking count
        /// </summary>
        /// <returns></returns>
        public int GetTrackingCount()
        {
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                SqlCeCommand cmd = conn.CreateCommand();
                // Counts only rows with a non-empty ParentURL; COUNT(*) always yields one row, so
                // the Read check below succeeds whenever the query runs.
                cmd.CommandText = "SELECT count(*) as totalcount FROM TrackOFFEntries where ParentUrl!=''";
                this.ConnectionOpen();
                SqlCeDataReader rdr = cmd.ExecuteReader();
                int count = 0;
                if (rdr.Read())
                {
                    count = Convert.ToInt32(rdr["totalcount"]);
                }
                return count;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => GetTrackingCount");
                return 0;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// Gets the status IsBlocked = true or false
        /// </summary>
        /// <returns></returns>
        public Boolean CheckIfTrackingBlockedForLastNRecords(int recordsToCheckForLast)
        {
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                SqlCeCommand cmd = conn.CreateCommand();
                // Takes the N newest tracking rows by TrackOFFEntryDate and keeps those with
                // IsBlocked = 1; N is formatted straight into the SQL text. With N = 5 and a block
                // flag only on the sixth newest row, nothing comes back and the result is false.
                cmd.CommandText = string.Format("SELECT * FROM (SELECT TOP {0} * FROM [TrackOFFEntries] WHERE [ParentURL] IS NOT NULL AND [ParentURL] != '' ORDER BY [TrackOFFEntryDate] DESC) AS T WHERE [IsBlocked] = 1", recordsToCheckForLast);
                this.ConnectionOpen();
                SqlCeDataReader rdr = cmd.ExecuteReader();

                // Any returned row means at least one of the last N tracking rows was blocked; N =
                // 0 selects nothing and gives false, as does any query failure.
                if (rdr.Read())
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => CheckIfTrackingBlockedForLastNRecords");
                return false;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// This function is used to shortern url
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public String ShortenThisURL(string url)
        {
            String shortUrl = string.Empty;
            try
            {
                // Null, empty or whitespace-only input yields the empty string rather than the
                // input.
                if (!string.IsNullOrWhiteSpace(url))
                {
                    // Inputs longer than 50 characters keep their first 50 and gain "...", so a
                    // 60-character URL becomes 53 characters; 50 or fewer pass through unchanged.
                    shortUrl = url.Length > 50 ? url.Substring(0, 50) + "..." : url;
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => ShortenThisURL");
            }
            return shortUrl;
        }

        /// <summary>
        /// get all activity list
        /// </summary>
        /// <returns></returns>
        public List<AllActivityList> GetAllActivityList()
        {
            List<AllActivityList> list = new List<AllActivityList>();
            try
            {
                // Builds one display item per row, newest first, classifying each by which URL
                // columns are filled.
                conn = new SqlCeConnection(this.connectionString);
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT * FROM TrackOFFEntries order by TrackOFFEntryDate desc";

                this.ConnectionOpen();
                SqlCeDataReader rdr = cmd.ExecuteReader();

                AllActivityList data = new AllActivityList();

                while (rdr.Read())
                {
                    data = new AllActivityList();

                    // Convert.ToString maps DBNull to an empty string, so a NULL ChildUrl and an
                    // empty one both land in this branch.
                    if (String.IsNullOrEmpty(Convert.ToString(rdr["ChildUrl"])) || Convert.ToString(rdr["ChildUrl"]) == "")
                    {
                        data.TrackedDate = rdr["TrackOFFEntryDate"].ToLocalDateTime();
                        data.TrackedDateLong = Convert.ToString(rdr["TrackOFFEntryDateLong"]);
                        data.SourceUrl = Convert.ToString(rdr["ParentUrl"]);
                        data.SourceShortUrl = ShortenThisURL(data.SourceUrl);
                        data.IsParentVisible = false;
                        // Without a ChildUrl the row is a fingerprint entry when ParentUrl is also
                        // empty (IsFG true, IsTracking false), and otherwise a tracking entry with
                        // only a source.
                        if (String.IsNullOrEmpty(Convert.ToString(rdr["ParentUrl"])) || Convert.ToString(rdr["ParentUrl"]) == "")
                        {
                            data.IsTracking = false;
                            data.IsFG = true;
                        }
                        else
                        {
                            data.IsTracking = true;
                            data.IsFG = false;
                        }
                    }
                    else
                    {
                        data.TrackedDate = rdr["TrackOFFEntryDate"].ToLocalDateTime();
                        data.TrackedDateLong = Convert.ToString(rdr["TrackOFFEntryDateLong"]);
                        data.SourceUrl = Convert.ToString(rdr["ParentUrl"]);
                        data.SourceShortUrl = ShortenThisURL(data.SourceUrl);
                        data.ChildUrl = Convert.ToString(rdr["ChildUrl"]);
                        // The child label comes from the language dictionary under
                        // "TrackingScript"; rows with a child are always marked as tracking and
                        // never as FG.
                        data.ChildString = Convert.ToString(Constants.Dictionary.LanguageDictionary["TrackingScript"]);
                        data.ChildShortUrl = ShortenThisURL(data.ChildUrl);
                        data.IsParentVisible = false;
                        data.IsFG = false;
                        data.IsTracking = true;

                    }
                    list.Add(data);
                }
                return list;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => GetAllActivityList");
                // Unlike GetFGList and GetTopFiveTrackingWebsites, which return what they
                // gathered, this returns null on failure, so callers must handle null.
                return null;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        #region Test List
        /// <summary>
        /// Gets the FG List
        /// </summary>
        /// <returns></returns>
        public List<String> GetFGList()
        {
            List<String> list = new List<string>();
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                SqlCeCommand cmd = conn.CreateCommand();
                // Selects only the dates of rows where both URLs are empty strings, newest first;
                // rows with NULL URLs are left out.
                cmd.CommandText = "SELECT TrackOFFEntryDate FROM TrackOFFEntries where ParentUrl='' and ChildUrl=''  order by TrackOFFEntryDate desc";

                this.ConnectionOpen();
                SqlCeDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    // Dates come back as strings through Convert.ToString, so their format follows
                    // the current culture.
                    string data = Convert.ToString(rdr[0]);
                    list.Add(data);
                }
                return list;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => GetFGList");
                // Returns the dates read before the failure, possibly none, instead of null.
                return list;
            }
            finally
            {
                this.ConnectionClose();
            }
        }
        #endregion

        /// <summary>
        /// Opens the connection
        /// </summary>
        public void ConnectionOpen()
        {
            try
            {
                // Does nothing when no data method has created a connection yet.
                if (conn != null)
                {
                    // Opening only from Closed leaves an already open connection alone; other
                    // states, such as Broken, are also left as they are.
                    if (conn.State == ConnectionState.Closed)
                    {
                        conn.Open();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so callers learn of a failed open only
                // when their command fails.
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => ConnectionOpen");
            }
        }
        /// <summary>
        /// Close the connection
        /// </summary>
        public void ConnectionClose()
        {
            try
            {
                if (conn != null)
                {
                    // Only an open connection is closed, so a second call, or a call before
                    // ConnectionOpen, does nothing.
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => ConnectionClose");
            }
        }


        /// <summary>
        /// Delete the data which is stored in the previous weeks
        /// </summary>
        /// <returns></returns>
        public bool DeleteEntriesOfPrevWeek()
        {
            try
            {
                // Runs first on its own connection and its result is ignored, so a failure there
                // is logged inside it and the TrackOFFEntries cleanup below still runs.
                DeleteFoundJS();

                // A new connection is needed because DeleteFoundJS has already closed the one it
                // left in the field.
                conn = new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                SqlCeCommand cmd = conn.CreateCommand();
                // The cutoff is the current time minus seven days; an entry dated seven days and
                // one second before the call is removed, one dated six days ago is kept. The
                // return value reflects only this statement, not the FoundJS trim.
                cmd.CommandText = "DELETE FROM TrackOFFEntries WHERE TrackOFFEntryDate < DATEADD(day, -7, GETDATE())";
                var res = cmd.ExecuteNonQuery();
                cmd.Dispose();
                if (res > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => DeleteEntriesOfPrevWeek");
                return false;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// method to delete only recent records after certain limit
        /// </summary>
        /// <returns></returns>
        public bool DeleteFoundJS()
        {
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                this.ConnectionOpen();
                SqlCeCommand cmd = conn.CreateCommand();
                // Keeps the 1000 rows with the highest IDs and removes the rest; with IDs 1 to
                // 1500 it deletes IDs 1 to 500, and with 1000 or fewer rows it deletes nothing and
                // returns false.
                cmd.CommandText = "DELETE FROM FoundJS WHERE id not in (select top 1000 id from FoundJS order by ID desc)";
                var res = cmd.ExecuteNonQuery();
                cmd.Dispose();
                if (res > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => DeleteFoundJS");
                return false;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// Gets the top five tracking websites
        /// </summary>
        /// <returns></returns>
        public List<TopTrackingWebsites> GetTopFiveTrackingWebsites()
        {
            List<TopTrackingWebsites> TopTrackerList = new List<TopTrackingWebsites>();
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                SqlCeCommand cmd = conn.CreateCommand();

                string query = "SELECT TOP 5 F.[Site] AS [ParentURL],COUNT(F.[Site]) AS [TotalTrack] " +
                                "FROM " +
                                "( " +
                                      "SELECT " +
                                             "CASE " +
                                                  "WHEN (CHARINDEX('/',T.[ParentURL])) > 0 THEN SUBSTRING(T.[ParentURL],1,(CHARINDEX('/',T.[ParentURL])-1)) " +
                                                  "WHEN (CHARINDEX('?',T.[ParentURL])) > 0 THEN SUBSTRING(T.[ParentURL],1,(CHARINDEX('?',T.[ParentURL])-1)) " +
                                                  "ELSE SUBSTRING(T.[ParentURL],1,LEN(T.[ParentURL])) " +
                                             "END AS [Site] " +
                                      "FROM" +
                                      "(SELECT REPLACE(REPLACE(REPLACE(LOWER([ParentURL]),'https://',''),'http://',''),'www.','') AS [ParentURL] " +
                                      "FROM TrackOFFEntries " +
                                      "WHERE [ParentURL] != '' AND [ParentURL] IS NOT NULL " +
                                            "AND [TrackOFFEntryDate] <= GETDATE()  " +
                                            "AND[TrackOFFEntryDate] >= DATEADD(month, DATEDIFF(month, 0, GETDATE()), 0)) AS T " +
                                ") AS F " +
                                "GROUP BY F.[Site] " +
                                "ORDER BY [TotalTrack] DESC";

                cmd.CommandText = query;
                this.ConnectionOpen();
                SqlCeDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    // Column 0 is the normalised host and column 1 is its row count for the month.
                    TopTrackerList.Add(new TopTrackingWebsites { SiteName = Convert.ToString(rdr[0]), TrackingCount = Convert.ToInt32(rdr[1]) });
                }
                return TopTrackerList;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => GetTopFiveTrackingWebsites");
                // Returns the sites read before the failure, possibly none, rather than null.
                return TopTrackerList;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// GET LATEST RECODS DETAILS
        /// </summary>
        /// <returns></returns>
        public List<MIDALINList> GetAllActivityDetailsList()
        {
            List<MIDALINList> list = new List<MIDALINList>();
            try
            {
                conn = new SqlCeConnection(this.connectionString);
                SqlCeCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT * FROM TrackOFFEntries order by TrackOFFEntryDate desc";

                this.ConnectionOpen();
                SqlCeDataReader rdr = cmd.ExecuteReader();

                MIDALINList data = new MIDALINList();

                while (rdr.Read())
                {
                    data = new MIDALINList();

                    // Same URL split as GetAllActivityList, but items carry their database ID and
                    // no IsFG or IsTracking flags, so row kinds can only be told apart from
                    // SourceUrl and ChildUrl.
                    if (String.IsNullOrEmpty(Convert.ToString(rdr["ChildUrl"])) || Convert.ToString(rdr["ChildUrl"]) == "")
                    {
                        data.TrackedDate = rdr["TrackOFFEntryDate"].ToLocalDateTime();
                        data.TrackedDateLong = Convert.ToString(rdr["TrackOFFEntryDateLong"]);
                        data.SourceUrl = Convert.ToString(rdr["ParentUrl"]);
                        data.Id = Convert.ToInt32(rdr["ID"]);
                        data.SourceShortUrl = ShortenThisURL(data.SourceUrl);
                        data.IsParentVisible = false;
                    }
                    else
                    {
                        data.Id = Convert.ToInt32(rdr["ID"]);
                        data.TrackedDate = rdr["TrackOFFEntryDate"].ToLocalDateTime();
                        data.TrackedDateLong = Convert.ToString(rdr["TrackOFFEntryDateLong"]);
                        data.SourceUrl = Convert.ToString(rdr["ParentUrl"]);
                        data.SourceShortUrl = ShortenThisURL(data.SourceUrl);
                        data.ChildUrl = Convert.ToString(rdr["ChildUrl"]);
                        data.ChildShortUrl = ShortenThisURL(data.ChildUrl);
                        data.ChildString = Convert.ToString(Constants.Dictionary.LanguageDictionary["TrackingScript"]);
                        data.IsParentVisible = false;
                    }
                    list.Add(data);
                }
                return list;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => GetAllActivityDetailsList");
                // Returns null on failure, not an empty list.
                return null;
            }
            finally
            {
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// get last tracking id
        /// </summary>
        /// <returns></returns>
        public int GetLastTrackingActivityID(int id)
        {
            try
            {
                int maxId = 0;
                using (DataSet trackData = new DataSet())
                {
                    using (SqlCeDataAdapter dataAdapter = new SqlCeDataAdapter())
                    {
                        // This local connection shadows the conn field; the data adapter opens and
                        // closes it during Fill, and the using block disposes it.
                        using (SqlCeConnection conn = new SqlCeConnection(this.connectionString))
                        {
                            SqlCeCommand cmd = conn.CreateCommand();
                            // MAX over no matching rows still returns one row holding NULL, and
                            // Convert.ToInt32 on that DBNull throws; so when no tracking row is
                            // newer than id, the method logs the exception and returns 0 through
                            // the catch.
                            cmd.CommandText = "SELECT MAX(id) FROM TrackOFFEntries where id > @id and parentURL != ''";
                            cmd.Parameters.AddWithValue("@id", id);
                            dataAdapter.SelectCommand = cmd;
                            dataAdapter.Fill(trackData, "TrackOFFEntries");
                            DataTable trackDt = trackData.Tables["TrackOFFEntries"];
                            // With tracking rows 4, 7 and 9 and id = 5, the result is 9.
                            if (trackDt?.Rows.Count > 0) maxId = Convert.ToInt32(trackDt?.Rows[0][0]);
                            dataAdapter.Dispose();
                        }
                    }
                }
                return maxId;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => GetLastTrackingActivityID");
                return 0;
            }
            finally
            {
                // Acts on the conn field, not on the local connection above, so it closes only a
                // connection that another method of this instance left open.
                this.ConnectionClose();
            }
        }

        /// <summary>
        /// Get the recent activity count
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int GetLatestTrackingActivityCount(int id)
        {
            try
            {
                int count = 0;
                using (DataSet trackData = new DataSet())
                {
                    using (SqlCeDataAdapter dataAdapter = new SqlCeDataAdapter())
                    {
                        using (SqlCeConnection conn = new SqlCeConnection(this.connectionString))
                        {
                            SqlCeCommand cmd = conn.CreateCommand();
                            // Counts tracking rows with an id above the given one; rows 4, 7 and 9
                            // with id = 5 give 2. COUNT always returns one row, so no DBNull case
                            // arises here.
                            cmd.CommandText = "SELECT Count(*) FROM TrackOFFEntries where id > @id and parentURL != ''";
                            cmd.Parameters.AddWithValue("@id", id);
                            dataAdapter.SelectCommand = cmd;
                            dataAdapter.Fill(trackData, "TrackOFFEntries");
                            DataTable trackDt = trackData.Tables["TrackOFFEntries"];
                            // Rows.Count is 1 whenever the query runs, so the count is read on
                            // every success; a failure is logged and gives 0, the same result as
                            // no new rows.
                            if (trackDt?.Rows.Count > 0) count = Convert.ToInt32(trackDt?.Rows[0][0]);
                            dataAdapter.Dispose();
                        }
                    }
                }
                return count;
            }
            catch (Exception ex)
            {
                Helper.WriteLogEntries(ex, "MIDALINEntriesHelper => GetLatestTrackingActivityCount");
                return 0;
            }
            finally
            {
                this.ConnectionClose();
            }
        }
    }
}
