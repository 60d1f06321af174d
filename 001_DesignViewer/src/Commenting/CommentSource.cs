/*
 * Records where a comment came from: a timestamp, who sent it, the location and the tool. Import
 * is called with a child node name and fills the field for that name. Each writer emits a Source
 * element. WriteXml writes only the values that are set, while WriteeXpressMLXml adds a batch GUID
 * and fills a blank From or Location from the RedlineOptions publisher settings.
 */
using EVRALIX.Xml;
using System.Xml;

namespace DesignViewer.Commenting
{
    public class CommentSource : IXmlReader
    {
        /// <summary>
        /// The Date and Time when the commend was exported from the source tool
        /// </summary>
        public DateTime DateTime
        { 
            // Starts as the moment the object was built, so a source whose DateTime node is
            // missing or unreadable keeps that time.
            get;
            set;
        } = DateTime.Now;

        /// <summary>
        /// Typically the person or organization that exported the comment
        /// </summary>
        public string From
        { 
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// Typically the site or company where the source tool was run from.
        /// </summary>
        public string Location
        { 
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// Defaults to the viewer's own name and assembly version; a Tool node read by Import
        /// replaces it unless it reads as null.
        /// </summary>
        public CommentTool Tool
        { 
            get;
            set;
        } = new CommentTool("eXpress Design Viewer", HelpResources.AboutDesignViewer.AssemblyVersion);


        public CommentSource() { }

        /// <summary>
        /// Handles the four known child names and returns true. For any other name it returns false
        /// and reads nothing. A null text value sets From or Location to an empty string.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("DateTime"))
            {
                if (DateTime.TryParse(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out DateTime parsedVal))
                    DateTime = parsedVal;
            }
            else if (NodeName.Equals("From"))
                From = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Location"))
                Location = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("Tool"))
            {
                CommentTool? tool = reader.ReadClassData<CommentTool>(NodeName);
                if (tool != null)
                    Tool = tool;
            }
            else 
                return false;

            return true;
        }

        /// <summary>
        /// Write the source information out to an XmlWriter.
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Source");

            // Date and time are formatted separately and joined with a T. Blank From and Location
            // elements are left out below.
            writer.WriteElementString("DateTime", $"{DateTime:yyyy-MM-dd}T{DateTime:HH:mm:ss}");
            if (!string.IsNullOrWhiteSpace(From))
                writer.WriteElementString("From", From);
            if (!string.IsNullOrWhiteSpace(Location))
                writer.WriteElementString("Location", Location);

            // Tool is written even when its name and version are blank, and then appears as an
            // empty Tool element.
            Tool.WriteXml(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Unlike WriteXml, this writes every child. The batch GUID comes first, then the date in
        /// the sortable "s" form yyyy-MM-ddTHH:mm:ss, then From and Location, which fall back to
        /// publisher defaults when blank.
        /// </summary>
        public void WriteeXpressMLXml(XmlWriter writer, Guid globalBatchID)
        {
            writer.WriteStartElement("Source");

            writer.WriteElementString("Global_Batch_ID", globalBatchID.ToString());

            string dateTimeString = string.Format("{0:s}", DateTime);
            writer.WriteElementString("DateTime", dateTimeString);

            if (string.IsNullOrWhiteSpace(From))
                writer.WriteElementString("From", BuildFromFromString());
            else
                writer.WriteElementString("From", From);

            if (string.IsNullOrWhiteSpace(Location))
                writer.WriteElementString("Location", RedlineOptions.PublisherLocation);
            else
                writer.WriteElementString("Location", Location);

            Tool.WriteXml(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Joins the non-blank publisher name, description and contact, each with a label, and puts
        /// a line break only between parts. Example: a name and a contact with no description give
        /// "Name: " plus the name, a newline, then "Contact: " plus the contact. With all three
        /// blank it returns an empty string.
        /// </summary>
        private static string BuildFromFromString()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

            if (!string.IsNullOrWhiteSpace(RedlineOptions.PublisherName))
                stringBuilder.Append("Name: " + RedlineOptions.PublisherName);
            if (!string.IsNullOrWhiteSpace(RedlineOptions.PublisherDescription))
            {
                if (stringBuilder.Length > 0)
                    stringBuilder.AppendLine();
                stringBuilder.Append("Desc: " + RedlineOptions.PublisherDescription);
            }
            if (!string.IsNullOrWhiteSpace(RedlineOptions.PublisherContact))
            {
                if (stringBuilder.Length > 0)
                    stringBuilder.AppendLine();
                stringBuilder.Append("Contact: " + RedlineOptions.PublisherContact);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// A default instance populated with stub values.
        /// </summary>
        public static CommentSource Default { get; private set; } = new ()
        {
            From = RedlineOptions.PublisherName,
            DateTime = DateTime.Today,
            Tool = new CommentTool("eXpress Design Viewer",HelpResources.AboutDesignViewer.AssemblyVersion)
        };
    }
}
