/*
 * Stores a view's link to an overlay file: the file name, the page and the related hierarchies,
 * with change tracking from UpdatableObject. Setting the name or page marks the reference changed,
 * and a change reported by RelatedHierarchies is passed up the same way through a handler attached
 * in the constructor and detached in Dispose. Xml import writes the fields directly, so loading
 * does not mark anything changed, and WriteXml emits the same element names Import expects.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using EVRALIX.Project.Views;
using EVRALIX.Xml;

namespace EVRALIX.Project.Overlays
{
    /// <summary>
    /// A view's link to one overlay file, for one page of the view, with the hierarchies the
    /// overlay relates to.
    /// </summary>
    public class OverlayReference : UpdatableObject, IXmlReader, IDisposable
    {
        public override void ResetUpdateRequired()
        {
            // Clears the reference's own flag, then the hierarchies', so both read as unchanged
            // afterwards.
            base.ResetUpdateRequired();
            RelatedHierarchies.ResetUpdateRequired();
        }

        string filename = string.Empty;
        public string Filename
        {
            get => filename;
            set
            {
                // The comparison is on the raw value; null is stored as an empty string, so the
                // field, and FilenameHash with it, never holds null.
                if (filename != value)
                {
                    filename = value ?? string.Empty;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// The hash of the file name, ignoring case, by which references to one file are found.
        /// </summary>
        public int FilenameHash => StringComparer.OrdinalIgnoreCase.GetHashCode(filename);

        /// <summary>
        /// Pages count from 1, which is also the value kept when the Xml has no Page element.
        /// </summary>
        int page = 1;
        public int Page { get => page; set => SetField(ref page, value); }

        public RelatedHierarchyCollection RelatedHierarchies { get; } = new RelatedHierarchyCollection();

        public bool HasRelatedHierarchy => RelatedHierarchies.Count > 0;

        /// <summary>
        /// The views of the related hierarchies, filled once the diagnostic is loaded; not saved.
        /// </summary>
        public List<RelatedHierarchicalViewDetails> RelatedViews { get; } = new List<RelatedHierarchicalViewDetails>();

        public OverlayReference()
        {
            RelatedHierarchies.UpdateStateChanged += RelatedHierarchies_UpdateStateChanged;
        }

        void RelatedHierarchies_UpdateStateChanged(object sender, EventArgs e)
        {
            // Only a change to true is passed up, so clearing the hierarchies' flag does not mark
            // the reference changed.
            if (RelatedHierarchies.UpdateRequired)
                UpdateRequired = true;
        }

        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Fields are assigned directly rather than through the properties, so reading does not
            // set UpdateRequired; unknown nodes return false for the caller.
            if (NodeName.Equals("Filename"))
                filename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Page"))
                page = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("RelatedHierarchy"))
                RelatedHierarchies.AddFromXml(reader, NodeName);
            else
                return false;
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("OverlayReference");
            writer.WriteElementString("Filename", filename);
            writer.WriteElementString("Page", page.ToString());
            RelatedHierarchies.WriteXml(writer);
            writer.WriteEndElement();
        }

        public void Dispose()
        {
            // The handler is detached before the hierarchies are disposed; then the unsaved view
            // list is emptied and this object's own listeners are cleared.
            RelatedHierarchies.UpdateStateChanged -= RelatedHierarchies_UpdateStateChanged;
            RelatedHierarchies.Dispose();
            RelatedViews.Clear();
            ClearUpdateStateChanged();
        }
    }
}
