/*
 * Records one redline entry against a design, an item, an item's attribute or an item's port. Each
 * entry keeps the entity's ID and display name, an optional child ID and name, old and new values,
 * a technician number, a source, a comment and a timestamp. Each source-specific constructor reads
 * the current value for the requested value type from the model object into OldValue. The
 * item-based constructors first run InitializeItem, which runs Initialize and then fills the
 * entity fields. A separate constructor takes every field directly to rebuild redlines from parsed
 * data. WriteXml serialises one entry, and RedlineItemCollection calls it for each item in its
 * list.
 */
using System;
using System.Linq;
using System.Text;
using EVRALIX.Project.Types;
using EVRALIX.Project.Design;
using System.Diagnostics.CodeAnalysis;

namespace EVRALIX.Redlining
{
    public class RedlineItem
    {
        /// <summary>
        /// Used only by WriteXml: a 24-hour clock to whole seconds, with no time zone or fractional
        /// part, so sub-second precision is lost in the XML.
        /// </summary>
        private static readonly string dateformat = "yyyy-MM-dd HH:mm:ss";

        #region Serve Property

        public RedlineEntityType EntityType { get; private set; }
        public RedlineValueType ValueType { get; private set; }

        public string EntityID { get; private set; } = String.Empty;
        public string EntityName { get; private set; } = String.Empty;

        /// <summary>
        /// Only used for attribute and port redlines
        /// </summary>
        public string ChildID { get; set; } = String.Empty;
        public string ChildName { get; set; } = String.Empty;

        /// <summary>
        /// OldValue holds the value read from the model when the redline is built; the
        /// source-specific constructors leave it null for value types they don't handle.
        /// </summary>
        public string OldValue { get; set; }
        public string NewValue { get; set; }

        /// <summary>
        /// Set to 0 by the design constructor; the item-based constructors don't assign it, so it
        /// also stays 0 unless set afterwards.
        /// </summary>
        public int TechID { get; set; }

        public string Comment{ get; set; }

        /// <summary>
        /// Only the parse constructor keeps this default instance; every other constructor replaces
        /// it with the source argument.
        /// </summary>
        public RedlineSource Source { get; set; } = new RedlineSource();


        /// <summary>
        /// Local time from DateTime.Now; every constructor except the parse one resets it at
        /// construction.
        /// </summary>
        public DateTime TimeStamp { get; set; } = DateTime.Now;
        #endregion
        #region cTor
        /// <summary>
        /// Builds a redline against the design header: EntityID and EntityName both take the title,
        /// and OldValue is copied from whichever DesignComments field the value type names.
        /// NewValue starts empty here, unlike in the item constructor.
        /// </summary>
        public RedlineItem(DesignComments comments, RedlineValueType valueType, RedlineSource source)
        {
            // EntityType & ValueType
            EntityType = RedlineEntityType.Design;
            ValueType = valueType;

            // Entityname
            EntityID = comments.Title;
            EntityName = comments.Title;

            ChildID = String.Empty;
            ChildName = String.Empty;

            // OldValue
            if ( valueType == RedlineValueType.DiagnosticDesignTitle)
            {
                OldValue = comments.Title;
            }
            else if (valueType == RedlineValueType.DiagnosticDesignRevision)
            {
                OldValue = comments.Revision;
            }
            else if (valueType == RedlineValueType.DiagnosticDesignStatus)
            {
                OldValue = comments.Status;
            }
            else if (valueType == RedlineValueType.DiagnosticDesignContact)
            {
                OldValue = comments.Contact;
            }
            else if (valueType == RedlineValueType.DiagnosticDesignDescription)
            {
                OldValue = comments.Description;
            }

            // NewValue
            NewValue = String.Empty;

            // TechID
            TechID = 0;

            // Source
            Source = source;

            // TimeStamp
            TimeStamp = DateTime.Now;

            // Comment
            Comment = String.Empty;
        }

        /// <summary>
        /// Builds a redline against one of an item's own properties. After InitializeItem fills the
        /// entity fields, the branch matching valueType reads the current value. The
        /// appearance-based branches leave OldValue null when the appearance or symbol is missing,
        /// and ObjectReference always records an empty string.
        /// </summary>
        public RedlineItem(Item item, RedlineValueType valueType, RedlineSource source)
        {
            InitializeItem(item, valueType, source);

            ChildID = String.Empty;
            ChildName = String.Empty;

            // OldValue
            if ( valueType == RedlineValueType.ObjectName)
            {
                OldValue = item.Name;
            }
            else if(valueType == RedlineValueType.ObjectReference)
            {
                OldValue = String.Empty;
            }
            else if(valueType == RedlineValueType.ObjectDescription)
            {
                OldValue = item.Description;
            }
            else if (valueType == RedlineValueType.ObjectFailureRate)
            {
                OldValue = item.FailureRate.ToString();
            }
            else if (valueType == RedlineValueType.ObjectSize)
            {
                if (item.Appearance?.Symbol != null)
                {
                    // Packs both dimensions into one string, e.g. width 40 and height 20 give
                    // "Width: 40;Height 20".
                    OldValue = $"Width: {item.Appearance.Symbol.Width};Height {item.Appearance.Symbol.Height}";
                }
            }
            else if (valueType == RedlineValueType.ObjectColor )
            {
                if (item.Appearance?.Symbol != null)
                {
                    // The cast to uint writes the colour as an unsigned decimal number rather than
                    // in its own type's text form.
                    OldValue = ((uint)item.Appearance.Symbol.Color).ToString();
                }
            }
            else if ( valueType == RedlineValueType.ObjectSymbolName)
            {
                if (item.Appearance != null)
                {
                    // Each null-conditional step falls back to an empty string if the symbol or
                    // its definition is absent.
                    OldValue = item.Appearance?.Symbol?.Symbol?.Name ?? String.Empty;
                }
            }
            else if ( valueType == RedlineValueType.ObjectSymbolDefaultViewName)
            {
                if (item.Appearance != null)
                {
                    OldValue = item.Appearance?.Symbol?.DefaultViewName ?? String.Empty;
                }
            }
            else if ( valueType == RedlineValueType.ObjectTextJustification )
            {
                if (item.Appearance != null)
                {
                    OldValue = item.Appearance.TextFormat.Justification.ToString();
                }
            }
            else if (valueType == RedlineValueType.ObjectTextVAlignment)
            {
                if (item.Appearance != null)
                {
                    OldValue = item.Appearance.TextFormat.VAlignment.ToString();
                }
            }
            else if ( valueType == RedlineValueType.ObjectTextRotation)
            {
                if (item.Appearance != null)
                {
                    OldValue = item.Appearance.TextFormat.TextRotate.ToString();
                }
            }

            // NewValue
            NewValue = OldValue;

            // Source
            Source = source;

            // TimeStamp
            TimeStamp = DateTime.Now;

            // Comment
            Comment = String.Empty;
        }

        /// <summary>
        /// Sets OldValue from an appearance according to the numeric band of the value type. Only
        /// values 220 through 300 pass the first check: below 230 reads the placement, 230 to 239
        /// reads the symbol, and 240 to 300 assign nothing. Each missing link writes an ERROR
        /// message into OldValue instead of throwing.
        /// </summary>
        private void InitializeObjectAppearance(ObjectAppearance appearance, RedlineValueType valueType)
        { 

            if ((int)valueType < 220 || (int)valueType >= 301)
            {
                OldValue = "ERROR:  Internal Error - Incorrect Value Type.";
                return;
            }
            if (appearance == null)
            {
                OldValue = "ERROR:  Object appearance not found.";
                return;
            }

            if ((int)valueType < 230)
            {
                var placement = appearance.Placement;

                if (placement == null)
                {
                    OldValue = "ERROR:  Object placement not found.";
                    return;
                }

                if (valueType == RedlineValueType.ObjectPosition)
                {
                    // Position is written as "X, Y", e.g. "120, 45".
                    OldValue = $"{placement.X}, {placement.Y}";
                    return;
                }
            }
            else if ((int)valueType < 240)
            {
                var symbol = appearance.Symbol;

                if (symbol == null)
                {
                    OldValue = "ERROR:  Object symbol not found.";
                    return;
                }

                if (valueType == RedlineValueType.ObjectSymbolName)
                {
                    var sym = symbol.Symbol;

                    if (sym == null)
                    {
                        OldValue = "ERROR:  Object symbol not found.";
                        return;
                    }
                    OldValue = sym.Name;
                    return;
                }
                else if (valueType == RedlineValueType.ObjectSymbolDefaultViewName)
                {
                    OldValue = symbol.DefaultViewName;
                    return;
                }
            }
        }

        /// <summary>
        /// Builds an attribute-value redline; the attribute's template name serves as both ChildID
        /// and ChildName, or an empty string when the template is null.
        /// </summary>
        public RedlineItem(Item item, Attr attribute, RedlineSource source)
        {
            InitializeItem(item, RedlineValueType.ObjectAttributeValue, source);
            var attributeName = attribute.Template?.Name ?? String.Empty;
            ChildName = attributeName;
            this.ChildID = attributeName;

        }
        /// <summary>
        /// Builds a port redline: the port's ID text and its name become the child fields, and
        /// OldValue is read only for the port name and port type value types.
        /// </summary>
        public RedlineItem(Item item, Port port, RedlineValueType valueType, RedlineSource source)
        {
            InitializeItem(item, valueType, source);
            ChildID = port.ID.ToString();
            ChildName = port.Name;
            if( valueType == RedlineValueType.ObjectPortName)
            {
                OldValue = port.Name;
                return;
            }
            if(valueType == RedlineValueType.ObjectPortType)
            {
                OldValue = port.PortType.ToString();
                return;
            }
            return;

        }

        /// <summary>
        /// MemberNotNull tells the compiler's nullable analysis that EntityID and EntityName are
        /// set after this call. The name is qualified by the item's context when there is one, e.g.
        /// context "PSU" and name "R1" give "PSU:R1"; a null, empty or whitespace context leaves
        /// just the name.
        /// </summary>
        [MemberNotNull(nameof(EntityID), nameof(EntityName))]
        private void InitializeItem(Item item, RedlineValueType valueType, RedlineSource source)
        {
            Initialize(valueType, source);
            this.EntityType = RedlineEntityType.Item;

            EntityID = item.Hier_Ext_ID;

            var context = item.GetContext();
            if (String.IsNullOrWhiteSpace(context))
            {
                this.EntityName = item.Name;
            }
            else
            {
                this.EntityName = context + ":"+ item.Name;
            }
        }

        /// <summary>
        /// Shared setup for the item-based constructors, run first by InitializeItem; it copies
        /// OldValue as it stands at the moment of the call into NewValue and stamps the current
        /// local time.
        /// </summary>
        private void Initialize(RedlineValueType valueType, RedlineSource source)
        {
            NewValue = OldValue;
            ValueType = valueType;
            Source = source;
            TimeStamp = DateTime.Now;
            Comment = String.Empty;
        }

        #endregion
        #region Parse Constructor
        /// <summary>
        /// For Parsing
        /// </summary>
        public RedlineItem(RedlineEntityType entityType, RedlineValueType valueType,
            string entityID, string entityName,
            string childID, string childName,
            string oldValue, string newValue,
            int techID, DateTime timeStamp, string Comment)
        {
            // Assigns every field verbatim, with no checks; Source is not a parameter, so it keeps
            // its default instance.
            EntityType = entityType;
            ValueType = valueType;
            EntityID = entityID;
            EntityName = entityName;
            ChildID = childID;
            ChildName = childName;
            OldValue = oldValue;
            NewValue = newValue;
            TechID = techID;
            TimeStamp = timeStamp;
            this.Comment = Comment;
        }
        #endregion
        /// <summary>
        /// Appends this redline as an XML element, indented by level spaces. NewValue and Comment
        /// are XML-escaped, other values are written unescaped, and EntityName, ChildName and
        /// OldValue are not written at all.
        /// </summary>
        public void WriteXml( StringBuilder Xml, int level)
        {
            Xml.Append(new String(' ', level));
            // Only the opening and closing tags end with CRLF; the child elements are appended
            // without line breaks, each prefixed by the indent.
            Xml.Append($"<RedlineItem>\r\n");
            Xml.Append(new String(' ', level));
            Xml.Append($" <EntityType>{ EntityType.ToString()}</EntityType>");
            Xml.Append(new String(' ', level));
            Xml.Append($" <ValueType>{ValueType.ToString()}</ValueType>");
            Xml.Append(new String(' ', level));
            Xml.Append($" <EntityID>{EntityID}</EntityID>");
            // ChildID is emitted only when it has non-whitespace text, so design and item-property
            // redlines omit it.
            if (!String.IsNullOrWhiteSpace(ChildID))
            {
                Xml.Append(new String(' ', level));
                Xml.Append($" <ChildID>{ChildID}</ChildID>");
            }
            Xml.Append(new String(' ', level));
            Xml.Append($" <NewValue>{System.Security.SecurityElement.Escape(NewValue)}</NewValue>");
            Xml.Append(new String(' ', level));
            // TechID is always written, as 0 when it was never set.
            Xml.Append($" <TechID>{TechID}</TechID>");
            Xml.Append(new String(' ', level));
            Xml.Append($" <TimeStamp>{TimeStamp.ToString(dateformat)}</TimeStamp>");
            // Comment is omitted when null, empty or whitespace, which is how every non-parse
            // constructor leaves it.
            if (!String.IsNullOrWhiteSpace(Comment))
            {
                Xml.Append(new String(' ', level));
                Xml.Append($" <Comment>{System.Security.SecurityElement.Escape(Comment)}</Comment>");
            }
            Xml.Append(new String(' ', level));
            Xml.Append($"</RedlineItem>\r\n");
        }
    }
}
