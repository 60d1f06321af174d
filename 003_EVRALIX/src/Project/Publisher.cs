using System;
using System.Linq;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project
{
    public sealed class Publisher : IDSISerializer, IXmlReader, IDisposable
    {
        #region Events

        [field: NonSerialized]
        public event EventHandler ?UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }
        #endregion

        #region Attributes

        private string name = string.Empty;
        private Logo logo = new ();
        private string address = string.Empty;
        private string supportContact = string.Empty;
        private bool updateRequired;
        private static readonly short FILEVER = 100;
        #endregion

        public string Name
        {
            get => name;
            set
            {
                if (name != value)
                {
                    name = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary> Logo of the publisher, like the one appearing on the package </summary>
        public  Logo Logo
        {
            get => logo;
            set
            {
                if (logo != value)
                {
                    if (logo != null)
                    {
                        logo.UpdateStateChanged -= Logo_UpdateStateChanged;
                    }

                    logo = value;
                    UpdateRequired = true;

                    if (logo != null)
                    {
                        logo.UpdateStateChanged += Logo_UpdateStateChanged;
                    }
                }
            }
        }

        /// <summary> Physical mailing address of the group publishing the package </summary>
        public string Address
        {
            get => address;
            set
            {
                if (address != value)
                {
                    address = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary> Person to perform use questions from the dataset users </summary>
        public string SupportContact
        {
            get => supportContact;
            set
            {
                if (supportContact != value)
                {
                    supportContact = value;
                    UpdateRequired = true;
                }
            }
        }

        #region Update Functions

        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged, and resets the logo's flag as well.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            logo.ResetUpdateRequired();
        }
        #endregion

        /// <summary> Class for EVRALIX Publisher </summary>
        public Publisher()
        {
            Initialize();
        }

        /// <summary>
        /// Assigns fields directly, so no change notification is raised. The logo from the field
        /// initializer is replaced, and only this new one is subscribed.
        /// </summary>
        public void Initialize()
        {
            name = string.Empty;
            logo = new Logo();
            logo.UpdateStateChanged += Logo_UpdateStateChanged;
            address = string.Empty;
            supportContact = string.Empty;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler p in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= p;
                    }
                }

                // The publisher owns its logo and disposes it along with dropping its own
                // handlers.
                logo?.Dispose();
            }
        }

        #region IDSISerializer Members

        /// <summary> Reads the data off of the supplied <see cref="EVRALIX.Serialization.ProjectReader"/> to the instance of this class. </summary>
        /// <param name="reader"> The <see cref="EVRALIX.Serialization.ProjectReader"/> containing the data. </param>
        public void Read(ProjectReader reader)
        {
            // Fields are assigned directly, so a binary load does not mark the publisher changed.
            // The version number is read and ignored.
            _ = reader.ReadInt16();

            name = reader.ReadString();
            // Reads into the existing logo, so its subscription stays in place.
            reader.ReadClassData(logo);
            address = reader.ReadString();
            supportContact = reader.ReadString();
        }

        /// <summary> Writes the data to the supplied <see cref="EVRALIX.Serialization.ProjectWriter"/>. </summary>
        /// <param name="writer"> The <see cref="EVRALIX.Serialization.ProjectWriter"/> containing the data. </param>
        /// <returns> The size of the object when written. </returns>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int length = writer.WriteString(name);
            length += writer.WriteObject(logo);
            length += writer.WriteString(address);
            length += writer.WriteString(supportContact);

            // 2 covers the Int16 version; the rest is what the writer reports for the strings and
            // the logo.
            return 2 + length;
        }
        #endregion

        #region Public Methods

        /// <summary> Creats a string representation of this object. </summary>
        /// <returns> A string representation of this object. </returns>
        public override string ToString()
        {
            return "Publisher: " + Name;
        }

        /// <summary> Writes the object to the Xml file as the supplied node name. </summary>
        /// <param name="writer"> The writer pointing to the xml file. </param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("Publisher");
            writer.WriteElementString("Name", Name);
            // Name and Logo are always written; Address and SupportContact are left out when blank
            // or whitespace.
            logo.WriteXml(writer, "Logo");

            if (Address.Trim().Length > 0)
            {
                writer.WriteElementString("Address", Address);
            }

            if (SupportContact.Trim().Length > 0)
            {
                writer.WriteElementString("SupportContact", SupportContact);
            }

            writer.WriteEndElement();
        }
        #endregion

        #region IXmlReader Members

        /// <summary> Reads the data from the <see cref="EVRALIX.Xml.MlReader"/> to the Version Class. </summary>
        /// <param name="reader"> The <see cref="EVRALIX.Xml.MlReader"/>. </param>
        /// <returns> True if the data was read sucessfully; otherwise, False. </returns>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Returns false for node names this class does not handle so the caller can deal with
            // them. Fields are set directly, so an import does not mark the publisher changed.
            if (NodeName.Equals("Name"))
            {
                name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Logo"))
            {
                // The logo instance is replaced here, so the old one is unsubscribed first and the
                // new one subscribed, keeping logo changes flowing to this publisher.
                if (logo != null)
                {
                    logo.UpdateStateChanged -= Logo_UpdateStateChanged;
                }
                logo = reader.ReadClassData<Logo>(NodeName);
                logo.UpdateStateChanged += Logo_UpdateStateChanged;
            }
            else if (NodeName.Equals("Address"))
            {
                address = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("SupportContact"))
            {
                supportContact = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }

            return true;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Propagates only when the logo became dirty; a logo clearing its own flag leaves this
        /// publisher's flag alone.
        /// </summary>
        private void Logo_UpdateStateChanged(object? sender, EventArgs e)
        {
            if (logo.UpdateRequired)
            {
                UpdateRequired = true;
            }
        }
        #endregion
    }
}
