/*
 * Carries one tracked activity as plain settable properties with no behaviour: a date, source,
 * parent and child URLs with their short forms and strings, plus tracking, FG and
 * parent-visibility flags.
 */
using System;
namespace MileZa.ModelHelper
{
    public class AllActivityList
    {
        public DateTime TrackedDate { get; set; }
        /// <summary>
        /// Kept apart from TrackedDate; nothing here keeps the two in step.
        /// </summary>
        public string TrackedDateLong { get; set; }
        public string SourceUrl { get; set; }
        public string ParentUrl { get; set; }
        public string ChildUrl { get; set; }
        public string ParentString { get; set; }
        public string ChildString { get; set; }
        public bool IsTracking { get; set; }
        public bool IsFG { get; set; }
        public string SourceShortUrl { get; set; }
        public string ParentShortUrl { get; set; }
        public string ChildShortUrl { get; set; }
        public bool IsParentVisible { get; set; }
    }
}
