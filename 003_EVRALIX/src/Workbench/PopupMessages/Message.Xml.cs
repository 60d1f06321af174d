/*
 * Reads and writes a message's settings as XML. InitializeReader takes the ID, set ID, width,
 * FitWidth and DisplayStyle from attributes of the message element. Import is then handed the name
 * of each child element and stores the matching setting. WriteXml writes the same attributes and
 * child elements inside one element, always using the long names CaptionText and MessageText, even
 * though Import also accepts Caption and Text.
 */
using EVRALIX.Utility;
using EVRALIX.Xml;
using SkiaSharp;
using System.Xml;

namespace EVRALIX.Workbench.PopupMessages;

public partial class Message
{
    /// <summary>
    /// Reads attributes of the current element and sets the fields directly, so unlike the property
    /// setters it raises no UpdateStateChanged.
    /// </summary>
    public void InitializeReader(MlReader reader)
    {
        _id = reader.ReadAttributeIntValue("ID");
        _messageSetID = reader.ReadAttributeIntValue("MessageSetID");
        _overallWidth = reader.ReadAttributeIntValue("Width");
        _fitWidth = reader.ReadAttributeBooleanValue("FitWidth");
        _displayStyle = MessageDisplayStyleClass.ParseString(reader.ReadAttributeTextValue("DisplayStyle"));
    }

    /// <summary>
    /// Returns true when NodeName is one of the known setting elements and false otherwise, so a
    /// caller can pass unknown elements on to other handlers. Name matching is exact and
    /// case-sensitive. A missing text value becomes an empty string before it is parsed, and fields
    /// are assigned directly without raising change events.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("CaptionText") || NodeName.Equals("Caption"))
            _captionText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("CaptionTextColor"))
            _captionTextColor = ParseData.ReadSKColorNodeValue(reader, NodeName);
        else if (NodeName.Equals("CaptionBackgroundColor"))
            _captionBackgroundColor = ParseData.ReadSKColorNodeValue(reader, NodeName);
        else if (NodeName.Equals("CaptionJustification"))
            _captionJustification = TextJustificationClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
        else if (NodeName.Equals("CaptionFontName"))
            _captionFontName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("CaptionFontSize"))
            _captionFontSize = reader.ReadFloatNodeValue(NodeName);
        else if (NodeName.Equals("MessageText") || NodeName.Equals("Text"))
            _messageText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("MessageTextColor"))
            _messageTextColor = ParseData.ReadSKColorNodeValue(reader, NodeName);
        else if (NodeName.Equals("MessageBackgroundColor"))
            _messageBackgroundColor = ParseData.ReadSKColorNodeValue(reader, NodeName);
        else if (NodeName.Equals("MessageJustification"))
            _messageJustification = TextJustificationClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
        else if (NodeName.Equals("MessageFontName"))
            _messageFontName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("MessageFontSize"))
            _messageFontSize = reader.ReadFloatNodeValue(NodeName);
        else if (NodeName.Equals("Icon"))
            _messageIcon = MessageIconClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
        else if (NodeName.Equals("IconFile"))
            _iconFile = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        else if (NodeName.Equals("IconSize"))
            _iconSize = IconSizeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
        else
            return false;

        return true;
    }

    public void WriteXml(XmlWriter writer, string NodeName)
    {
        writer.WriteStartElement(NodeName);

        writer.WriteAttributeString("ID", _id.ToString());
        writer.WriteAttributeString("MessageSetID", _messageSetID.ToString());
        writer.WriteAttributeString("Width", _overallWidth.ToString());
        // FitWidth is written through its property as True or False, using bool.ToString.
        writer.WriteAttributeString("FitWidth", FitWidth.ToString());
        writer.WriteAttributeString("DisplayStyle", _displayStyle.ToXmlString());

        writer.WriteElementString("CaptionText", _captionText);
        // Each colour is written as the decimal form of the packed ARGB uint produced by
        // ColorToArgb.
        writer.WriteElementString("CaptionTextColor", ColorToArgb(_captionTextColor).ToString());
        writer.WriteElementString("CaptionBackgroundColor", ColorToArgb(_captionBackgroundColor).ToString());
        writer.WriteElementString("CaptionJustification", _captionJustification.ToXmlString());
        writer.WriteElementString("CaptionFontName", _captionFontName);
        // XmlConvert writes the float in a culture-invariant form, so the decimal separator is
        // always a dot.
        writer.WriteElementString("CaptionFontSize", XmlConvert.ToString(_captionFontSize));

        writer.WriteElementString("MessageText", _messageText);
        writer.WriteElementString("MessageTextColor", ColorToArgb(_messageTextColor).ToString());
        writer.WriteElementString("MessageBackgroundColor", ColorToArgb(_messageBackgroundColor).ToString());
        writer.WriteElementString("MessageJustification", _messageJustification.ToXmlString());
        writer.WriteElementString("MessageFontName", _messageFontName);
        writer.WriteElementString("MessageFontSize", XmlConvert.ToString(_messageFontSize));

        writer.WriteElementString("Icon", _messageIcon.ToXmlString());
        writer.WriteElementString("IconFile", _iconFile);
        writer.WriteElementString("IconSize", _iconSize.ToXmlString());

        writer.WriteEndElement();
    }
}
