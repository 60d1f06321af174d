/*
 * Keeps a HierID number and a view name, flags UpdateRequired when a setter changes either value,
 * and saves and loads both as XML nodes or as a versioned binary record.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Xml;

namespace EVRALIX.Project.Overlays
{
    public class ParallelView : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// Version number written at the start of each binary record; Read skips it without
        /// checking.
        /// </summary>
        private static readonly short FILEVER = 100;

        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        private int hierID = 0;

        /// <summary>
        /// Setters flag an update only on an actual change, and UpdateRequired raises its event
        /// only when the flag itself flips.
        /// </summary>
        public int HierID
        {
            get { return hierID; }
            set
            {
                if (hierID != value)
                {
                    hierID = value;
                    UpdateRequired = true;
                }
            }
        }

        private string viewName = String.Empty;

        public string ViewName
        {
            get { return viewName; }
            set
            {
                if (viewName != value)
                {
                    viewName = value;
                    UpdateRequired = true;
                }
            }
        }

        private bool updateRequired = false;
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        public ParallelView()
        {
            Initialize();
        }

        /// <summary>
        /// Resets through the fields, so no UpdateStateChanged event is raised.
        /// </summary>
        public void Initialize()
        {
            hierID = 0;
            viewName = String.Empty;
            updateRequired = false;
        }

        /// <summary>
        /// Sets fields directly, so loading does not flag an update; a missing ViewName text
        /// becomes the empty string. Unknown names return false.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("HierID"))
            {
                hierID = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("ViewName"))
            {
                viewName = reader.ReadTextNodeValue(NodeName) ?? String.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("ParallelView");
            writer.WriteElementString("HierID", hierID.ToString());
            writer.WriteElementString("ViewName", viewName);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Must read in Write's order: the 16-bit version, the 32-bit HierID, then the name.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            hierID = reader.ReadInt32();
            viewName = reader.ReadString();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(hierID);
            int nameSize = writer.WriteString(viewName);
            // The fixed 6 matches a 16-bit version plus a 32-bit HierID, added to the size
            // WriteString returns for the name.
            return 6 + nameSize;
        }

    }
}
