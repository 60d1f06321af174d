/*
 * Holds the settings of a display banner and saves them both to a versioned binary project stream
 * and to XML. The settings are where the banner shows, its height, its description and font size,
 * and its image and text layout. Every property setter follows one pattern: an unchanged value is
 * ignored, the old and new values are captured, the field is stored, UpdateRequired is set
 * (raising UpdateStateChanged), and then PropertyChanged is raised. Read, InitializeReader and
 * Import assign the fields directly, so loading fires neither event. For XML, InitializeReader
 * reads the element's Display attribute, Import handles its child nodes by name, and WriteXml
 * produces the matching element.
 */
using EVRALIX.Events;
using EVRALIX.Project.Types.Appearance;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using SkiaSharp;
using System.Xml;

namespace EVRALIX.Project.Banners;

public sealed class ProjectBanner : IDSISerializer, IDisposable, IXmlReaderPreProcess, IXmlReader
{
    /// <summary>
    /// Read stamps newer than 101 unlock extra trailing fields: 102 or later reads text alignment,
    /// and 103 or later also reads justification.
    /// </summary>
    private static readonly short FILEVER = 103;
    private bool _displayInSystemMenu;
    private bool _displayInDiagnostics;
    private BannerPosition _position;
    /// <summary>
    /// These initial values (100 px height, 12 pt font, ZoomToFit scaling) are what a banner keeps
    /// when a load does not supply those fields.
    /// </summary>
    private int _height = 100;
    
    private string _description = string.Empty;
    private float _fontSize = 12f;
    
    private string _imageFilename = string.Empty;
    private SKSizeI _imageSize = new(0, 0);
    private ImageAlignment _alignment;
    private ImageScaling _scale = ImageScaling.ZoomToFit;
    private TextAlignment _textAlignment;
    private Justification _justification;

    /// <summary>
    /// Set through UpdateRequired by every property change and cleared without an event by
    /// ResetUpdateRequired.
    /// </summary>
    private bool _updateRequired;

    public event EventHandler? UpdateStateChanged;

    private void OnUpdateStateChanged(EventArgs e) => UpdateStateChanged?.Invoke(this, e);
    
    public event PropertyChangedHandler? PropertyChanged;
    
    private void OnPropertyChanged(PropertyChangedArgs e) => PropertyChanged?.Invoke(this, e);

    ///<summary>
    /// Enable/Disable display as a banner in the systems menu
    ///</summary>
    public bool DisplayInSystemMenu
    {
        get => _displayInSystemMenu;
        set
        {
            // Every setter below follows the same steps: an equal value returns early so no event
            // fires, and the args capture the old value before the field is overwritten.
            if (_displayInSystemMenu == value) return;
            PropertyChangedArgs e = new (nameof(DisplayInSystemMenu), _displayInSystemMenu, value);
            _displayInSystemMenu = value;
            // UpdateRequired is set before PropertyChanged is raised, so UpdateStateChanged
            // handlers run first.
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    ///<summary>
    /// Enable/Disable display as a banner in system diagnostics
    ///</summary>
    public bool DisplayInDiagnostics
    {
        get => _displayInDiagnostics;
        set
        {
            if (_displayInDiagnostics == value) return;
            PropertyChangedArgs e = new (nameof(DisplayInDiagnostics), _displayInDiagnostics, value);
            _displayInDiagnostics = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    ///<summary>
    /// Banner position, on the top, bottom, left or right edge of the display
    ///</summary>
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
    /// Default banner description
    ///</summary>
    public string Description
    {
        get => _description;
        set
        {
            if (_description == value) return;
            PropertyChangedArgs e = new (nameof(Description), _description, value);
            _description = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    /// <summary>
    /// Banner font height in points
    /// </summary>
    public float FontSize
    {
        get => _fontSize;
        set
        {
            if (_fontSize == value) return;
            PropertyChangedArgs e = new (nameof(FontSize), _fontSize, value);
            _fontSize = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    ///<summary>
    /// Banner image
    ///</summary>
    public string ImageFilename
    {
        get => _imageFilename;
        set
        {
            if (_imageFilename == value) return;
            PropertyChangedArgs e = new (nameof(ImageFilename), _imageFilename, value);
            _imageFilename = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    /// <summary>
    /// Image Dimensions in pixels
    /// </summary>
    public SKSizeI ImageSize
    {
        get => _imageSize;
        set
        {
            if (_imageSize == value) return;
            PropertyChangedArgs e = new (nameof(ImageSize), _imageSize, value);
            _imageSize = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    ///<summary>
    /// Image alignment inside the banner
    ///</summary>
    public ImageAlignment Alignment
    {
        get => _alignment;
        set
        {
            if (_alignment == value) return;
            PropertyChangedArgs e = new (nameof(ImageAlignment), _alignment, value);
            _alignment = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    ///<summary>
    /// Image scaling inside the banner
    ///</summary>
    public ImageScaling ImageScale
    {
        get => _scale;
        set
        {
            if (_scale == value) return;
            PropertyChangedArgs e = new (nameof(ImageScaling), _scale, value);
            _scale = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    ///<summary>
    /// Default text alignment
    ///</summary>
    public TextAlignment TextAlignment
    {
        get => _textAlignment;
        set
        {
            if (_textAlignment == value) return;
            PropertyChangedArgs e = new (nameof(TextAlignment), _textAlignment, value);
            _textAlignment = value;
            UpdateRequired = true;
            OnPropertyChanged(e);
        }
    }

    ///<summary>
    /// Text justification
    ///</summary>
    public Justification Justification
    {
        get => _justification;
        set
        {
            if (_justification == value) return;
            PropertyChangedArgs e = new (nameof(Justification), _justification, value);
            _justification = value;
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
            // Every assignment raises UpdateStateChanged, even when the value is unchanged or is
            // false; ResetUpdateRequired clears the flag without an event.
            _updateRequired = value;
            OnUpdateStateChanged(EventArgs.Empty);
        }
    }

    public void ResetUpdateRequired()
    {
        _updateRequired = false;
    }

    #region Constructors and Destructors

    public ProjectBanner()
    {
    }

    /// <summary>
    /// Constructor 2
    /// </summary>
    public ProjectBanner(BannerPosition position, int fontSize)
    {
        // The fields are assigned directly, so no events fire and UpdateRequired stays false; the
        // int font size widens to float.
        _position = position;
        _fontSize = fontSize;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    public void Dispose(bool disposing)
    {
        // Detaches every UpdateStateChanged handler; GetInvocationList returns a snapshot array,
        // so removing handlers inside the loop is allowed. PropertyChanged subscribers stay
        // attached.
        if (disposing && UpdateStateChanged is not null)
        {
            foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                UpdateStateChanged -= d;
        }
    }
    #endregion

    #region Serialization interface methods

    /// <summary>
    /// Read a ProjectBanner from the stream
    /// </summary>
    /// <param name="reader">ProjectReader</param>
    public void Read(ProjectReader reader)
    {
        // Fields must be read in exactly the order Write emits them; the version read first
        // decides whether the trailing bytes exist.
        var objectVersion = reader.ReadInt16();
        _displayInSystemMenu = reader.ReadBoolean();
        _displayInDiagnostics = reader.ReadBoolean();
        _height = reader.ReadInt32();

        _description = reader.ReadString();
        _fontSize = reader.ReadSingle();

        _imageFilename = reader.ReadString();
        _imageSize = reader.ReadSize();
        _alignment = (ImageAlignment)reader.ReadByte();
        _scale = (ImageScaling)reader.ReadByte();
        
        // Example: a stream stamped 101 ends after the scaling byte, so text alignment and
        // justification keep their current values; 102 reads one more byte, and 103 reads both.
        if (objectVersion >= 102)
            _textAlignment = (TextAlignment)reader.ReadByte();

        if (objectVersion >= 103)
            _justification = (Justification)reader.ReadByte();
    }

    /// <summary>
    /// Write a ProjectBanner to the stream
    /// </summary>
    /// <param name="writer">ProjectWriter</param>
    public int Write(ProjectWriter writer)
    {
        // Write always stamps the current version and writes every gated byte, so its output
        // satisfies both version checks in Read.
        writer.Write(FILEVER);
        writer.Write(_displayInSystemMenu);
        writer.Write(_displayInDiagnostics);
        writer.Write(_height);
        var dataSize = writer.WriteString(_description);
        writer.Write(_fontSize);
        dataSize += writer.WriteString(_imageFilename);
        writer.Write(_imageSize);
        writer.Write((byte)_alignment);
        writer.Write((byte)_scale);
        writer.Write((byte)_textAlignment);
        writer.Write((byte)_justification);
        // The result is a fixed 22 plus the sizes returned by the two string writes.
        return 22 + dataSize;
    }
    #endregion

    public void InitializeReader(MlReader reader)
    {
        // Lowercased so matching ignores case. For example, "SystemMenu|Diagnostics" sets both
        // flags, "True" sets only the system-menu flag, and "False" matches neither.
        var display = reader.ReadAttributeTextValue("Display").ToLowerInvariant();

        // The flags are only set to true here, never cleared, so a flag already true before
        // loading stays true.
        if (display.Contains("systemmenu") || display.Equals("true"))
            _displayInSystemMenu = true;
        if (display.Contains("diagnostics"))
            _displayInDiagnostics = true;
    }

    /// <summary>
    /// Returns false for a node name it does not recognise, leaving that node to the caller; true
    /// means the node was consumed.
    /// </summary>
    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
        switch (NodeName)
        {
            case "Height":
                _height = reader.ReadIntNodeValue(NodeName);
                break;

            case "Description":
                _description = reader.ReadTextNodeValue(NodeName)??string.Empty;
                break;
            case "FontSize":
                _fontSize = reader.ReadFloatNodeValue(NodeName);
                break;
            
            case "ImageFilename":
                // The image size is stored as a Size attribute on the ImageFilename element and is
                // read before that element's text.
                _imageSize = reader.ReadAttributeSizeValue("Size");
                _imageFilename = reader.ReadTextNodeValue(NodeName)??string.Empty;
                break;
            case "Justification":
                // If TryParseString fails, the current justification is left unchanged.
                if (JustificationClass.TryParseString(reader.ReadTextNodeValue(NodeName)??string.Empty, out Justification result))
                    _justification = result;
                break;

            case "ImageScale":
                _scale = ImageScalingClass.ParseString(reader.ReadTextNodeValue(NodeName)??string.Empty);
                break;

            case "Alignment":
                _alignment = ImageAlignmentClass.ParseString(reader.ReadTextNodeValue(NodeName)??string.Empty);
                break;

            case "TextAlignment":
                // Unparsable text leaves the current text alignment in place.
                if (Enum.TryParse(reader.ReadTextNodeValue(NodeName)??string.Empty, true, out TextAlignment textAlignment))
                    _textAlignment = textAlignment;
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
        
        // Display becomes "SystemMenu", "Diagnostics" or "SystemMenu|Diagnostics"; with neither
        // flag it is false.ToString(), "False". InitializeReader maps each of these back to the
        // same flags.
        var display = string.Empty;
        bool displayed = false;
        
        if (_displayInSystemMenu || _displayInDiagnostics)
        {
            if (_displayInSystemMenu)
            {
                display = _displayInDiagnostics
                    ? "SystemMenu|Diagnostics"
                    : "SystemMenu";
            }
            else
                display = "Diagnostics";
            displayed = true;
        }
        else
            display = false.ToString();

        writer.WriteAttributeString("Display", display);

        // A banner shown nowhere writes only the Display attribute, so on reload its other fields
        // keep their initial values.
        if (displayed)
        {
            writer.WriteElementString("Height", _height.ToString());
            // A blank or whitespace-only description is not written, and FontSize is written only
            // together with a description.
            if (_description.Trim().Length > 0)
            {
                writer.WriteElementString("Description", _description);
                writer.WriteElementString("FontSize", XmlConvert.ToString(_fontSize));
            }
            // The ImageFilename element, which carries the Size attribute, is written only when a
            // filename is set.
            if (!string.IsNullOrEmpty(_imageFilename))
            {
                writer.WriteStartElement("ImageFilename");
                writer.WriteAttributeSizeValue("Size", _imageSize);
                writer.WriteValue(_imageFilename);
                writer.WriteEndElement();
            }
            // TextAlignment is written as the enum name, while the other three enums use
            // ToXmlString.
            writer.WriteElementString("Alignment", _alignment.ToXmlString());
            writer.WriteElementString("ImageScale", _scale.ToXmlString());
            writer.WriteElementString("TextAlignment", _textAlignment.ToString());
            writer.WriteElementString("Justification", _justification.ToXmlString());
        }

        writer.WriteEndElement();
    }
}
