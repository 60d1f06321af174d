/*
 * Abstract base for description text sources that read themselves from XML and write themselves as
 * one element. WriteXml opens the element and calls WriteMembers. Subclasses override WriteMembers
 * and call the base first, so the TextType attribute is written before any child content.
 */
using System;
using System.Xml;
using EVRALIX.Xml;

namespace EVRALIX.Project.Text
{
    public abstract class TextControlDescription : IXmlReader
    {
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            EventHandler handler = UpdateStateChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public abstract TextSourceType TextSourceType { get; }


        protected bool updateRequired;
        public bool UpdateRequired
        {
            get
            { return updateRequired; }
            // Every assignment raises UpdateStateChanged, even when the value does not change.
            set
            {
                updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the flag silently, without raising the event.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
        }

        public abstract void FillTextControl(TXTextControl.TextControl textContol);

        /// <summary>
        /// The base class knows no child nodes, so it reports every node as unhandled.
        /// </summary>
        public virtual bool Import(MlReader reader, string NodeName)
        {
            return false;
        }

        public void WriteXml(XmlWriter writer, string nodeName)
        {
            writer.WriteStartElement(nodeName);
            WriteMembers(writer);
            writer.WriteEndElement();
        }

        public virtual void WriteMembers(XmlWriter writer)
        {
            writer.WriteAttributeString("TextType", this.TextSourceType.ToXmlString());
        }
    }
}
