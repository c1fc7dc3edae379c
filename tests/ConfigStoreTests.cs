using MileZa.ModelHelper;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using Xunit;

namespace MileZa.Tests
{
    /// <summary>
    /// The settings store as the start-up and the window use it, on a database made from the schema.
    /// </summary>
    public class ConfigStoreTests
    {
        [Fact]
        public void SeedingInsertsAKeyThatUpdateCouldNotReach()
        {
            using (var db = new TestDatabase())
            {
                var store = new ConfigKeyHelper();

                // As EnsureDBEntries seeds a key: Update, read back, Insert only if still empty.
                Assert.Equal("", store.GetAppValue("SeeTrackingAttempts"));
                store.Update("SeeTrackingAttempts", "false");
                Assert.Equal("", store.GetAppValue("SeeTrackingAttempts"));
                store.Insert("SeeTrackingAttempts", "false");

                Assert.Equal("false", store.GetAppValue("SeeTrackingAttempts"));
                store.Update(Constants.ConfigKey.GlobalFGChangesNetFilter, "false");
                Assert.Equal("false", store.GetAppValue(Constants.ConfigKey.GlobalFGChangesNetFilter));
            }
        }

        [Fact]
        public void BulkReadFillsStoredKeysAndKeepsTheSeedOfOthers()
        {
            using (var db = new TestDatabase())
            {
                var items = new Dictionary<string, string>
                {
                    { Constants.ConfigKey.IsTrackingNotify, "" },
                    { Constants.ConfigKey.ActivationKey, "" }
                };

                new ConfigKeyHelper().GetAppConfingItemValues(ref items);

                Assert.Equal("true", items[Constants.ConfigKey.IsTrackingNotify]);
                Assert.Equal("", items[Constants.ConfigKey.ActivationKey]);
            }
        }

        [Fact]
        public void StartColumnsAreAddedOnce()
        {
            using (var db = new TestDatabase())
            {
                db.Scalar("INSERT INTO EllaLioEntries ([ParentURL]) VALUES ('a.example')");
                var store = new ConfigKeyHelper();

                for (int start = 0; start < 2; start++)
                {
                    store.CreateFieldIfNotExists("UA_Intercept", "BrowserFor", "NVARCHAR(32)", true, string.Empty);
                    store.CreateFieldIfNotExists("EllaLioEntries", "Category", "NVARCHAR(64)", false, "'generic'");
                    store.CreateFieldIfNotExists("EllaLioEntries", "BrowserFor", "NVARCHAR(32)", true, string.Empty);
                }

                Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM pragma_table_info('UA_Intercept') WHERE name = 'BrowserFor'"));
                Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM pragma_table_info('EllaLioEntries') WHERE name = 'BrowserFor'"));
                Assert.Equal("generic", db.Scalar("SELECT [Category] FROM EllaLioEntries"));
            }
        }

        [Fact]
        public void StartResetsTheMaskingStateOfEveryBrowser()
        {
            using (var db = new TestDatabase())
            {
                db.Scalar("INSERT INTO UA_Intercept ([UAInterceptStatus], [BrowserFor]) VALUES (1, 'Chrome'), (1, 'Firefox')");

                new ConfigKeyHelper().ResetUAInterceptForBrowsers();

                Assert.Equal(0L, db.Scalar("SELECT COUNT(*) FROM UA_Intercept WHERE [UAInterceptStatus] <> 0"));
            }
        }
    }
}
