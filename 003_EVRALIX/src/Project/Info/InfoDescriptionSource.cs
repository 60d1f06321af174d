/*
 * Holds a source kind and a name for the info box and carries them through three forms: the binary
 * project stream via Read and Write, XML export via WriteXml, and XML import through the explicit
 * IXmlReader.Import. Setting either property through its setter marks the object dirty and then
 * raises PropertyChanged with the old and new value. The deserializers assign the fields directly,
 * so loading raises no events and does not touch the dirty flag. Dispose detaches every subscriber
 * from both events.
 */
using EVRALIX.Events;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Xml;

namespace EVRALIX.Project.Info
{
    /// <summary>
    /// Represents the source of data for the info box
    /// </summary>
    public class InfoDescriptionSource : IDSISerializer, IXmlReader, IDisposable
    {
        /// <summary>
        /// Version tag that Write emits first; Read consumes the matching two bytes but ignores the
        /// value.
        /// </summary>
        private static readonly Int16 FILEVER = 100;

        #region Events and Event handlers
        #region UpdateStateChanged
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion UpdateStateChanged

        #region PropertyChanged
        public event PropertyChangedHandler PropertyChanged ;

        private void OnPropertyChanged(PropertyChangedArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
        #endregion PropertyChanged
        #endregion Events and Event handlers

        #region Members

        #region SourceType
        private SourceType sourceType ;

        public SourceType SourceType
        {
            get { return sourceType ; }
            set
            {
                if(sourceType != value)
                {
                    // The args are built before the assignment so they capture the old value;
                    // changing from A to B records old A and new B.
                    PropertyChangedArgs args = new PropertyChangedArgs("SourceType", sourceType, value);
                    sourceType = value ;
                    // The dirty flag is set before PropertyChanged fires, so handlers already see
                    // UpdateRequired as true.
                    UpdateRequired = true ;

                    OnPropertyChanged(args);
                }
            }
        }
        #endregion SourceType

        #region Name
        private string name = string.Empty ;

        public string Name
        {
            get { return name ; }
            set
            {
                if(name != value)
                {
                    PropertyChangedArgs args = new PropertyChangedArgs("Name", name, value);
                    name = value ;
                    UpdateRequired = true ;

                    OnPropertyChanged(args);
                }
            }
        }
        #endregion Name

        #region updateRequired
        private bool updateRequired ;
		
        public bool UpdateRequired
        {
            get { return updateRequired ; }
            set
            {
                // Only a real change raises UpdateStateChanged; setting true twice fires the event
                // once.
                if(updateRequired != value)
                {
                    updateRequired = value ;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }
        #endregion updateRequired

        /// <summary>
        /// Mark the object as Updated
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Assigns the field rather than the property, so marking the object saved raises no
            // UpdateStateChanged.
            updateRequired = false ;
        }
        #endregion Members

        #region Object Implementation
        public InfoDescriptionSource()
        {
        }

        public InfoDescriptionSource(SourceType sourceType)
        {
            // Assigns the field, not the property, so construction neither marks the object dirty
            // nor raises events.
            this.sourceType = sourceType;
        }
        #endregion Object Implementation

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void Dispose(bool disposing)
        {
            if(disposing)
            {
                // Remove all the event handlers.
                if (UpdateStateChanged != null)
                {
                    // The loop runs over a snapshot array of the subscribers, so removing each one
                    // inside it does not disturb the enumeration.
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList())
					{
						UpdateStateChanged -= d;
					}
                }
                if (PropertyChanged != null)
                {
                    foreach (PropertyChangedHandler d in (PropertyChanged.GetInvocationList()))
					{
						PropertyChanged -= d;
					}
                }
            }
        }
        #endregion IDisposable Members

        #region Methods
		#region IDSIXmlReader in place.
		/// <summary>
		/// This method reads the xml via the MlReader 
		/// depending on the name of the node
		/// </summary>
		/// <param name="reader">Reader object, containing the Xml data</param>
		/// <param name="NodeName">Node name, to see what action to take</param>
		/// <returns>Whether the item was managed or not</returns>
		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			// Node names are matched with case-sensitive ordinal Equals; any other name returns
			// false to report the node as not handled.
			if(NodeName.Equals("SourceType"))
			{
				// A missing text value becomes the empty string before parsing, so the parser
				// never receives null.
				sourceType = SourceTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
			}
			else if(NodeName.Equals("Name"))
			{
				name = reader.ReadTextNodeValue(NodeName) ?? string.Empty ;
			}
			else
			{
				return false ;
			}

			return true ;
		}
		#endregion IDSIXmlReader in place.

		#region WriteXml
		public void WriteXml(XmlWriter writer)
		{
			// The two children are wrapped in a Source element, while Import matches only the
			// child names SourceType and Name.
			writer.WriteStartElement("Source");
			writer.WriteElementString("SourceType", sourceType.ToXmlString());
			writer.WriteElementString("Name", name);
			writer.WriteEndElement();
		}
		#endregion WriteXml

		#region Read/Write Methods
        #region Read
        public void Read(ProjectReader reader)
        {
            // The fields must be read in the exact order Write emits them: the version, which is
            // discarded, then the one-byte source type, then the name string.
            _ = reader.ReadInt16();

            sourceType = (SourceType)reader.ReadByte();
            name = reader.ReadString();
        }
		#endregion Read

		#region Write
		public int Write(ProjectWriter writer)
		{
			int nBytes = 0;

			writer.Write(FILEVER);
			writer.Write((byte)sourceType);

            nBytes += writer.WriteString(name);

			// 3 counts the two-byte version and the one-byte source type; nBytes adds what
			// WriteString reports for the name.
			return 3 + nBytes ;
		}
		#endregion Write
		#endregion Read/Write Methods

        public override string ToString()
        {
            return $"{sourceType.ToXmlString()}: {name}";
        }
        #endregion Methods
    }
}
