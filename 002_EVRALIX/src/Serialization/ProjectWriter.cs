using SkiaSharp;

using System.Text;

namespace EVRALIX.Serialization;

/// <summary>
/// The binary writer behind every IDSISerializer.Write. The Write overloads of BinaryWriter
/// return nothing; the methods here that write strings, objects and lists return the count of
/// bytes they report, which the classes add up in their own Write.
/// </summary>
public class ProjectWriter : BinaryWriter
{
    /// <summary>Writes a block of data in the place of an embedded object; returns the bytes it reports.</summary>
    public delegate Int32 WriteData(ProjectWriter writer);

    public ProjectWriter(Stream output, Encoding encoding) : base(output, encoding)
    {
        TextEncoding = encoding;
    }

    /// <summary>The encoding of the strings written from here on.</summary>
    public Encoding TextEncoding { get; set; }

    /// <summary>The object the classes being written belong to.</summary>
    public object Context { get; set; }

    /// <summary>
    /// Writes the 7-bit encoded byte count, then the bytes in TextEncoding; null is written as
    /// empty. Returns the string's byte count.
    /// </summary>
    public int WriteString(string value)
    {
        byte[] bytes = TextEncoding.GetBytes(value ?? string.Empty);
        Write7BitEncodedInt(bytes.Length);
        Write(bytes);
        return bytes.Length;
    }

    /// <summary>Strings written through Write take the same form as WriteString.</summary>
    public override void Write(string value)
    {
        WriteString(value);
    }

    /// <summary>An Int32 count then the bytes; null is written as count -1. Returns the byte count.</summary>
    public int WriteBytes(byte[] data)
    {
        if (data == null)
        {
            Write(-1);
            return 0;
        }
        Write(data.Length);
        Write(data);
        return data.Length;
    }

    public void Write(DateTime value) => Write(value.ToBinary());

    public void WriteSKColor(SKColor color) => Write((uint)color);

    public void Write(SKPoint point)
    {
        Write(point.X);
        Write(point.Y);
    }

    /// <summary>Written as floats, like SKPoint, so either reads back with ReadPoint or ReadPointF.</summary>
    public void Write(SKPointI point) => Write((SKPoint)point);

    public void Write(SKSizeI size)
    {
        Write(size.Width);
        Write(size.Height);
    }

    public void Write(SKSize size)
    {
        Write(size.Width);
        Write(size.Height);
    }

    public void Write(SKRect rect)
    {
        Write(rect.Left);
        Write(rect.Top);
        Write(rect.Right);
        Write(rect.Bottom);
    }

    #region Objects

    /// <summary>A Boolean "present" flag, then the object's own Write. Returns 1 plus what Write reports.</summary>
    public int WriteObject(IDSISerializer obj)
    {
        Write(obj != null);
        return 1 + (obj?.Write(this) ?? 0);
    }

    public int WriteEmbeddedObject(IDSIEmbeddedSerializer obj)
    {
        Write(obj != null);
        return 1 + (obj?.WriteEmbeddedFormat(this) ?? 0);
    }

    /// <summary>Writes data framed as an embedded object, so ReadEmbeddedClassData reads it back.</summary>
    public int WriteEmbeddedDataAsObject(WriteData writeData)
    {
        Write(true);
        return 1 + writeData(this);
    }

    #endregion

    #region Lists

    /// <summary>An Int32 count (-1 for a null list), then each object as WriteObject writes it.</summary>
    public int WriteList<T>(ICollection<T> list) where T : IDSISerializer
    {
        Write(list?.Count ?? -1);
        int bytes = 4;
        foreach (T obj in list ?? [])
        {
            bytes += WriteObject(obj);
        }
        return bytes;
    }

    public int WriteEmbeddedList<T>(ICollection<T> list) where T : IDSIEmbeddedSerializer
    {
        Write(list?.Count ?? -1);
        int bytes = 4;
        foreach (T obj in list ?? [])
        {
            bytes += WriteEmbeddedObject(obj);
        }
        return bytes;
    }

    public int WriteIntList(ICollection<int> list)
    {
        Write(list.Count);
        foreach (int value in list)
        {
            Write(value);
        }
        return 4 + 4 * list.Count;
    }

    #endregion
}
