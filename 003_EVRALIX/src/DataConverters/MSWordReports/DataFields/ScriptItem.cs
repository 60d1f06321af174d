/*
 * Describes one document template in a report script: its sort position, the Word breaks to insert
 * around it, and whether headers and footers are copied into the new section. It extends
 * TemplateField and persists its own fields after the base ones in Import and WriteXmlElements.
 * Breaks travel as comma-separated BreakTypeClass names. At generation time ProcessItemTemplate
 * inserts the breaks before, merges the template file into the document, then inserts the breaks
 * after, in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using EVRALIX.DataConverters.MSWordReports.Enums;
using EVRALIX.Project;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    public class ScriptItem : TemplateField
    {
        /// <summary>
        /// -1 until a position is given by a constructor, the property or an imported SortPosition
        /// node.
        /// </summary>
        private int _sortPosition = -1;

        public int SortPosition
        {
            get { return _sortPosition; }
            set
            {
                if (_sortPosition == value)
                    return;

                _sortPosition = value;
                UpdateRequired = true;
            }
        }

        private bool _copyHeadersToNewSection = false;

        public bool CopyHeadersToNewSection
        {
            get { return _copyHeadersToNewSection; }
            set
            {
                if (_copyHeadersToNewSection == value)
                    return;

                _copyHeadersToNewSection = value;
                UpdateRequired = true;
            }
        }

        private bool _copyFootersToNewSection = false;

        public bool CopyFootersToNewSection
        {
            get { return _copyFootersToNewSection; }
            set
            {
                if (_copyFootersToNewSection == value)
                    return;

                _copyFootersToNewSection = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Break types kept as bytes; each is cast back to BreakType when written or processed.
        /// List order is the order in which the breaks are inserted.
        /// </summary>
        public List<byte> BreaksBefore { get; private set; } = new List<byte>();

        public List<byte> BreaksAfter { get; private set; } = new List<byte>();

        public ScriptItem() : base()
        {

        }

        /// <summary>
        /// Name and Filename go through their property setters. The sort position is written to the
        /// field directly, so it does not set UpdateRequired.
        /// </summary>
        public ScriptItem(int sortPosition, string name, string filename)
        {
            Name = name;
            Filename = filename;
            _sortPosition = sortPosition;
        }

        public ScriptItem(ScriptItem item) : base(item)
        {
            _sortPosition = item._sortPosition;

            // Copies element by element into this instance's own lists, so later edits to either
            // item's breaks do not affect the other.
            foreach (byte breakValue in item.BreaksBefore) this.BreaksBefore.Add(breakValue);
            foreach (byte breakValue in item.BreaksAfter) this.BreaksAfter.Add(breakValue);

            _copyHeadersToNewSection = item._copyHeadersToNewSection;
            _copyFootersToNewSection = item._copyFootersToNewSection;
        }

        public override DataField Clone()
        {
            return new ScriptItem(this);
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            // The base class gets the node first; only names it does not handle reach the cases
            // below.
            if (base.Import(reader, NodeName))
                return true;

            if (NodeName.Equals("SortPosition"))
                _sortPosition = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("BreaksBefore"))
            {
                // Empty tokens are dropped and unknown names skipped, so "PageBreak,,LineBreak"
                // adds two entries. Entries are appended to whatever the list already holds.
                string?[] tokens = (reader.ReadTextNodeValue(NodeName) ?? string.Empty).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                foreach (string? token in tokens)
                {
                    if (BreakTypeClass.TryParse(token, out BreakType breakValue))
                        this.BreaksBefore.Add((byte)breakValue);
                }
            }
            else if (NodeName.Equals("BreaksAfter"))
            {
                string?[] tokens = (reader.ReadTextNodeValue(NodeName) ?? string.Empty).Split(separator, StringSplitOptions.RemoveEmptyEntries);
                foreach (string? token in tokens)
                {
                    if (BreakTypeClass.TryParse(token, out BreakType breakValue))
                        this.BreaksAfter.Add((byte)breakValue);
                }
            }
            else if (NodeName.Equals("CopyHeaders"))
                _copyHeadersToNewSection = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("CopyFooters"))
                _copyFootersToNewSection = reader.ReadBooleanNodeValue(NodeName);
            else
                return false;

            return true;
        }

        /// <summary>
        /// An empty break list is written as an empty element, which Import reads back as no
        /// tokens.
        /// </summary>
        protected override void WriteXmlElements(XmlWriter writer)
        {
            base.WriteXmlElements(writer);

            writer.WriteElementString("SortPosition", _sortPosition.ToString());

            StringBuilder s = new StringBuilder();
            int count = BreaksBefore.Count;
            for (int rank = 0; rank < count; rank++)
            {
                if (rank > 0)
                    s.Append(',');
                s.Append(((BreakType)BreaksBefore[rank]).ToXmlString());
            }
            writer.WriteElementString("BreaksBefore", s.ToString());
            s.Clear();

            count = BreaksAfter.Count;
            for (int rank = 0; rank < count; rank++)
            {
                if (rank > 0)
                    s.Append(',');
                s.Append(((BreakType)BreaksAfter[rank]).ToXmlString());
            }
            writer.WriteElementString("BreaksAfter", s.ToString());

            // Flags are written with bool.ToString, giving "True" or "False".
            writer.WriteElementString("CopyHeaders", _copyHeadersToNewSection.ToString());
            writer.WriteElementString("CopyFooters", _copyFootersToNewSection.ToString());
        }

        /// <summary>
        /// Breaks before, then the template, then breaks after; swapping the steps would place the
        /// breaks on the wrong side of the inserted content.
        /// </summary>
        public void ProcessItemTemplate(TRDDocument document, TRDDefinition definition, ProjectData design)
        {
            foreach (BreakType breakValue in this.BreaksBefore.Select(v => (BreakType)v))
                document.InsertBreak(breakValue);

            TRDScriptingFactory.AddTemplateToMainDocument(document, this.Filename, definition, design, CopyHeadersToNewSection, CopyFootersToNewSection);

            foreach (BreakType breakValue in this.BreaksAfter.Select(v => (BreakType)v))
                document.InsertBreak(breakValue);
        }

        /// <summary>
        /// Shared by both break-list parsers in Import.
        /// </summary>
        private static readonly char[] separator = new char[] { ',' };

        public string ItemTypeValue => $"Document Template: {Name}";

        public string TRDValue => Filename;
    }
}
