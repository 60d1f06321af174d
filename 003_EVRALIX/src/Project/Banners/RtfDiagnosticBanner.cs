/*
 * Holds the settings of a diagnostic banner whose text is an RTF string: when it displays, the
 * edge it sits on, its height in pixels, and the RTF itself. Each setter skips an equal value,
 * sets UpdateRequired (raising UpdateStateChanged) and then raises PropertyChanged with the old
 * and new values. The settings go to a versioned binary stream through Read and Write, and to XML
 * through two WriteXml overloads, one using an XmlWriter and one building text in a StringBuilder.
 * Loading assigns the fields directly, so no events fire while reading.
 */
using EVRALIX.Events;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Text;
using System.Xml;

namespace EVRALIX.Project.Banners;

public sealed class RtfDiagnosticBanner : IDSISerializer, IXmlReader, IXmlReaderPreProcess, IDisposable
{
    private static readonly short FILEVER = 100;
    /// <summary>
    /// NeverDisplay is the starting style, and Initialize resets to it.
    /// </summary>
    private DiagnosticBannerDisplay _displayStyle = DiagnosticBannerDisplay.NeverDisplay;
    private BannerPosition _position;
    private int _height = 100;
    private string _rtf = string.Empty;
    private bool _updateRequired;

    public event EventHandler? UpdateStateChanged;

    private void OnUpdateStateChanged(EventArgs e) => UpdateStateChanged?.Invoke(this, e);
    
    public event PropertyChangedHandler? PropertyChanged;
    
    private void OnPropertyChanged(PropertyChangedArgs e) => PropertyChanged?.Invoke(this, e);

    public DiagnosticBannerDisplay DisplayStyle
    {
        get => _displayStyle;
        set
        {
            if (_displayStyle == value) return;
            PropertyChangedArgs e = new (nameof(DisplayStyle), _displayStyle, value);
            _displayStyle = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    public BannerPosition Position
    {
        get => _position;
        set
        {
            if (_position == value) return;
            PropertyChangedArgs e = new (nameof(Position), _position, value);
            _position = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    /// <summary>
    /// Banner height in pixels
    /// </summary>
    public int Height
    {
        get => _height;
        set
        {
            if (_height == value) return;
            PropertyChangedArgs e = new (nameof(Height), _height, value);
            _height = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    ///<summary>
    /// Banner Text
    ///</summary>
    public string Rtf
    {
        get => _rtf;
        set
        {
            if (_rtf == value) return;
            PropertyChangedArgs e = new ("Rtf", _rtf, value);
            _rtf = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    ///<summary>
    /// Control State Change Flag for rebuilding skPaint
    ///</summary>
    public bool UpdateRequired
    {
        get => _updateRequired;
        set
        {
            // Every assignment raises UpdateStateChanged, even when the value is unchanged.
            _updateRequired = value;
            OnUpdateStateChanged(EventArgs.Empty);
        }
    }

    public void ResetUpdateRequired()
    {
        _updateRequired = false;
    }

    #region Constructors and Destructors

    public RtfDiagnosticBanner()
    {
    }

    public RtfDiagnosticBanner(BannerPosition position)
    {
        // Initialize resets every field first, and the given position then replaces its Top
        // default; no events fire.
        Initialize();
        _position = position;
    }

    /// <summary>
    /// initialize all the RtfBanner objects
    /// </summary>
    public void Initialize()
    {
        // The fields are assigned directly, so neither event fires, and the update flag is cleared
        // silently.
        _displayStyle= DiagnosticBannerDisplay.NeverDisplay;
        _position = BannerPosition.Top;
        _height = 100;
        _rtf = string.Empty;
        _updateRequired = false;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    public void Dispose(bool disposing)
    {
        if (disposing && UpdateStateChanged is not null)
        {
            // Detaches every UpdateStateChanged handler from a snapshot of the invocation list;
            // PropertyChanged handlers stay attached.
            foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                UpdateStateChanged -= d;
        }
    }
    #endregion

    #region Serialization interface methods

    /// <summary>
    /// Read a RTFDiagnosticBanner from the stream
    /// </summary>
    /// <param name="reader">ProjectReader</param>
    public void Read(ProjectReader reader)
    {
        // Version number
        reader.ReadInt16();

        // The style is stored as its XML text; a string that TryParseString rejects leaves the
        // current style in place.
        if (DiagnosticBannerDisplayClass.TryParseString(reader.ReadString(), out DiagnosticBannerDisplay result))
            _displayStyle = result;
        // Position is a single byte following the style string, matching the order Write uses.
        _position = (BannerPosition)reader.ReadByte();
        _height = reader.ReadInt32();
        _rtf = reader.ReadString();
    }

    /// <summary>
    /// Write a RTFDiagnosticBanner to the stream
    /// </summary>
    /// <param name="writer">ProjectWriter</param>
    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        // The byte count starts with the size reported for the style string.
        int dataSize = writer.WriteString(DiagnosticBannerDisplayClass.ToXmlString(_displayStyle));
        writer.Write((byte)_position);
        writer.Write(_height);
        dataSize += writer.WriteString(_rtf);
        // The result is a fixed 21 plus both string sizes.
        return 21 + dataSize;
    }

    #endregion

    public void InitializeReader(MlReader reader)
    {
        // The DisplayStyle attribute is read here, while Import accepts a DisplayStyle child
        // element, which is the form the StringBuilder WriteXml writes.
        if (DiagnosticBannerDisplayClass.TryParseString(reader.ReadAttributeTextValue("DisplayStyle"), out DiagnosticBannerDisplay result))
            _displayStyle = result;
   }

    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
        switch (NodeName)
        {
            case "Position":
                _position = BannerPositionClass.ParseString(reader.ReadTextNodeValue(NodeName)??string.Empty);
                break;
            case "Height":
                _height = reader.ReadIntNodeValue(NodeName);
                break;
            case "DisplayStyle":
                if (DiagnosticBannerDisplayClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out DiagnosticBannerDisplay style))
                    _displayStyle = style;
                break;
            case "Rtf":
                // A missing Rtf value becomes an empty string rather than null.
                _rtf = reader.ReadTextNodeValue(NodeName)??string.Empty;
                break;
            default:
                return false;
        }

        return true;
    }

    /// <summary>
    /// Write the aires Banner settings to the XML project file
    /// </summary>
    /// <param name="writer">XML writer</param>
    /// <param name="nodeName">Parent node name</param>
    public void WriteXml(XmlWriter writer, string nodeName)
    {
        writer.WriteStartElement(nodeName);
        // This overload writes the style as an attribute, unlike the element form of the
        // StringBuilder overload.
        writer.WriteAttributeString("DisplayStyle", DiagnosticBannerDisplayClass.ToXmlString(_displayStyle));
        writer.WriteElementString("Position", _position.ToXmlString());
        writer.WriteElementString("Height", _height.ToString());
        // Blank RTF is not written, so on reload the RTF keeps its current value.
        if (_rtf.Trim().Length > 0)
            writer.WriteElementString("Rtf", _rtf);
        writer.WriteEndElement();
    }

    public void WriteXml(StringBuilder xml, string nodeName, int level)
    {
        // Indentation is one space per level, and child elements get one more. For example, level
        // 2 puts the opening tag after two spaces and each child after three.
        var fmt = new string(' ', level);
        var fmt2 = new string(' ', level + 1);

        // At level 0 no leading line break is added, so the text starts with the element itself.
        if (level > 0)
            xml.Append("\r\n");

        xml.AppendFormat("{0}<{1}>", fmt, nodeName);
        xml.AppendFormat("\r\n{0}<DisplayStyle>{1}</DisplayStyle>", fmt2, DiagnosticBannerDisplayClass.ToXmlString(_displayStyle));
        xml.AppendFormat("\r\n{0}<Position>{1}</Position>", fmt2, _position.ToXmlString());
        xml.AppendFormat("\r\n{0}<Height>{1}</Height>", fmt2, _height);
        if (_rtf.Trim().Length > 0)
            xml.AppendFormat("\r\n{0}<Rtf>{1}</Rtf>", fmt2, System.Security.SecurityElement.Escape(_rtf));
        xml.AppendFormat("\r\n{0}</{1}>", fmt, nodeName);
    }
}
