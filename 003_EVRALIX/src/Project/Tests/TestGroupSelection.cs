using System;
using EVRALIX.Xml;
using System.Xml;
using System.IO;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Tests
{
    /// <summary>
    /// A <see cref="TestGroup"/> and a selected property that states whether 
    /// or not the test group should be executed
    /// </summary>
    public class TestGroupSelection : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// The file version for this serializable object
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// The test group's ID (which also points to the group within the <see cref="ProjectInfo"/> object.
        /// </summary>
        public int TestGroupID { get; set; }

        /// <summary>
        /// The backing field lets constructors and loaders set the state without raising
        /// SelectedChanged.
        /// </summary>
        private bool selected;
        /// <summary>
        /// Gets/Sets whether or not this <see cref="TestGroup"/> should be executed
        /// When this property gets changed, it fires a SelectedChanged event
        /// </summary>
        /// <seealso cref="SelectedChanged"/>
        public bool Selected
        {
            get { return this.selected; }
            set
            {
                // The event fires only on a real change, so setting the same value twice raises
                // nothing.
                if (this.selected != value)
                {
                    this.selected = value;
                    this.OnSelectedChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// This property helps get select groups, which are being read from a file, know whether or not they were found
        /// in the current selection file
        /// </summary>
        public bool Found { get; set; }

        /// <summary>
        /// Invoked when the Selected property of this <see cref="TestGroupSelection"/> instance changes
        /// </summary>
        /// <seealso cref="Selected"/>
        public event EventHandler? SelectedChanged;

        /// <summary>
        /// Called when the Selected property of this <see cref="TestGroupSelection"/> instance changes
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> instance</param>
        protected void OnSelectedChanged(EventArgs e)
        {
            if (this.SelectedChanged != null)
            {
                this.SelectedChanged(this, e);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TestGroupSelection"/> class.
        /// </summary>
        public TestGroupSelection()
        {
            // The default constructor starts with ID -1, unselected and Found true, for loading.
            this.TestGroupID = -1;
            this.selected = false;
            this.Found = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TestGroupSelection"/> class.
        /// </summary>
        public TestGroupSelection(int testGroupID)
        {
            // Found stays false here and selected is set without firing the event.
            this.TestGroupID = testGroupID;
            this.selected = true;
        }

        private TestGroupSelection(int testGroupID, bool selected, bool found)
        {
            this.TestGroupID = testGroupID;
            // Goes through the property, but no handler can be attached yet during construction,
            // so nothing fires.
            this.Selected = selected;
            this.Found = found;
        }

        /// <summary>
        /// Reads data from the <see cref="BinaryReader"/>
        /// </summary>
        /// <param name="reader">The <see cref="BinaryReader"/> to read from</param>
        public void Read(ProjectReader reader)
        {
            // Version is read but unused; the layout is a short version, an int ID and one bool.
            short DataFileVersion = reader.ReadInt16();
            this.TestGroupID = reader.ReadInt32();
            // Writes the field directly, so loading never raises SelectedChanged.
            this.selected = reader.ReadBoolean();
        }

        /// <summary>
        /// Writes data to the <see cref="BinaryWriter"/>
        /// </summary>
        /// <param name="writer">The <see cref="BinaryWriter"/> to write to</param>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(this.TestGroupID);
            writer.Write(this.selected);

            // 2 + 4 + 1 = 7 bytes, assuming the writer stores a bool as one byte.
            return sizeof(short) + sizeof(int) + sizeof(bool);
        }

        #region IXmlReader Members

        /// <summary>
        /// Imports XML data read by a DiagML reader (DBReader) into this class.
        /// </summary>
        /// <param name="Reader">The DiagML reader (DBReader) to read from.</param>
        /// <param name="NodeName">The Xml tag being processed.</param>
        /// <returns>True if the 'NodeName' was handled by this method, 
        /// or False if 'NodeName' was not handled and should be handled generically.</returns>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ID"))
            {
                this.TestGroupID = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Selected"))
            {
                // Like the binary read, this bypasses the event.
                this.selected = reader.ReadBooleanNodeValue(NodeName);
            }
            else
            {
                return false;
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Writes the test group selection to its XML representation
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> being used to write to the XML file</param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TestGroupSelection");

            writer.WriteElementString("ID", this.TestGroupID.ToString());
            // bool.ToString gives "True" or "False".
            writer.WriteElementString("Selected", this.selected.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns a copy of this instance
        /// </summary>
        /// <returns>A <see cref="TestGroupSelection"/> instance</returns>
        public TestGroupSelection Clone()
        {
            // Found is carried over, but event subscribers are not.
            return new TestGroupSelection(this.TestGroupID, this.Selected, this.Found);
        }
    }
}
