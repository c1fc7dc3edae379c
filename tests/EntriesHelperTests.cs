/*
 * Inserts rows through MIDALINEntriesHelper and checks its count and deletions against the
 * TrackOFFEntries table. The tests treat a row with a parent URL as tracking and a row with both
 * URLs empty as a fingerprint change, and each deletion is expected to remove only its own kind.
 */
using MileZa.ModelHelper;
using System;
using Xunit;

namespace MileZa.Tests
{
    /// <summary>
    /// The window's queries on the tracking entries (MileZa's MIDALINEntriesHelper), on a database made from the schema.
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

                // Three rows carry a parent URL, two of them the same site, yet the expected count
                // is 2; the row with both URLs empty is not counted.
                Assert.Equal(2, entries.GetLatestTrackingActivityCount(1));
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

                // IDs follow insertion order from 1: clearing tracking up to 3 removes 1 and 3 and
                // keeps the empty row 2 and row 4, which lies past the bound.
                Assert.True(entries.DeleteTrackOffEntries(3));
                Assert.Equal("2,4", db.Scalar("SELECT group_concat(ID) FROM (SELECT ID FROM TrackOFFEntries ORDER BY ID)"));
                // Up to 2, only the fingerprint row 2 goes; row 4 stays although it is the same
                // kind.
                Assert.True(entries.DeleteFingerPrintEntries(2));
                Assert.Equal("4", db.Scalar("SELECT group_concat(ID) FROM TrackOFFEntries"));
            }
        }

        [Fact]
        public void ClearingHistoryRemovesOnlyTheKindAsked()
        {
            using (var db = new TestDatabase())
            {
                var entries = new MIDALINEntriesHelper();
                entries.Insert(DateTime.Now, "https://shop.example/", "https://tracker.example/t.js");
                entries.Insert(DateTime.Now, "", "");

                Assert.True(entries.DeleteTracking());
                // Only the empty row remains, so group_concat yields an empty string rather than
                // null.
                Assert.Equal("", db.Scalar("SELECT group_concat(ParentURL) FROM TrackOFFEntries"));
                entries.Insert(DateTime.Now, "https://shop.example/", "");
                // DeleteDG takes the empty row and leaves the newly inserted shop row.
                Assert.True(entries.DeleteDG());
                Assert.Equal("https://shop.example/", db.Scalar("SELECT group_concat(ParentURL) FROM TrackOFFEntries"));
            }
        }
    }
}
