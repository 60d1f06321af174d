using SkiaSharp;

using System.Text;

namespace EVRALIX.Serialization;

/// <summary>
/// Reads back what ProjectWriter writes. Strings use TextEncoding, which a file's header can
/// change after the reader is made. Objects and lists carry the markers ProjectWriter puts before
/// them: a Boolean "present" flag before each object, an Int32 count (-1 for none) before each list.
/// </summary>
public class ProjectReader : BinaryReader
{
    public ProjectReader(Stream input) : this(input, Encoding.UTF8)
    {
    }

    public ProjectReader(Stream input, Encoding encoding) : base(input, encoding)
    {
        TextEncoding = encoding;
    }

    public ProjectReader(Stream input, Encoding encoding, object context, object primeContext) : this(input, encoding)
    {
        Context = context;
        PrimeContext = primeContext;
    }

    /// <summary>The encoding of the strings that follow.</summary>
    public Encoding TextEncoding { get; set; }

    /// <summary>The object the classes being read belong to; set by the classes themselves.</summary>
    public object Context { get; set; }

    /// <summary>The top object of the file (for example the ProjectData being loaded).</summary>
    public object PrimeContext { get; set; }

    /// <summary>A string as ProjectWriter.WriteString writes it: 7-bit encoded byte count, then the bytes.</summary>
    public override string ReadString()
    {
        int length = Read7BitEncodedInt();
        if (length == 0)
        {
            return string.Empty;
        }
        return TextEncoding.GetString(ReadExactly(length));
    }

    private byte[] ReadExactly(int count)
    {
        byte[] bytes = ReadBytes(count);
        if (bytes.Length < count)
        {
            throw new EndOfStreamException();
        }
        return bytes;
    }

    /// <summary>An Int32 count then the bytes; a count of -1 gives null.</summary>
    public byte[] ReadByteArray()
    {
        int count = ReadInt32();
        return count < 0 ? null : ReadExactly(count);
    }

    public DateTime ReadDateTime() => DateTime.FromBinary(ReadInt64());

    public SKColor ReadColor() => new SKColor(ReadUInt32());

    /// <summary>A point written by Write(SKPoint) or Write(SKPointI), rounded to whole units.</summary>
    public SKPointI ReadPoint() => SKPointI.Round(ReadPointF());

    public SKPoint ReadPointF() => new SKPoint(ReadSingle(), ReadSingle());

    public SKSizeI ReadSize() => new SKSizeI(ReadInt32(), ReadInt32());

    public SKSize ReadSizeF() => new SKSize(ReadSingle(), ReadSingle());

    public SKRect ReadRectangle() => new SKRect(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());

    #region Objects

    /// <summary>A new T read from the stream, or null (default) where a null object was written.</summary>
    public T ReadObject<T>() where T : IDSISerializer, new() => ReadObject<T>(false);

    /// <summary>As ReadObject; with prime, the new object becomes PrimeContext before it reads itself.</summary>
    public T ReadObject<T>(bool prime) where T : IDSISerializer, new()
    {
        if (!ReadBoolean())
        {
            return default;
        }
        T obj = new T();
        if (prime)
        {
            PrimeContext = obj;
        }
        obj.Read(this);
        return obj;
    }

    /// <summary>
    /// Reads into an existing object what WriteObject wrote for it; false when WriteObject wrote
    /// no object, which leaves obj as it was.
    /// </summary>
    public bool ReadClassData<T>(T obj) where T : IDSISerializer
    {
        if (!ReadBoolean())
        {
            return false;
        }
        obj.Read(this);
        return true;
    }

    public T ReadEmbeddedObject<T>() where T : IDSIEmbeddedSerializer, new()
    {
        if (!ReadBoolean())
        {
            return default;
        }
        T obj = new T();
        obj.ReadEmbeddedFormat(this);
        return obj;
    }

    public void ReadEmbeddedClassData<T>(T obj) where T : IDSIEmbeddedSerializer
    {
        if (ReadBoolean())
        {
            obj.ReadEmbeddedFormat(this);
        }
    }

    #endregion

    #region Lists

    /// <summary>A list as WriteList writes it; null where a null list was written.</summary>
    public List<T> ReadList<T>() where T : IDSISerializer, new()
    {
        List<T> list = new List<T>();
        return ReadList(list) ? list : null;
    }

    /// <summary>Adds the objects of a list written by WriteList; null objects are left out.</summary>
    public bool ReadList<T>(ICollection<T> list) where T : IDSISerializer, new()
    {
        int count = ReadInt32();
        for (int i = 0; i < count; i++)
        {
            T obj = ReadObject<T>();
            if (obj != null)
            {
                list.Add(obj);
            }
        }
        return count >= 0;
    }

    public void ReadEmbeddedList<T>(ICollection<T> list) where T : IDSIEmbeddedSerializer, new()
    {
        int count = ReadInt32();
        for (int i = 0; i < count; i++)
        {
            T obj = ReadEmbeddedObject<T>();
            if (obj != null)
            {
                list.Add(obj);
            }
        }
    }

    public void ReadIntList(ICollection<int> list)
    {
        int count = ReadInt32();
        for (int i = 0; i < count; i++)
        {
            list.Add(ReadInt32());
        }
    }

    #endregion
}
