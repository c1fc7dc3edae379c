/*
 * Tests the date-text extensions: "Never" or a blank reads as the current time, a stored timestamp
 * parses back exactly, and a fixed date is written in each language's own order, with or without
 * the time.
 */
using MileZa.ModelHelper;
using System;
using System.Globalization;
using System.Threading;
using Xunit;

namespace MileZa.Tests
{
    /// <summary>
    /// The date rules the window's texts rest on (MileZa's Extensions).
    /// </summary>
    public class WindowTextTests
    {
        [Fact]
        public void NeverAndBlankReadAsNow()
        {
            // Taking the time before the calls lets the range check that the parsed value falls
            // between this moment and now.
            DateTime before = DateTime.Now;

            Assert.InRange("Never".ToLocalDateTime(), before, DateTime.Now);
            // The cast binds the call to an overload that accepts object.
            Assert.InRange(((object)"").ToLocalDateTime(), before, DateTime.Now);
        }

        [Fact]
        public void AStoredDateIsReadBack()
        {
            Assert.Equal(new DateTime(2021, 3, 4, 14, 5, 9), "2021-03-04 14:05:09".ToLocalDateTime());
        }

        [Theory]
        [InlineData(MIDALINLanguages.English, "03-04-2021 14:05:09")]
        [InlineData(MIDALINLanguages.French, "04/03/2021 14:05:09")]
        [InlineData(MIDALINLanguages.Japanese, "2021-03-04 14:05:09")]
        [InlineData(MIDALINLanguages.Dutch, "04-03-2021 14:05:09")]
        [InlineData(MIDALINLanguages.German, "04.03.2021 14:05:09")]
        [InlineData(MIDALINLanguages.Chinese, "2021-03-04 14:05:09")]
        [InlineData(MIDALINLanguages.Polish, "03-04-2021 14:05:09")]
        public void DatesAreWrittenInTheLanguagesOrder(MIDALINLanguages language, string expected)
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Pinning the invariant culture keeps the expected texts independent of the machine's
            // settings.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal(expected, new DateTime(2021, 3, 4, 14, 5, 9).ToMIDALINDate(language, false));
                // With true only the date is written, e.g. "04.03.2021" for German.
                Assert.Equal(expected.Substring(0, 10), new DateTime(2021, 3, 4, 14, 5, 9).ToMIDALINDate(language, true));
            }
            finally
            {
                // Restoring in finally keeps a failed assertion from leaking the culture into
                // later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
