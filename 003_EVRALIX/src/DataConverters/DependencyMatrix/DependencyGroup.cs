using EVRALIX.Collections;
using EVRALIX.Enums;
using EVRALIX.Xml;
using System;
using System.Linq;
using System.Reflection;
using System.Text;

namespace EVRALIX.DataConverters.DependencyMatrix
{
    /// <summary>
    /// Enum text comes from StringValue and DisplayValue attributes on each member, read by
    /// reflection.
    /// </summary>
    public static class BackGroundColorTypeExtensions
    {
        /// <summary>
        /// Converts the enumeration to an XML formatted string.
        /// </summary>
        /// <param name="val">The enum instance being extended.</param>
        /// <returns>An XML formatted string.  If not found an empty string is returned.</returns>
        public static string ToXmlString(this BackGroundColorType val)
        {
            // GetField gets null for a value that matches no named member, such as a cast number,
            // so an empty string is returned.
            FieldInfo? field = val.GetType().GetField(val.ToString());
            if (field == null)
                return string.Empty;

            StringValueAttribute[] attributes = (StringValueAttribute[])field.GetCustomAttributes(typeof(StringValueAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;

            return attributes[0].StringValue;
        }

        /// <summary>
        /// Converts the enumeration to a formated display string.
        /// </summary>
        /// <param name="val">The enum instance being extended.</param>
        /// <returns>An display formatted string.  If not found an empty string is returned.</returns>
        public static string ToDisplayString(this BackGroundColorType val)
        {
            FieldInfo? field = val.GetType().GetField(val.ToString());
            if (field == null)
                return string.Empty;

            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])field.GetCustomAttributes(typeof(DisplayValueAttribute), false);
            if (attributes.Length == 0)
                return string.Empty;

            return attributes[0].DisplayValue;
        }
    }

    /// <summary>
    /// Provides extended methods for the BackGroundColorType enumeration.
    /// </summary>
    public class BackGroundColorTypeClass
    {
        /// <summary>
        /// Comparison is exact and case-sensitive against each member's StringValue text.
        /// </summary>
        public static bool TryParseString(string s, out BackGroundColorType result)
        {
            var values = Enum.GetValues(typeof(BackGroundColorType));

            foreach (BackGroundColorType value in values)
            {
                // A member without a StringValue attribute yields an empty string, so an empty
                // input would match the first such member.
                if (value.ToXmlString().Equals(s))
                {
                    result = value;
                    return true;
                }
            }

            // On failure the result falls back to NoIndication and false is returned.
            result = BackGroundColorType.NoIndication;
            return false;
        }
    }

    /// <summary>
    /// Specifies a named group of dependency items.
    /// </summary>
    public class DependencyGroup : IXmlReader
    {
        private int _id = 0;

        /// <summary>
        /// Gets or sets the ID for the item.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set
            {
                if (_id == value)
                    return;

                _id = value;
                UpdateRequired = true;
            }
        }

        private string _name = string.Empty;

        /// <summary>
        /// Gets or sets the 'Name' property.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;

                _name = value;
                UpdateRequired = true;
            }
        }

        private string _description = string.Empty;

        /// <summary>
        /// Gets or sets the Description of the group.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                    return;

                _description = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Gets a <see cref="SortedIntList"/> that contains a list of Item IDs
        /// that belong to this group.
        /// </summary>
        public SortedIntList ItemIDs { get; private set; } = new SortedIntList();

        /// <summary>
        /// Occurs when the `UpdateRequired` property changes.
        /// </summary>
        public event EventHandler? UpdateStateChanged;

        /// <summary>
        /// Raises the `UpdateStateChanged` event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Gets or sets a boolean value indicating that this DependencyGroup requires
        /// that the UI be updated.
        /// </summary>
        public bool UpdateRequired
        {
            get { return updateRequired; }
            set
            {
                // Unlike TemplateChoice, the event fires only when the flag actually changes.
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }
        private bool updateRequired = false;

        /// <summary>
        /// Resets the `UpdateRequired` flag.
        /// </summary>
        public void ResetUpdateRequired()
        {
            // Clears the flag without raising UpdateStateChanged.
            updateRequired = false;
        }

        #region IXmlReader

        /// <summary>
        /// Imports data using the specified XmlReader
        /// </summary>
        /// <param name="reader">The XmlReader that specifies the XML value</param>
        /// <param name="NodeName">The name of the node being examined</param>
        /// <returns>
        /// true if the data was imported; false is not
        /// </returns>
        public bool Import(MlReader reader, string NodeName)
        {
            // Import sets the backing fields directly, so loading does not raise UpdateRequired.
            if (NodeName.Equals("ID"))
                _id = reader.ReadIntNodeValue(NodeName);

            else if (NodeName.Equals("Name"))
                _name = reader.ReadTextNodeValue(NodeName) ?? string.Empty; 

            else if (NodeName.Equals("Description"))
                _description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;

            else if (NodeName.Equals("ItemIDs"))
            {
                // Empty or non-numeric entries fail int.TryParse and are skipped, for example
                // "3,,x,7" adds 3 and 7; values add to IDs already held.
                string[] values = (reader.ReadTextNodeValue(NodeName) ?? string.Empty).Split(new char[] { ',' });
                foreach (string data in values)
                {
                    if (int.TryParse(data, out int id))
                        ItemIDs.Add(id);
                }
            }

            else
                return false;

            return true;
        }

        /// <summary>
        /// Writes the data members of this instance to the XmlWriter.
        /// </summary>
        /// <param name="writer">The <see cref="XmlWriter"/> used to 
        /// store the XML formatted output.</param>
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("DependencyGroup");

            writer.WriteElementString("ID", _id.ToString());
            writer.WriteElementString("Name", _name);

            // Description is written only when it holds non-whitespace text; on reading, an absent
            // element keeps the current value.
            if (string.IsNullOrWhiteSpace(_description) == false)
                writer.WriteElementString("Description", _description);

            // Capacity allows about six characters per ID, comma included, as a sizing guess only.
            StringBuilder s = new StringBuilder(ItemIDs.Count * 6);
            foreach (var i in ItemIDs)
            {
                if (s.Length > 0)
                    s.Append(",");
                s.Append(i.ToString());
            }
            // With no IDs the element is left out entirely, and Import then adds nothing.
            if (s.Length > 0)
                writer.WriteElementString("ItemIDs", s.ToString());

            writer.WriteEndElement();

        }

        #endregion IXmlReader
    }
}
