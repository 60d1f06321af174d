/*
 * Holds one stretch of report content: text, breaks and attached bookmarks, plus Start/End
 * positions and flags. IsEmpty looks only at text and breaks, so a range holding bookmarks alone
 * still reports empty. Clone makes a separate range, while CopyFrom merges another range into this
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EVRALIX.DataConverters.MSWordReports.Enums;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    public class DataFieldRange
    {
        public string Text { get; set; } = string.Empty;

        public List<BreakType> Breaks { get; set; } = new List<BreakType>();

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(Text) && Breaks.Count == 0; }
        }

        public bool IsParagraph { get; set; }

        public virtual bool IsBookmark { get; set; }

        public int Start { get; set; }

        public int End { get; set; }

        public List<Bookmark> Bookmarks { get; } = new List<Bookmark>();

        public void InsertBreak(BreakType breakType)
        {
            Breaks.Add(breakType);
        }

        /// <summary>
        /// Only Text, a new copy of the break list and each bookmark's clone carry over; Start,
        /// End, IsParagraph and IsBookmark stay at their defaults.
        /// </summary>
        public DataFieldRange Clone()
        {
            DataFieldRange clone = new DataFieldRange() { Text = this.Text, Breaks = this.Breaks.ToList() };
            foreach (var bm in this.Bookmarks)
            {
                if (!clone.Bookmarks.Contains(bm))
                    clone.Bookmarks.Add(bm.Clone());
            }

            return clone;
        }

        /// <summary>
        /// Appends rather than replaces: Text "A" merged with source "B" gives "AB", and the
        /// source's breaks follow the existing ones.
        /// </summary>
        public void CopyFrom( DataFieldRange source)
        {
            // copy the source range's contents into this range
            Text = Text + source.Text;
            Breaks.AddRange(source.Breaks);
            foreach (var bm in source.Bookmarks)
            {
                if (!Bookmarks.Contains(bm))
                    Bookmarks.Add(bm.Clone());
            }
        }
    }
}
