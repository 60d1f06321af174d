/*
 * Holds redlines in a private list, exposed through a count and a read-only indexer. It writes
 * them as a <Redlines> element whose children each come from RedlineItem.WriteXml.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using EVRALIX.Project.Types;
using EVRALIX.Project.Design;

namespace EVRALIX.Redlining
{
    using Attr = EVRALIX.Project.Types.Attr;

    public class RedlineItemCollection
    {
        private List<RedlineItem> _list;

        #region Properties
        public int Count => _list.Count;
        public RedlineItem this[int index]
        {
            get
            {
                // Out-of-range indexes return null instead of throwing, so callers must check the
                // result.
                if (index < 0 || index >= _list.Count) return null;

                return _list[index];
            }
        }

        #endregion
        public RedlineItemCollection()
        {
            _list = new List<RedlineItem>();
        }

        /// <summary>
        /// Writes the redlines to the xml string builder.
        /// </summary>
        public void WriteXml(StringBuilder Xml, int level)
        {
            Xml.Append(new String(' ', level));
            Xml.Append($"<Redlines>\r\n");
            foreach(var i in _list)
            {
                // Each item is indented one space deeper than the wrapper element.
                i.WriteXml(Xml, level + 1);
            }
            Xml.Append(new String(' ', level));
            Xml.Append($"</Redlines>\r\n");
        }
    }
}
