using SkiaSharp;

using System.Globalization;
using System.Numerics;
using System.Reflection;
using System.Text;
using System.Xml;

namespace EVRALIX.Xml;

/// <summary>
/// Reads back what MlWriter, DrawMlWriter and XmlWriterExtensions write. Each child element (and
/// each text node, under its empty name) is handed by name to an Import method; the handler either
/// consumes it (for example with ReadTextNodeValue or ReadClassData) or leaves it where it was
/// (unknown, or attributes only read), and then it is skipped.
/// </summary>
public class MlReader : IDisposable
{
    /// <summary>Handles one child element; returns whether it was handled (or read well).</summary>
    public delegate Boolean Import(MlReader reader, String NodeName);

    /// <summary>Handles one child element and reports success through succeeded.</summary>
    public delegate Boolean ImportWithSuccess(MlReader reader, String NodeName, ref Boolean succeeded);

    /// <summary>The element path being read, with a value (such as a name) per level, for error messages.</summary>
    private static readonly List<KeyValuePair<string, string>> nodesAndValues = new();

    /// <summary>Counts every move of the underlying reader, so a caller can tell whether a handler consumed its element.</summary>
    private long moves;

    public MlReader(XmlReader reader)
    {
        Reader = reader;
    }

    public MlReader(string filename, XmlReaderSettings settings) : this(XmlReader.Create(filename, settings))
    {
    }

    public XmlReader Reader { get; }

    /// <summary>Values handed in by the caller for the classes being read.</summary>
    public object[] Parameters { get; set; }

    public object Parent { get; set; }

    public object LoadedObject { get; set; }

    public bool[] Tests { get; set; }

    public bool EOF => Reader.EOF;

    public string LocalName => Reader.LocalName;

    public XmlNodeType NodeType => Reader.NodeType;

    public bool IsEmptyElement => Reader.IsEmptyElement;

    public bool Read()
    {
        moves++;
        return Reader.Read();
    }

    public bool IsStartElement() => Reader.IsStartElement();

    public string GetAttribute(string name) => Reader.GetAttribute(name);

    public void Dispose()
    {
        Reader.Dispose();
        GC.SuppressFinalize(this);
    }

    #region Element path

    /// <summary>
    /// An empty value opens a new level named node; a value names the level that is open (for
    /// example the Name of the Item being read). Each opening is paired with ClearOneLevel.
    /// </summary>
    public static void SetNodesAndValues(string node, string value)
    {
        if (string.IsNullOrEmpty(value) || nodesAndValues.Count == 0)
        {
            nodesAndValues.Add(new KeyValuePair<string, string>(node, value ?? string.Empty));
        }
        else
        {
            var top = nodesAndValues[^1];
            nodesAndValues[^1] = new KeyValuePair<string, string>(top.Key, value);
        }
    }

    public static void ClearOneLevel()
    {
        if (nodesAndValues.Count > 0)
        {
            nodesAndValues.RemoveAt(nodesAndValues.Count - 1);
        }
    }

    private static string NodePath()
    {
        return string.Join("/", nodesAndValues.Select(n => n.Value.Length > 0 ? n.Key + "[" + n.Value + "]" : n.Key));
    }

    #endregion

    #region Walking

    /// <summary>
    /// Returns true when the document's root element is rootElementName; otherwise shows
    /// errorMessage as the title of an error and returns false.
    /// </summary>
    public bool IsType(string rootElementName, string errorMessage)
    {
        Reader.MoveToContent();
        if (Reader.NodeType == XmlNodeType.Element && Reader.LocalName == rootElementName)
        {
            return true;
        }
        ErrorMessages.ErrorMessage("Expected a " + rootElementName + " element, found '" + Reader.LocalName + "'.", errorMessage);
        return false;
    }

    /// <summary>
    /// Moves past the end of NodeName: from its start element (or a text node handed in under
    /// its empty name) that node is skipped, from inside the element the rest up to its end element.
    /// </summary>
    public void ReadToEndElement(string NodeName)
    {
        Reader.MoveToElement();
        if (Reader.LocalName == NodeName)
        {
            if (Reader.NodeType == XmlNodeType.EndElement)
            {
                Read();
            }
            else
            {
                Skip();
            }
            return;
        }
        while (Read())
        {
            if (Reader.NodeType == XmlNodeType.EndElement && Reader.LocalName == NodeName)
            {
                Read();
                return;
            }
        }
    }

    private void Skip()
    {
        moves++;
        Reader.Skip();
    }

    /// <summary>Where the reader stands, to tell whether a handler moved it (through this reader or through Reader itself).</summary>
    private (long, XmlNodeType, int, string, int, int) Place()
    {
        var line = Reader as IXmlLineInfo;
        return (moves, Reader.NodeType, Reader.Depth, Reader.LocalName, line?.LineNumber ?? 0, line?.LinePosition ?? 0);
    }

    /// <summary>
    /// Hands each child element, and each text or CDATA node (under its empty name), of the
    /// current element to handle, then moves past the end element. A node the handler leaves
    /// where it was (unhandled, or attributes only) is skipped.
    /// </summary>
    private void ReadChildren(Func<string, bool> handle)
    {
        Reader.MoveToContent();
        if (Reader.IsEmptyElement)
        {
            Read();
            return;
        }
        int depth = Reader.Depth;
        Read();
        while (Reader.ReadState == ReadState.Interactive)
        {
            Reader.MoveToContent();
            if (Reader.Depth <= depth)
            {
                // Either the element's own end, or a handler already read past it.
                if (Reader.NodeType == XmlNodeType.EndElement && Reader.Depth == depth)
                {
                    Read();
                }
                return;
            }
            if (Reader.NodeType is XmlNodeType.Element or XmlNodeType.Text or XmlNodeType.CDATA)
            {
                var before = Place();
                handle(Reader.LocalName);
                Reader.MoveToElement();
                if (Place() == before)
                {
                    Skip();
                }
            }
            else
            {
                Read();
            }
        }
    }

    /// <summary>Moves past whatever is left of the element that was open at depth, after an error.</summary>
    private void Recover(int depth)
    {
        try
        {
            while (Reader.Depth > depth && Read())
            {
            }
            if (Reader.NodeType == XmlNodeType.EndElement && Reader.Depth == depth)
            {
                Read();
            }
        }
        catch (XmlException)
        {
        }
    }

    /// <summary>Reads the children of NodeName through import; shows ErrorMessage as the title if reading fails.</summary>
    public bool ReadData(Import import, string NodeName, string ErrorMessage)
    {
        int depth = Reader.Depth;
        try
        {
            ReadChildren(name => import(this, name));
            return true;
        }
        catch (Exception ex)
        {
            ErrorMessages.ErrorMessage(ex.Message + " (" + NodeName + ")", ErrorMessage);
            Recover(depth);
            return false;
        }
    }

    /// <summary>Starts as succeeded and stays so while every child reads well.</summary>
    public bool ReadIdDataTrue(Import import, string EndNode, string ErrorMessage)
    {
        bool succeeded = true;
        return ReadIdData(name => succeeded &= import(this, name), EndNode, ErrorMessage) && succeeded;
    }

    /// <summary>Starts as failed; the handlers set succeeded once they find what they need.</summary>
    public bool ReadIdDataFalse(ImportWithSuccess import, string EndNode, string ErrorMessage)
    {
        bool succeeded = false;
        return ReadIdData(name => import(this, name, ref succeeded), EndNode, ErrorMessage) && succeeded;
    }

    private bool ReadIdData(Func<string, bool> handle, string EndNode, string ErrorMessage)
    {
        int depth = Reader.Depth;
        try
        {
            ReadChildren(handle);
            return true;
        }
        catch (Exception ex)
        {
            ErrorMessages.ErrorMessage(ex.Message + " (" + EndNode + " at " + NodePath() + ")", ErrorMessage);
            Recover(depth);
            return false;
        }
    }

    /// <summary>Reads the element nodeName into a new T; returns null (default) if reading fails.</summary>
    public T ReadClassData<T>(string nodeName) where T : new()
    {
        T obj = new T();
        return ReadInto(obj, nodeName) ? obj : default;
    }

    /// <summary>Reads the element NodeName into an existing object.</summary>
    public void ReadObjectData<T>(T obj, string NodeName)
    {
        ReadInto(obj, NodeName);
    }

    private bool ReadInto(object obj, string nodeName)
    {
        Reader.MoveToContent();
        int depth = Reader.Depth;
        try
        {
            var before = Place();
            (obj as IXmlReaderPreProcess)?.InitializeReader(this);
            if (obj is IXmlReaderScanAttributes scan && Reader.MoveToFirstAttribute())
            {
                do
                {
                    scan.ScanAttributes(Reader.Name, Reader.Value);
                }
                while (Reader.MoveToNextAttribute());
            }
            Reader.MoveToElement();
            if (Place() == before)
            {
                // A class may hold a public Import(MlReader, string) without declaring IXmlReader.
                Import import = obj is IXmlReader importer ? importer.Import
                    : obj.GetType().GetMethod(nameof(IXmlReader.Import), BindingFlags.Public | BindingFlags.Instance, new[] { typeof(MlReader), typeof(string) })?.CreateDelegate<Import>(obj);
                ReadChildren(name => import != null && import(this, name));
            }
            (obj as IXmlReaderPostProcessing)?.ReaderPostProcessing(this);
            return true;
        }
        catch (Exception ex)
        {
            ErrorMessages.ReadErrorMessage(new XmlException(ex.Message + " (" + nodeName + ")", ex), obj.GetType());
            Recover(depth);
            return false;
        }
    }

    /// <summary>
    /// Reads a T out of an XML text whose root element is nodeName, with parameters handed to
    /// the classes read; returns null (default) when the text is missing or does not parse.
    /// </summary>
    public static T LoadDetailType<T>(string nodeName, string xml, object[] parameters) where T : new()
    {
        if (string.IsNullOrEmpty(xml))
        {
            return default;
        }
        try
        {
            var settings = new XmlReaderSettings { XmlResolver = null, DtdProcessing = DtdProcessing.Prohibit };
            using MlReader reader = new MlReader(XmlReader.Create(new StringReader(xml), settings)) { Parameters = parameters };
            reader.Reader.MoveToContent();
            return reader.Reader.LocalName == nodeName ? reader.ReadClassData<T>(nodeName) : default;
        }
        catch (XmlException)
        {
            return default;
        }
    }

    #endregion

    #region Element values

    /// <summary>The text of the current element, trimmed; an empty element gives an empty string.</summary>
    public string ReadTextNodeValue(string nodeName) => ReadElementText()?.Trim();

    /// <summary>The text of the current element as written, spaces and line breaks kept.</summary>
    public string ReadTextNodeValueWithWhiteSpace(string nodeName) => ReadElementText();

    public string ReadCDATANodeValue(string nodeName) => ReadElementText()?.Trim();

    public int ReadIntNodeValue(string nodeName) => Parse<int>(ReadElementText());

    public long ReadLongNodeValue(string nodeName) => Parse<long>(ReadElementText());

    public float ReadFloatNodeValue(string nodeName) => ParseNumber<float>(ReadElementText());

    public double ReadDoubleNodeValue(string nodeName) => ParseNumber<double>(ReadElementText());

    public bool ReadBooleanNodeValue(string nodeName) => Parse<bool>(ReadElementText());

    public DateTime ReadDateNodeValue(string nodeName) => Parse<DateTime>(ReadElementText());

    public Guid ReadGuidNodeValue(string nodeName) => Parse<Guid>(ReadElementText());

    private string ReadElementText()
    {
        Reader.MoveToElement();
        if (Reader.NodeType != XmlNodeType.Element)
        {
            return null;
        }
        if (Reader.IsEmptyElement)
        {
            Read();
            return string.Empty;
        }
        int depth = Reader.Depth;
        StringBuilder text = new StringBuilder();
        Read();
        while (Reader.ReadState == ReadState.Interactive && !(Reader.NodeType == XmlNodeType.EndElement && Reader.Depth == depth))
        {
            if (Reader.NodeType is XmlNodeType.Text or XmlNodeType.CDATA or XmlNodeType.Whitespace or XmlNodeType.SignificantWhitespace)
            {
                text.Append(Reader.Value);
            }
            Read();
        }
        Read();
        return text.ToString();
    }

    /// <summary>
    /// The writers use ToString, so the current culture is tried first, then the invariant one;
    /// a missing or unreadable value gives the type's default (0, false...).
    /// </summary>
    private static T Parse<T>(string text) where T : IParsable<T>
    {
        text = text?.Trim();
        if (T.TryParse(text, CultureInfo.CurrentCulture, out T value) || T.TryParse(text, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return default;
    }

    /// <summary>
    /// As Parse, but without group separators, as ParseData reads: a value written in the
    /// invariant culture (0.25) is then not read as 25 where the point groups thousands.
    /// </summary>
    private static T ParseNumber<T>(string text) where T : INumberBase<T>
    {
        text = text?.Trim();
        if (T.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out T value) || T.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return default;
    }

    #endregion

    #region Attribute values

    /// <summary>The attribute's value; empty when the attribute is missing.</summary>
    public string ReadAttributeTextValue(string name) => Reader.GetAttribute(name) ?? string.Empty;

    /// <summary>The attribute's value; null, not blanked to empty, when the attribute is missing.</summary>
    public string ReadAttributeNonBlankingTextValue(string name) => Reader.GetAttribute(name);

    public int ReadAttributeIntValue(string name) => Parse<int>(Reader.GetAttribute(name));

    public bool ReadAttributeBooleanValue(string name) => Parse<bool>(Reader.GetAttribute(name));

    /// <summary>A colour written as its ARGB value in decimal.</summary>
    public SKColor ReadAttributeColorValue(string name) => new SKColor(Parse<uint>(Reader.GetAttribute(name)));

    private float Attribute(string name) => ParseNumber<float>(Reader.GetAttribute(name));

    public SKPointI ReadAttributePointValue(string NodeName) => new SKPointI((int)Attribute("X"), (int)Attribute("Y"));

    public SKPoint ReadAttributePointFValue(string NodeName) => new SKPoint(Attribute("X"), Attribute("Y"));

    public SKSizeI ReadAttributeSizeValue(string NodeName) => new SKSizeI((int)Attribute("Width"), (int)Attribute("Height"));

    public SKSize ReadAttributeSizeFValue(string NodeName) => new SKSize(Attribute("Width"), Attribute("Height"));

    public SKRectI ReadAttributeRectangleValue(string NodeName) => SKRectI.Create((int)Attribute("X"), (int)Attribute("Y"), (int)Attribute("Width"), (int)Attribute("Height"));

    public SKRect ReadAttributeRectangleFValue(string NodeName) => SKRect.Create(Attribute("X"), Attribute("Y"), Attribute("Width"), Attribute("Height"));

    #endregion
}
