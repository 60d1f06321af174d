using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Media
{
    /// <summary>
    /// Represents a medium resource used in a project, containing caption, file reference, and metadata.
    /// Implements serialization support and update notifications.
    /// </summary>
    public sealed class Medium : IDSISerializer,IXmlReader,IDisposable
    {
        // File version number for serialization
        private static readonly short FILEVER = 100;

        //~~~~~[ Fields ]~~~~~

        private string caption = String.Empty;
        private MimeType mimeType = MimeType.Unspecified;
        private string mediumFile = String.Empty;
        private string comment = String.Empty;
        private bool updateRequired = false;

        //~~~~~[ Events ]~~~~~
       
        /// <summary>
        /// Occurs when the update state of the medium changes.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        /// <summary>
        /// Raises the UpdateStateChanged event.
        /// </summary>
        /// <param name="e">Event data.</param>
        private void OnUpdateStateChanged(EventArgs e)
        {
            // With no subscribers this does nothing.
            this.UpdateStateChanged?.Invoke(this,e);
        }

        /// <summary>
        /// Gets or sets the caption of the medium.
        /// Marks the medium as requiring update when changed.
        /// </summary>
        public string Caption
        {
            get => caption;
            set
            {
                // Assigning an equal value leaves the update flag and listeners untouched.
                if (caption != value)
                {
                    this.caption = value;
                    this.UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the MIME type of the medium.
        /// Marks the medium as requiring update when changed.
        /// </summary>
        public MimeType MimeType
        {
            get => mimeType;
            set
            {
                if (mimeType != value)
                {
                    this.mimeType = value;
                    this.UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the file path of the medium.
        /// Marks the medium as requiring update when changed.
        /// </summary>
        public string MediumFile
        {
            get => mediumFile;
            set
            {
                if (mediumFile != value)
                {
                    this.mediumFile = value;
                    this.UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a comment associated with the medium.
        /// Marks the medium as requiring update when changed.
        /// </summary>
        public string Comment
        {
            get => comment;
            set
            {
                if (comment != value)
                {
                    this.comment = value;
                    this.UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the medium requires an update.
        /// Setting this property triggers the UpdateStateChanged event if the value changes.
        /// </summary>
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                if (updateRequired != value)
                {
                    this.updateRequired = value;
                    // The event fires only when the flag actually flips. Further edits while it is
                    // already true raise nothing.
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Resets the update-required flag to false.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // This writes the field directly, so no UpdateStateChanged event is raised on reset.
            this.updateRequired = false;            
        }

        //~~~~~[ Constructors ]~~~~~

        /// <summary>
        /// Constructs a new Medium instance and initializes default values.
        /// </summary>
        public Medium()
        {
            this.Initialize();
        }

        /// <summary>
        /// Initializes all medium properties to default values.
        /// </summary>
        public void Initialize()
        {
            // These fields are set directly, so re-initializing neither marks the medium as
            // changed nor notifies listeners.
            this.caption = String.Empty;
            this.mimeType = MimeType.Unspecified;
            this.mediumFile = String.Empty;
            this.comment = String.Empty;
            this.updateRequired = false;
        }

        /// <summary>
        /// Disposes the medium, unsubscribing all event handlers to avoid memory leaks.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the medium, unsubscribing all event handlers if disposing is true.
        /// </summary>
        /// <param name="disposing">True to unsubscribe all event handlers.</param>
        public void Dispose(bool disposing)
        {
            if (disposing && this.UpdateStateChanged != null)
            {
                // Each handler in the invocation list is removed one by one, so the event is left
                // with no subscribers.
                foreach (EventHandler handler in this.UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                {
                    this.UpdateStateChanged -= handler;
                }
            }
        }

        //~~~~~[ Serialization ]~~~~~

        /// <summary>
        /// Reads the Medium object from a project file stream.
        /// </summary>
        /// <param name="reader">Project reader stream.</param>
        public void Read(ProjectReader reader)
        {
            // The version short is read only to keep the stream aligned with what Write emits; its
            // value is discarded. Fields must be read in exactly the order Write writes them.
            reader.ReadInt16();
            caption = reader.ReadString();
            mimeType = (MimeType)reader.ReadByte();
            mediumFile = reader.ReadString();
            comment = reader.ReadString();
        }

        /// <summary>
        /// Writes the Medium object to a project file stream.
        /// </summary>
        /// <param name="writer">Project writer stream.</param>
        /// <returns>Total bytes written.</returns>
        public int Write(ProjectWriter writer)
        {
            int n = 0;
            // The write order here (version, caption, MIME type, file, comment) is the layout Read
            // expects, so both must change together.
            writer.Write(FILEVER);
            n += writer.WriteString(caption);
            // The MIME type is stored as a single byte, so only enum values from 0 to 255 survive
            // a round trip.
            writer.Write((Byte)mimeType);
            n += writer.WriteString(mediumFile);
            n += writer.WriteString(comment);
            // The 3 extra bytes are the two-byte version short and the one-byte MIME type, which
            // are written without being counted. With WriteString calls reporting 4, 10 and 0
            // bytes, the total is 3 + 14 = 17.
            return 3 + n;
        }

        /// <summary>
        /// Returns false for any node name it does not handle, so the caller can deal with that
        /// node itself. A missing text value becomes an empty string, so the fields never hold
        /// null.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Caption"))
            {
                caption = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("MimeType"))
            {
                // The XML form of the MIME type comes from ToXmlString on export and is parsed
                // back with MimeTypeClass.ParseString.
                mimeType = MimeTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("MediaFile"))
            {
                // The XML element is named "MediaFile", matching WriteXml, not the property name.
                mediumFile = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Comment"))
            {
                comment = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Exports the Medium object to an XML writer.
        /// </summary>
        /// <param name="writer">XML writer.</param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            //Begin Write
            writer.WriteStartElement("Medium");
            //Write values
            writer.WriteElementString("Caption", caption);
            writer.WriteElementString("MimeType", mimeType.ToXmlString());
            writer.WriteElementString("MediaFile", mediumFile);
            writer.WriteElementString("Comment", comment);
            //End write Medium info
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns a string representation of the medium, prioritizing caption, then comment, then file.
        /// </summary>
        /// <returns>String representation of the medium.</returns>
        public override string ToString()
        {
            // Fallback order is caption, then comment, then file. If all three are empty, only the
            // MIME type is shown.
            if (Caption.Length > 0)
            {
                return Caption;                
            }
            if (Comment.Length > 0)
            {
                return Comment;                
            }
            if (MediumFile.Length > 0)
            {
                return "File: " + MediumFile;
            }
            return "Unspecified " + MimeType.ToString();
        }         

        
    }
}
