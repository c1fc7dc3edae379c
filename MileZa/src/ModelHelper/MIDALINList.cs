/*
 * Holds the same tracked-activity fields as AllActivityList except IsTracking and IsFG, and adds
 * an integer Id; the two classes share no base type, so values must be copied property by
 * property.
 */
using System;

namespace MileZa.ModelHelper
{
    /// <summary>
    /// No checks: strings stay null and IsParentVisible stays false until set.
    /// </summary>
    public class MIDALINList
    {
        public DateTime TrackedDate { get; set; }
        public string TrackedDateLong { get; set; }
        public string SourceUrl { get; set; }
        public string ParentUrl { get; set; }
        public string ChildUrl { get; set; }
        public string ParentString { get; set; }
        public string ChildString { get; set; }
        public string SourceShortUrl { get; set; }
        public string ParentShortUrl { get; set; }
        public string ChildShortUrl { get; set; }        
        public bool IsParentVisible { get; set; }
        /// <summary>
        /// Stays 0 until assigned, and nothing here checks that it is unique.
        /// </summary>
        public int Id { get; set; }
    }
}
