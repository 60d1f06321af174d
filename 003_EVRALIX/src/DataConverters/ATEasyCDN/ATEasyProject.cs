/*
 * Keeps a project's name and description, tracks whether they changed since the last full read or
 * write, and converts them to and from XML. The property setters act only on a real change: they
 * set UpdateRequired and raise change events, and UpdateRequired raises its own event only when
 * its value flips. WriteXml emits the values as child elements, while Import assigns the fields
 * directly, so reading raises no events and leaves the modified flag as it was. Update copies
 * another project's values through the setters.
 */
using System;
using System.Linq;

using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.DataConverters.ATEasyCDN
{
    public class ATEasyProject : IDisposable, IXmlReader
    {
        #region Event Declarations
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            EventHandler handler = UpdateStateChanged;
            handler?.Invoke(this, e);
        }
        #endregion
        public event EventHandler ProjectNameChanged;
        private void OnProjectNameChanged(EventArgs e)
        {
            EventHandler handler = ProjectNameChanged;
            handler?.Invoke(this, e);
        }
        #region Public Properties

        private string name = string.Empty;
        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    // The flag is set before ProjectNameChanged fires, so its handlers already see
                    // the project as modified.
                    this.UpdateRequired = true;
                    OnProjectNameChanged(EventArgs.Empty);
                }
            }
        }

        private string description = string.Empty;
        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    this.UpdateRequired = true;
                }
            }
        }

        private bool updateRequired = false;
        /// <summary>
        /// Gets and sets a value indicating whether the project has been modified since it has been fully read from or written to a file.
        /// </summary>
        public bool UpdateRequired
        {
            get { return this.updateRequired; }
            set
            {
                if (this.updateRequired != value)
                {
                    this.updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Writes the field rather than the property, so clearing the flag here raises no
        /// UpdateStateChanged event, unlike assigning UpdateRequired = false.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }
        #endregion
        public ATEasyProject()
        {
        }

        #region IDisposable Interface implementation

        /// <summary>
        /// Implementation of the IDisposable pattern.  It is a simple implementation since this class is just a data store.
        /// </summary>
        /// <param name="disposing">The disposing flag, if true then dispose all managed resources.</param>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clean up all delegates linked to the event pointer to avoid memory leaks
                if (this.UpdateStateChanged != null)
                {
                    // GetInvocationList returns a separate array of delegates, so unsubscribing
                    // inside the loop does not alter what is being iterated; after the loop the
                    // event is null.
                    foreach (EventHandler d in this.UpdateStateChanged!.GetInvocationList().Cast<EventHandler>())
                    {
                        UpdateStateChanged -= d;
                    }
                }
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion


        #region Overrides

        public override string ToString()
        {
            return string.Format("DataConverter: {0}", this.name);
        }

        #endregion
        #region IXmlWriter Interface Implentation
        public void WriteXml(XmlWriter writer)
        {
            // The child element names match the ones Import recognises, so written output can be
            // read back into the same fields.
            writer.WriteStartElement("ATEasyProject");
            writer.WriteElementString("Name", this.name);
            writer.WriteElementString("Description", this.description);
            writer.WriteEndElement();
        }
        #endregion
        #region IXmlReader Interface Implentation
        /// <summary>
        /// Returns true only for the node names "Name" and "Description", matched case-sensitively,
        /// and false for any other, leaving unknown nodes to the caller. A null text value is
        /// stored as an empty string.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Name"))
            {
                this.name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Description"))
            {
                this.description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
                return false;
            return true;
        }
        #endregion

        public void Update(ATEasyProject project)
        {
            // A null source leaves this project unchanged.
            if (project == null)
                return;
            Description = project.Description;
            // If only the description differs, UpdateRequired becomes true and no name event
            // fires. When the name does change, its handlers already see the new description.
            Name = project.Name;  // Name changed performed last.
        }
    }
}
