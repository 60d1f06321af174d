/*
 * Turns a type code read from an EMF stream into a record object, and gives every record a common
 * base with a type, a way to render and a disposal hook. GetRecord picks the record class in two
 * stages. Records that need the image when they are built (polylines, polygons, Béziers, move-to,
 * line-to, rectangles) are tried first, and only when an EMFImage is supplied. Every other type,
 * and those shape types when no image is given, goes through a second table. That table falls back
 * to EMFUndefinedRecord, so an unknown or unhandled type still yields an object.
 */
using System;
using EVRALIX.Draw.EMF.GDI;

namespace EVRALIX.Draw.EMF
{
    /// <summary>
    /// Base for every record type the factory can produce. A subclass supplies its RecordType and
    /// its Render logic, and overrides Dispose(bool) if it holds anything to release. The base
    /// class keeps no fields of its own.
    /// </summary>
    public abstract class EMFRecord : IGDIObject, IDisposable
    {

        /// <summary>
        /// Each subclass reports the kind of record it represents. TypeID is built from this value,
        /// so the two always agree.
        /// </summary>
        public abstract RecordType RecordType { get; }

        /// <summary>
        /// Plays the record back against the given image. The base class gives no default, so every
        /// concrete record must decide what rendering means for it, even if that is doing nothing.
        /// </summary>
        public abstract void Render(EMFImage emf);
        /// <summary>
        /// The integer value of the RecordType enum member, recomputed on each read. If the enum's
        /// numeric values change, TypeID changes with them.
        /// </summary>
        public int TypeID => (int)RecordType;
        /// <summary>
        /// Public half of the standard dispose pattern. It sends the work to the virtual overload
        /// with disposing set to true, so subclasses only override Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The base declares no finalizer, but a subclass might. Suppressing finalization here
            // stops that finalizer from running again after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty hook. A subclass that owns resources overrides it and releases managed ones only
        /// when disposing is true; the base does nothing in either case.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Builds the record object for one record whose type has already been read. It passes the
        /// reader and RecordLength straight to the chosen constructor, and emf as well for shape
        /// records. It returns null only when reader is null. Otherwise every path ends in a
        /// constructed object, because the second switch's default arm is never null, unless a
        /// constructor throws.
        /// </summary>
        public static EMFRecord GetRecord(EMFReader reader, RecordType type, int RecordLength, EMFImage emf = null)
        {

            // Starting at null is what lets the second stage know the first stage made no choice,
            // either because emf was absent or because the type was not a shape record.
            EMFRecord rec = null;

            // A null reader stops here, before any constructor is called, and the caller gets null
            // rather than an exception.
            if (reader == null) return null;

            // The shape records take the image as a constructor argument, so they are only built
            // when one is available. Example: with type EMR_LINETO and emf null, this block is
            // skipped. The second table has no EMR_LINETO arm, so the default arm produces an
            // EMFUndefinedRecord carrying EMR_LINETO.
            if (emf != null)
            {
                // First table, covering both the 32-bit and 16-bit point forms of each shape
                // record. The null default arm hands any other type on to the second stage instead
                // of turning it into an undefined record here.
                rec = type switch
                {
                    RecordType.EMR_POLYBEZIER => new EMR_PolyBezier(reader, RecordLength, emf),
                    RecordType.EMR_POLYGON => new EMR_Polygon(reader, RecordLength, emf),
                    RecordType.EMR_POLYLINE => new EMR_PolyLine(reader, RecordLength, emf),
                    RecordType.EMR_POLYBEZIERTO => new EMR_PolyBezierTo(reader, RecordLength, emf),
                    RecordType.EMR_POLYLINETO => new EMR_PolyLineTo(reader, RecordLength, emf),
                    RecordType.EMR_POLYPOLYLINE => new EMR_PolyPolyLine(reader, RecordLength, emf),
                    RecordType.EMR_POLYPOLYGON => new EMR_PolyPolygon(reader, RecordLength, emf),
                    RecordType.EMR_MOVETOEX => new EMR_MoveToEx(reader, RecordLength, emf),
                    RecordType.EMR_RECTANGLE => new EMR_Rectangle(reader, RecordLength, emf),
                    RecordType.EMR_LINETO => new EMR_LineTo(reader, RecordLength, emf),
                    RecordType.EMR_POLYBEZIER16 => new EMR_PolyBezier16(reader, RecordLength, emf),
                    RecordType.EMR_POLYGON16 => new EMR_Polygon16(reader, RecordLength, emf),
                    RecordType.EMR_POLYLINE16 => new EMR_PolyLine16(reader, RecordLength, emf),
                    RecordType.EMR_POLYBEZIERTO16 => new EMR_PolyBezierTo16(reader, RecordLength, emf),
                    RecordType.EMR_POLYLINETO16 => new EMR_PolyLineTo16(reader, RecordLength, emf),
                    RecordType.EMR_POLYPOLYLINE16 => new EMR_PolyPolyLine16(reader, RecordLength, emf),
                    RecordType.EMR_POLYPOLYGON16 => new EMR_PolyPolygon16(reader, RecordLength, emf),
                    _ => null,
                };
            }
            // Reached with rec still null either when emf was null or when the type matched none
            // of the shape arms. Both cases share the table below.
            if (rec == null)
            {
                // Second table. It maps the header, the EOF record, state setters, object creation
                // and selection, paths, clipping, text and bitmap records to their classes. Many
                // types are listed explicitly with EMFUndefinedRecord; those arms behave exactly
                // like the default arm and keep the original type. Every constructor here gets
                // only the reader and the length, so none of these records depend on an image
                // being supplied.
                rec = type switch
                {
                    RecordType.Undefined => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_HEADER => new EMFHeader(reader, RecordLength),
                    RecordType.EMR_SETWINDOWEXTEX => new EMR_SetWindowExtEx(reader, RecordLength),
                    RecordType.EMR_SETWINDOWORGEX => new EMR_SetWindowOrgEx(reader, RecordLength),
                    RecordType.EMR_SETVIEWPORTEXTEX => new EMR_SetViewportExtEx(reader, RecordLength),
                    RecordType.EMR_SETVIEWPORTORGEX => new EMR_SetViewPortOrgEx(reader, RecordLength),
                    RecordType.EMR_SETBRUSHORGEX => new EMR_SetBrushOrgEx(reader, RecordLength),
                    RecordType.EMR_EOF => new EMR_EOF(reader, RecordLength),
                    RecordType.EMR_SETPIXELV => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETMAPPERFLAGS => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETMAPMODE => new EMR_SetMapMode(reader, RecordLength),
                    RecordType.EMR_SETBKMODE => new EMR_SetBkMode(reader, RecordLength),
                    RecordType.EMR_SETPOLYFILLMODE => new EMR_SetPolyFillMode(reader, RecordLength),
                    RecordType.EMR_SETROP2 => new EMR_SetROP2(reader, RecordLength),
                    RecordType.EMR_SETSTRETCHBLTMODE => new EMR_SetStretchBLTMode(reader, RecordLength),
                    RecordType.EMR_SETTEXTALIGN => new EMR_SetTextAlign(reader, RecordLength),
                    RecordType.EMR_SETCOLORADJUSTMENT => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETTEXTCOLOR => new EMR_SetTextColor(reader, RecordLength),
                    RecordType.EMR_SETBKCOLOR => new EMR_SetBkColor(reader, RecordLength),
                    RecordType.EMR_OFFSETCLIPRGN => new EMR_OffsetClipRgn(reader, RecordLength),
                    RecordType.EMR_SETMETARGN => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_EXCLUDECLIPRECT => new EMR_ExcludeClipRect(reader, RecordLength),
                    RecordType.EMR_INTERSECTCLIPRECT => new EMR_IntersectClipRect(reader, RecordLength),
                    RecordType.EMR_SCALEVIEWPORTEXTEX => new EMR_ScaleViewPortExtEx(reader, RecordLength),
                    RecordType.EMR_SCALEWINDOWEXTEX => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SAVEDC => new EMR_SaveDC(reader, RecordLength),
                    RecordType.EMR_RESTOREDC => new EMR_RestoreDC(reader, RecordLength),
                    RecordType.EMR_SETWORLDTRANSFORM => new EMR_SetWorldTransform(reader, RecordLength),
                    RecordType.EMR_MODIFYWORLDTRANSFORM => new EMR_ModifyWorldTransform(reader, RecordLength),
                    RecordType.EMR_SELECTOBJECT => new EMR_SelectObject(reader, RecordLength),
                    RecordType.EMR_CREATEPEN => new EMR_CreatePen(reader, RecordLength),
                    RecordType.EMR_CREATEBRUSHINDIRECT => new EMR_CreateBrushIndirect(reader, RecordLength),
                    RecordType.EMR_DELETEOBJECT => new EMR_DeleteObject(reader, RecordLength),
                    RecordType.EMR_ANGLEARC => new EMR_AngleArc(reader, RecordLength),
                    RecordType.EMR_ELLIPSE => new EMR_Ellipse(reader, RecordLength),
                    RecordType.EMR_ROUNDRECT => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_ARC => new EMR_Arc(reader, RecordLength),
                    RecordType.EMR_CHORD => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_PIE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SELECTPALETTE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_CREATEPALETTE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETPALETTEENTRIES => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_RESIZEPALETTE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_REALIZEPALETTE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_EXTFLOODFILL => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_ARCTO => new EMR_ArcTo(reader, RecordLength),
                    RecordType.EMR_POLYDRAW => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETARCDIRECTION => new EMR_SetArcDirection(reader, RecordLength),
                    RecordType.EMR_SETMITERLIMIT => new EMR_SetMiterLimit(reader, RecordLength),
                    RecordType.EMR_BEGINPATH => new EMR_BeginPath(reader, RecordLength),
                    RecordType.EMR_ENDPATH => new EMR_EndPath(reader, RecordLength),
                    RecordType.EMR_CLOSEFIGURE => new EMR_CloseFigure(reader, RecordLength),
                    RecordType.EMR_FILLPATH => new EMR_FillPath(reader, RecordLength),
                    RecordType.EMR_STROKEANDFILLPATH => new EMR_StrokeAndFillPath(reader, RecordLength),
                    RecordType.EMR_STROKEPATH => new EMR_StrokePath(reader, RecordLength),
                    RecordType.EMR_FLATTENPATH => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_WIDENPATH => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SELECTCLIPPATH => new EMR_SelectClipPath(reader, RecordLength),
                    RecordType.EMR_ABORTPATH => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_COMMENT => new EMR_Comment(reader, RecordLength),
                    RecordType.EMR_FILLRGN => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_FRAMERGN => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_INVERTRGN => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_PAINTRGN => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_EXTSELECTCLIPRGN => new EMR_ExtSelectClipRgn(reader, RecordLength),
                    RecordType.EMR_BITBLT => new EMR_BITBLT(reader, RecordLength),
                    RecordType.EMR_STRETCHBLT => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_MASKBLT => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_PLGBLT => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETDIBITSTODEVICE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_STRETCHDIBITS => new EMR_StretchDIBits(reader, RecordLength),
                    RecordType.EMR_EXTCREATEFONTINDIRECTW => new EMR_ExtCreateFontIndirectW(reader, RecordLength),
                    RecordType.EMR_EXTTEXTOUTA => new EMR_ExtTextOutA(reader, RecordLength),
                    RecordType.EMR_EXTTEXTOUTW => new EMR_ExtTextOutW(reader, RecordLength),
                    RecordType.EMR_POLYDRAW16 => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_CREATEMONOBRUSH => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_CREATEDIBPATTERNBRUSHPT => new EMR_CreateDibPatternBrushPT(reader, RecordLength),
                    RecordType.EMR_EXTCREATEPEN => new EMR_ExtCreatePen(reader, RecordLength),
                    RecordType.EMR_POLYTEXTOUTA => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_POLYTEXTOUTW => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETICMMODE => new EMR_SetICMMode(reader, RecordLength),
                    RecordType.EMR_CREATECOLORSPACE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETCOLORSPACE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_DELETECOLORSPACE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_GLSRECORD => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_GLSBOUNDEDRECORD => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_PIXELFORMAT => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_DRAWESCAPE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_EXTESCAPE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SMALLTEXTOUT => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_FORCEUFIMAPPING => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_NAMEDESCAPE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_COLORCORRECTPALETTE => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETICMPROFILEA => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETICMPROFILEW => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_ALPHABLEND => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETLAYOUT => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_TRANSPARENTBLT => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_GRADIENTFILL => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETLINKEDUFIS => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_SETTEXTJUSTIFICATION => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_COLORMATCHTOTARGETW => new EMFUndefinedRecord(type, reader, RecordLength),
                    RecordType.EMR_CREATECOLORSPACEW => new EMFUndefinedRecord(type, reader, RecordLength),
                    _ => new EMFUndefinedRecord(type, reader, RecordLength),
                };
            }

            // Non-null unless reader was null.
            return rec;
        }

    }

}
