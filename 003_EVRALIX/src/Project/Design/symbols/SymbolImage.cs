using System;
using System.Collections.Generic;
using System.IO;

using SkiaSharp;

using EVRALIX.Serialization;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Types;
using EVRALIX.Utility;
using EVRALIX.Xml;
using EVRALIX.Draw.EMF;
using EVRALIX.Draw.EMF.GDI.BitmapRecords;

namespace EVRALIX.Project.Design.symbols;

/// <summary>
/// Implements the Image Symbol type
/// </summary>
public class SymbolImage : ShapeVector, IDSISerializer, IXmlReader, IXmlReaderPostProcessing, IDisposable, IDSIEmbeddedSerializer
{
    private static readonly short FILEVER = 100;
    private static readonly short EmbeddedFILEVER = 100;

    /// <summary>
    /// Gets the vector type return the Image enum <see cref="VectorType"/> value
    /// </summary>
    public override VectorType VectorType => VectorType.Image;

    /// <summary>
    /// Gets a value indicating whether this symbol is always a filled object
    /// </summary>
    public override bool IsFilled => true;


    /// <summary>
    ///  Gets a value indicating whether this symbol is Image type - always true
    /// </summary>
    /// <returns>true</returns>
    public override bool IsImage => true;

    /// <summary>
    /// Gets or sets the type of image either EMF or a raster format
    /// </summary>
    public virtual ImageType ImageType { get; set; }

    /// <summary>
    /// Gets or sets the filename when the image is not embedded
    /// </summary>
    public string Filename { get; set; } = "";

    /// <summary>
    ///  Gets or sets the image size in bytes, when not embedded (ImageData)
    /// </summary>
    public int ImageSize { get; set; }

    /// <summary>
    /// Gets or sets the embedded image data
    /// </summary>
    public byte[] ImageData { get; set; } = Array.Empty<byte>();

    /// <summary>
    /// Gets or sets the EMF image data
    /// </summary>
    public EMFImage? EMF { get; set; }

    /// <summary>
    /// Gets or sets the Bitmap image data
    /// </summary>
    public SKBitmap? Bitmap { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SymbolImage"/> class.
    /// </summary>
    public SymbolImage()
    {
    }


    #region IDispose
    /// <summary>
    /// Dispose the class - suppresses the finalizer
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    protected virtual void Dispose(bool disposing)
    {
        // Fields are cleared after disposal so Paint skips drawing and a second Dispose does
        // nothing.
        if (EMF != null)
        {
            EMF.Dispose();
            EMF = null;
        }
        if (Bitmap != null)
        {
            Bitmap.Dispose();
            Bitmap = null;
        }
    }
    #endregion

    #region EVRALIX Serialization

    /// <summary>
    /// Reads the object from a serialized reader (<see cref="ProjectReader"/>)
    /// </summary>
    /// <param name="reader">object reader, <see cref="ProjectReader"/></param>
    public void Read(ProjectReader reader)
    {
        // The leading version field is read and ignored; the fields after it must stay in the same
        // order as Write emits them.
        reader.ReadInt16();
        ImageType = (ImageType)reader.ReadByte();

        Filename = reader.ReadString()!;
        ImageSize = reader.ReadInt32();
        // A null array becomes empty so LoadImage's length check never meets null.
        ImageData = reader.ReadByteArray() ?? Array.Empty<byte>();

        var nCoordinates = reader.ReadInt32();
        // The count sets the list capacity; a negative count makes the List constructor throw.
        Coordinates = new List<SKPoint>(nCoordinates);
        for (int i = 0; i < nCoordinates; i++)
        {
            Coordinates.Add((SKPoint)reader.ReadPoint());
        }

        // Called last, once type, filename and data are all set.
        LoadImage();
    }

    /// <summary>
    /// Write the serialized object to a <see cref="ProjectWriter"/> writer
    /// </summary>
    /// <param name="writer">writer <see cref="ProjectWriter"/></param>
    public int Write(ProjectWriter writer)
    {
        writer.Write(FILEVER);
        writer.Write((byte)ImageType);

        var length = writer.WriteString(Filename);
        writer.Write(ImageSize);
        length += writer.WriteBytes(ImageData);

        var Count = Coordinates.Count;
        writer.Write(Count);
        for (int i = 0; i < Count; ++i)
            writer.Write(Coordinates[i]);

        // version + type + image size + count + (8 bytes/coord)
        return 2 + 1 + 4 + 4 + length + 8 * Count;
    }

    /// <summary>
    /// Reads the embedded object format from a serialized reader (<see cref="ProjectReader"/>)
    /// </summary>
    /// <param name="reader">object reader, <see cref="ProjectReader"/></param>
    public void ReadEmbeddedFormat(ProjectReader reader)
    {
        reader.ReadInt16();
        ImageType = (ImageType)reader.ReadByte();

        ImageData = reader.ReadByteArray() ?? Array.Empty<byte>();
        // The embedded format stores no filename or size, so the size is taken from the data; an
        // empty array gives 0.
        ImageSize = ImageData.Length;

        var nCoordinates = reader.ReadInt32();
        Coordinates = new List<SKPoint>(nCoordinates);
        for (int i = 0; i < nCoordinates; i++)
        {
            Coordinates.Add((SKPoint)reader.ReadPoint());
        }

        LoadImage();
    }

    /// <summary>
    /// Write the embedded object format to a <see cref="ProjectWriter"/> writer
    /// </summary>
    /// <param name="writer">writer <see cref="ProjectWriter"/></param>
    public int WriteEmbeddedFormat(ProjectWriter writer)
    {
        writer.Write(EmbeddedFILEVER);
        writer.Write((byte)ImageType);

        var length = writer.WriteBytes(ImageData);

        var Count = Coordinates.Count;
        writer.Write(Count);
        for (int i = 0; i < Count; ++i)
            writer.Write(Coordinates[i]);

        return 11 + length + 8 * Count;
    }

    #endregion

    public override void Paint(SKCanvas g, ObjectAppearance Appearance)
    {
        var x1 = AdjustedX(0);
        var y1 = AdjustedY(0);
        var x2 = AdjustedX(1);
        var y2 = AdjustedY(1);

        float xLength = x2 - x1;
        float yLength = y2 - y1;

        // A zero extent on either axis skips painting, which also keeps a zero scale out of the
        // 1/scale below.
        if (xLength != 0 && yLength != 0)
        {
            // Image types not listed here draw nothing.
            switch (ImageType)
            {
                case ImageType.EMF:
                    PaintEMF(g, Appearance, xLength, yLength);
                    break;

                case ImageType.JPG:
                case ImageType.GIF:
                case ImageType.PNG:
                case ImageType.BMP:
                    PaintImage(g, Appearance, xLength, yLength);
                    break;
                default:
                    // ignore
                    break;
            }
        }
    }

    public void PaintEMF(SKCanvas canvas, ObjectAppearance appearance, float width, float height)
    {
        if (EMF != null)
        {
            if (EMF.ColorFilter is StatusColorFilter filter)
                filter.Status = appearance.ObjectStatus;

            var size = EMF.Header?.AdjustedSize ?? new SKSize(0,0);

            var emfWidth = size.Width;
            var emfHeight = size.Height;
            var scaleWidth = width / emfWidth;
            var scaleHeight = height / emfHeight;
            
            // Save and RestoreToCount keep this symbol's translate and scale from leaking into
            // later drawing.
            var count = canvas.Save();

            EMF.FillOverrideColor = appearance.ForegroundColor;
            EMF.DrawOverrideColor = appearance.BackgroundColor;
            // A border is drawn whenever the status is anything other than Default.
            EMF.BlackBorder = appearance.ObjectStatus != ObjectStatus.Default;

            if (scaleWidth < 0) x1 -= width;
            if (scaleHeight < 0) y1 -= height;

            canvas.Translate(x1, y1);
            canvas.Scale(scaleWidth, scaleHeight);

            // EMF ScalePen and ScaleBrush adjustments
            var scaleX = Math.Abs(scaleWidth);
            var scaleY = Math.Abs(scaleHeight);
            // The larger absolute axis scale is used, e.g. 2 and 0.5 give 2, so ImageScale is 0.5.
            var scale = scaleX > scaleY ? scaleX : scaleY;
            EMF.ImageScale = 1.0f / scale;

            EMF.DPIScale = ImageViewLayout.XRatio;

            EMF.Paint(canvas);
            
            canvas.RestoreToCount(count);
        }
    }

    public void PaintImage(SKCanvas g, ObjectAppearance appearance, float width, float height)
    {
        if (Bitmap != null)
        {
            // A fresh filter each paint, so the status always matches the current appearance.
            var filter = new StatusColorFilter
            {
                Status = appearance.ObjectStatus
            };

            float bitmapWidth = Bitmap.Width;
            float bitmapHeight = Bitmap.Height;
            var scaleWidth = width / bitmapWidth;
            var scaleHeight = height / bitmapHeight;
            var count = g.Save();

            g.Translate(x1, y1);
            g.Scale(scaleWidth, scaleHeight);

            var rotation = (float)appearance.Symbol.Rotation;
            // Rotation is in degrees, e.g. 90 becomes π/2; it is applied after Scale, so it turns
            // in scaled bitmap space.
            g.RotateRadians((float)(rotation * Math.PI / 180.0));

            if (filter.IsApplied)
            {
                // The filtered copy is disposed once drawn; the original Bitmap stays as it is.
                using var testBitmap = filter.FilterBitmap(Bitmap);
                g.DrawBitmap(testBitmap, 0, 0);
            }
            else
            {
                g.DrawBitmap(Bitmap, 0, 0);
            }

            g.RestoreToCount(count);
        }
    }


    #region IXmlReader

    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
        if (NodeName.Equals("ImageType"))
        {
            ImageType = ImageTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? "");
        }
        else if (NodeName.Equals("Filename"))
        {
            Filename = reader.ReadTextNodeValue(NodeName) ?? "";
        }
        else if (NodeName.Equals("ImageSize"))
        {
            ImageSize = reader.ReadIntNodeValue(NodeName);
        }
        else if (NodeName.Equals("ImageData_B64"))
        {
            ImageData = Base64Encoder.FromBase64(reader.ReadCDATANodeValue(NodeName)) ?? Array.Empty<byte>();
        }
        else if (NodeName.Equals("TL_Coordinate"))
        {
            // TL_Coordinate always goes to index 0 and BR_Coordinate is appended, so Paint finds
            // top-left at 0 and bottom-right at 1 whichever node comes first.
            if (Coordinates.Count > 0)
            {
                Coordinates.Insert(0, (SKPoint)reader.ReadAttributePointValue(NodeName));
            }
            else
            {
                Coordinates.Add((SKPoint)reader.ReadAttributePointValue(NodeName));
            }
        }
        else if (NodeName.Equals("BR_Coordinate"))
        {
            Coordinates.Add((SKPoint)reader.ReadAttributePointValue(NodeName));
        }
        else
        {
            return false;
        }

        return true;
    }

    void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
    {
        // Loading waits until every node is read, because type, filename and data arrive as
        // separate nodes.
        LoadImage();
    }
    #endregion

    /// <summary>
    /// Loads the image data which could be EMF or raster/bitmap format
    /// </summary>
    private void LoadImage()
    {
        Stream? stream = null;

        try
        {
            // A readable file on disk takes precedence over embedded ImageData; blank or missing
            // paths fall back to the embedded bytes.
            if (Filename != null && Filename.Trim().Length > 0 && File.Exists(Filename))
            {
                stream = new FileStream(Filename, FileMode.Open, FileAccess.Read);
            }
            else if (ImageData.Length != 0)
            {
                stream = new MemoryStream(ImageData);
            }

            if (stream != null)
            {
                switch (ImageType)
                {
                    case ImageType.EMF:
                        // The EMF gets a StatusColorFilter so PaintEMF can find it by type and set
                        // the object status before each paint.
                        EMF = new EMFImage(stream, new StatusColorFilter());
                        break;
                    case ImageType.JPG:
                    case ImageType.GIF:
                    case ImageType.PNG:
                    case ImageType.BMP:
                        Bitmap = SKBitmap.Decode(stream);
                        break;
                }
            }
        }
        catch
        {
            return;
        }
        finally
        {
            if (stream != null)
            {
                // The stream is closed as soon as decoding returns, so the decoded EMF or bitmap
                // must not keep reading from it later.
                stream.Close();
                stream.Dispose();
            }
        }
    }

}
