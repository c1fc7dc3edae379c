using MileZa.ModelHelper;
using System;
using System.Linq;
using Xunit;

namespace MileZa.Tests
{
    /// <summary>
    /// The window's queries on the tracking entries (001's MIDALINEntriesHelper), on a database made from the schema.
    /// </summary>
    public class EntriesHelperTests
    {
        [Fact]
        public void NewTrackingCountLeavesOutFingerprintChanges()
        {
            using (var db = new TestDatabase())
            {
                var entries = new MIDALINEntriesHelper();
                entries.Insert(DateTime.Now, "https://shop.example/", "https://tracker.example/t.js");
                entries.Insert(DateTime.Now, "https://shop.example/", "");
                entries.Insert(DateTime.Now, "", "");
                entries.Insert(DateTime.Now, "https://news.example/", "");

                Assert.Equal(2, entries.GetLatestTrackingActivityCount(1));
            }
        }

        [Fact]
        public void TopFiveAreThisMonthsSitesByCount()
        {
            using (var db = new TestDatabase())
            {
                var entries = new MIDALINEntriesHelper();
                DateTime now = DateTime.Now.AddSeconds(-1);
                foreach (string url in new[] { "https://www.a.example/pixel?x=1", "http://a.example/", "HTTPS://A.EXAMPLE/x",
                                               "http://b.example?id=2", "https://www.b.example",
                                               "c.example", "d.example", "e.example", "f.example" })
                    entries.Insert(now, url, "");
                for (int i = 0; i < 5; i++)
                    entries.Insert(DateTime.Now.AddMonths(-1).AddDays(-1), "https://old.example/", "");
                entries.Insert(now, "", "");

                var top = entries.GetTopFiveTrackingWebsites();

                Assert.Equal(5, top.Count);
                Assert.Equal(new[] { "a.example", "b.example" }, top.Take(2).Select(site => site.SiteName));
                Assert.Equal(new[] { 3, 2, 1, 1, 1 }, top.Select(site => site.TrackingCount));
                Assert.DoesNotContain(top, site => site.SiteName == "old.example");
            }
        }

        [Fact]
        public void ClearingUpToAnIdRemovesOnlyThatKind()
        {
            using (var db = new TestDatabase())
            {
                var entries = new MIDALINEntriesHelper();
                entries.Insert(DateTime.Now, "https://shop.example/", "");
                entries.Insert(DateTime.Now, "", "");
                entries.Insert(DateTime.Now, "https://news.example/", "https://tracker.example/t.js");
                entries.Insert(DateTime.Now, "", "");

                Assert.True(entries.DeleteTrackOffEntries(3));
                Assert.Equal("2,4", db.Scalar("SELECT group_concat(ID) FROM (SELECT ID FROM TrackOFFEntries ORDER BY ID)"));
                Assert.True(entries.DeleteFingerPrintEntries(2));
                Assert.Equal("4", db.Scalar("SELECT group_concat(ID) FROM TrackOFFEntries"));
            }
        }

        [Fact]
        public void WeeklyTrimDropsOldEntriesAndKeepsTheNewestThousandScripts()
        {
            using (var db = new TestDatabase())
            {
                var entries = new MIDALINEntriesHelper();
                entries.Insert(DateTime.Now.AddDays(-8), "https://old.example/", "");
                entries.Insert(DateTime.Now.AddDays(-6), "https://recent.example/", "");
                db.Scalar("WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < 1003) INSERT INTO FoundJS ([URL]) SELECT 'https://tracker.example/' || i FROM n");

                Assert.True(entries.DeleteEntriesOfPrevWeek());

                Assert.Equal("https://recent.example/", db.Scalar("SELECT group_concat(ParentURL) FROM TrackOFFEntries"));
                Assert.Equal(1000L, db.Scalar("SELECT COUNT(*) FROM FoundJS"));
                Assert.Equal(4L, db.Scalar("SELECT MIN(ID) FROM FoundJS"));
            }
        }
    }
}
