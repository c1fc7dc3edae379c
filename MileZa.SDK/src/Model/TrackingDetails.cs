using System;

namespace MileZa.SDK.Model
{
    /// <summary>
    /// A tracking attempt from TrackOFFEntries, as the reports show it.
    /// </summary>
    public class TrackingDetails
    {
        public DateTime TrackingDateTime { get; set; }
        public string TrackingSource { get; set; }
        public string TrackingChildSource { get; set; }
        public bool IsBlocked { get; set; }
        public bool IsNew { get; set; }
        public string TrackingDateTimeStatus { get; set; }
    }

    /// <summary>
    /// A fingerprint change from TrackOFFEntries, as the reports show it.
    /// </summary>
    public class ObfuscationDetails
    {
        public DateTime ObfuscatedDateTime { get; set; }
        public string ObfuscationStatus { get; set; }
    }
}
