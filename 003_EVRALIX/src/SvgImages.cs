/*
 * Holds application icon locations as Avalonia asset URIs and turns SVG drawings into Skia raster
 * images. Each property only stores a Uri, created when the class is first used; no file is read
 * until a caller passes a location to one of the loaders. The loaders parse the drawing with
 * Svg.Skia's SKSvg, take its recorded SKPicture, and rasterize it with SKImage.FromPicture at a
 * requested or natural size. They differ in the source they read (file path, asset URI or stream)
 * and in whether they report failure by exception or by returning null.
 */
using System;
using System.IO;
using EVRALIX;
using EVRALIX.Workbench;
using Svg.Skia;
using SkiaSharp;

namespace EVRALIX {

    /// <summary>
    /// Has no fields of its own; the only mutable state is the settable icon properties, which any
    /// code can reassign, so a replaced value is what every later reader sees.
    /// </summary>
    public static class SvgImages {
        #region singlePanel layout
        /// <summary>
        /// In the avares scheme the authority, RalneVel, names the assembly whose Avalonia
        /// resources are searched, so each referenced SVG must be built as a resource of that
        /// assembly under the SvgImages folder.
        /// </summary>
        public static object Panel2_Horizontal { get; set; } = new Uri("avares://RalneVel/SvgImages/2PanelHorizontal.svg");
        public static object Panel2_Vertical { get; set; } = new Uri("avares://RalneVel/SvgImages/2PanelVertical.svg");
        public static object Panel3_Horizontal { get; set; } = new Uri("avares://RalneVel/SvgImages/3PanelHorizontal.svg");
        public static object Panel3_vertical { get; set; } = new Uri("avares://RalneVel/SvgImages/3PanelVertical.svg");
        public static object Panel4 { get; set; } = new Uri("avares://RalneVel/SvgImages/4Panel.svg");
        public static object Panel5_2X3Horizontal { get; set; } = new Uri("avares://RalneVel/SvgImages/5Panel2x3Horizontal.svg");
        public static object Panel5_2X3Vertical { get; set; } = new Uri("avares://RalneVel/SvgImages/5Panel2x3Vertical.svg");
        public static object Panel5_3X2Horizontal { get; set; } = new Uri("avares://RalneVel/SvgImages/5Panel3x2Horizontal.svg");
        public static object Panel5_3X2Vertical { get; set; } = new Uri("avares://RalneVel/SvgImages/5Panel3x2Vertical.svg");
        public static object Panel6_horizontal { get; set; } = new Uri("avares://RalneVel/SvgImages/6PanelHorizontal.svg");
        public static object Panel6_vertical { get; set; } = new Uri("avares://RalneVel/SvgImages/6PanelVertical.svg");
        #endregion
        #region svg images
        /// <summary>
        /// The properties are typed object, so passing one to LoadSvg or to the Uri overload of
        /// LoadSvgAsSkImage needs an explicit cast to Uri, and that cast throws
        /// InvalidCastException if a setter has stored a value of another type.
        /// </summary>
        public static object Application { get; set; } = new Uri("avares://RalneVel/SvgImages/application.svg");
        public static object ApplicationBrowse { get; set; } = new Uri("avares://RalneVel/SvgImages/application-browse.svg");
        public static object ApplicationOpen { get; set; } = new Uri("avares://RalneVel/SvgImages/application-open.svg");
        public static object ApplicationRemove { get; set; } = new Uri("avares://RalneVel/SvgImages/application-remove.svg");
        /// <summary>
        /// Files with a 16, 24 or 32 suffix are separate drawings for each size, and the loaders
        /// never choose a size variant themselves; the caller picks the property.
        /// </summary>
        public static object AppMenuButton { get; set;} = new Uri("avares://RalneVel/SvgImages/AppMenuButton16.svg");
        public static object ArrowsDownGray { get; set;} = new Uri("avares://RalneVel/SvgImages/ArrowsDownGray.svg");
        public static object ArrowsUp { get; set;} = new Uri("avares://RalneVel/SvgImages/ArrowsUp.svg");
        public static object ArrowsUpGray { get; set; } = new Uri("avares://RalneVel/SvgImages/ArrowsUpGray.svg");
        public static object BitTest { get; set; } = new Uri("avares://RalneVel/SvgImages/BITTest.svg");
        public static object ButtonError { get; set; } = new Uri("avares://RalneVel/SvgImages/button-error.svg");
        public static object CategoryMenuItem { get; set; } = new Uri("avares://RalneVel/SvgImages/CategoryMenuItem.svg");
        public static object ColumnLeftEdit { get; set; } = new Uri("avares://RalneVel/SvgImages/column-left-edit.svg");
        public static object Comment { get; set; } = new Uri("avares://RalneVel/SvgImages/comment.svg");
        public static object Comment24 { get; set; } = new Uri("avares://RalneVel/SvgImages/comment24.svg");
        public static object Component { get; set; } = new Uri("avares://RalneVel/SvgImages/Component16.svg");
        public static object Components { get; set; } = new Uri("avares://RalneVel/SvgImages/Components16.svg");
        public static object DataConverter { get; set; } = new Uri("avares://RalneVel/SvgImages/data-converter.svg");
        public static object DatabaseGear { get; set; } = new Uri("avares://RalneVel/SvgImages/database-gear.svg");
        public static object DatabaseRefresh { get; set; } = new Uri("avares://RalneVel/SvgImages/database-refresh.svg");
        public static object DatabaseUpdate { get; set; } = new Uri("avares://RalneVel/SvgImages/database-update.svg");
        public static object DiagProcTest { get; set; } = new Uri("avares://RalneVel/SvgImages/DiagProcTest.svg");
        public static object Documents { get; set; } = new Uri("avares://RalneVel/SvgImages/documents.svg");
        public static object DocumentTextPrinter { get; set; } = new Uri("avares://RalneVel/SvgImages/document-text-printer.svg");
        public static object DocumentsInfo { get; set; } = new Uri("avares://RalneVel/SvgImages/documents-info.svg");
        public static object EffectsTest { get; set; } = new Uri("avares://RalneVel/SvgImages/efftest.svg");
        public static object eXpressDoc { get; set; } = new Uri("avares://RalneVel/SvgImages/eXpressDoc.svg");
        public static object ExternalConnection { get; set; } = new Uri("avares://RalneVel/SvgImages/ExternalConnection.svg");
        public static object Eye { get; set; } = new Uri("avares://RalneVel/SvgImages/eye.svg");
        public static object EyeNo { get; set; } = new Uri("avares://RalneVel/SvgImages/eye-no.svg");
        /// <summary>
        /// FaultGroup and FailureMode both point at FailureMode.svg, so they show the same picture
        /// and editing that file changes both icons.
        /// </summary>
        public static object FaultGroup { get; set; } = new Uri("avares://RalneVel/SvgImages/FailureMode.svg");
        public static object FailureMode { get; set; } = new Uri("avares://RalneVel/SvgImages/FailureMode.svg");
        public static object FeedbackfFolder16 { get; set; } = new Uri("avares://RalneVel/SvgImages/Feedbackfolder16.svg");
        public static object FolderOpen { get; set; } = new Uri("avares://RalneVel/SvgImages/folder-open.svg");
        public static object Folder { get; set; } = new Uri("avares://RalneVel/SvgImages/folder.svg");
        public static object FolderComment { get; set; } = new Uri("avares://RalneVel/SvgImages/folder-comment.svg");
        public static object Function { get; set; } = new Uri("avares://RalneVel/SvgImages/Function.svg");
        public static object GearInfo32 { get; set; } = new Uri("avares://RalneVel/SvgImages/gear-info32.svg");
        public static object GroupTest { get; set; } = new Uri("avares://RalneVel/SvgImages/GroupTest.svg");
        public static object HierTest { get; set; } = new Uri("avares://RalneVel/SvgImages/HierTest.svg");
        public static object HistoryBack { get; set; } = new Uri("avares://RalneVel/SvgImages/history-back.svg");
        public static object Image { get; set; } = new Uri("avares://RalneVel/SvgImages/image.svg");
        public static object Images { get; set; } = new Uri("avares://RalneVel/SvgImages/images.svg");
        public static object InspectTest { get; set; } = new Uri("avares://RalneVel/SvgImages/InspectTest.svg");
        public static object InternalConnection { get; set; } = new Uri("avares://RalneVel/SvgImages/InternalConnection.svg");
        public static object Layout { get; set; } = new Uri("avares://RalneVel/SvgImages/layout.svg");
        /// <summary>
        /// Property names do not always match file stems; LicenseFail, for example, reads
        /// license-user-forbidden.svg, so search by file name when replacing an image.
        /// </summary>
        public static object LicenseFail { get; set; } = new Uri("avares://RalneVel/SvgImages/license-user-forbidden.svg");
        public static object Linechart2DDots16 { get; set; } = new Uri("avares://RalneVel/SvgImages/LineChart2D-Dots16.svg");
        public static object LinkGear { get; set; } = new Uri("avares://RalneVel/SvgImages/link-gear.svg");
        public static object LogsArrowDown { get; set; } = new Uri("avares://RalneVel/SvgImages/logs-arrow-down.svg");
        public static object LogsTime { get; set; } = new Uri("avares://RalneVel/SvgImages/logs-time.svg");
        public static object MpTest { get; set; } = new Uri("avares://RalneVel/SvgImages/mptest.svg");
        public static object Net { get; set; } = new Uri("avares://RalneVel/SvgImages/net.svg");
        public static object OpTest { get; set; } = new Uri("avares://RalneVel/SvgImages/OpTest.svg");
        public static object Overlay { get; set; } = new Uri("avares://RalneVel/SvgImages/Overlay.svg");
        public static object Padlock { get; set; } = new Uri("avares://RalneVel/SvgImages/padlock.svg");
        public static object Ports { get; set; } = new Uri("avares://RalneVel/SvgImages/ports.svg");
        public static object ProbeTest { get; set; } = new Uri("avares://RalneVel/SvgImages/ProbeTest.svg");
        public static object QueryInfo { get; set; } = new Uri("avares://RalneVel/SvgImages/query-info.svg");
        public static object RepairsSolid16 { get; set; } = new Uri("avares://RalneVel/SvgImages/RepairsSolid16.svg");
        public static object Report { get; set; } = new Uri("avares://RalneVel/SvgImages/report.svg");
        public static object ReportOpenPrinter { get; set; } = new Uri("avares://RalneVel/SvgImages/report-open-printer.svg");
        public static object ResolutionHistory16 { get; set; } = new Uri("avares://RalneVel/SvgImages/ResolutionHistory16.svg");
        public static object ResolutionSolid16 { get; set; } = new Uri("avares://RalneVel/SvgImages/ResolutionSolid16.svg");
        public static object RotateLeft { get; set; } = new Uri("avares://RalneVel/SvgImages/rotate-left.svg");
        public static object RotateRight { get; set; } = new Uri("avares://RalneVel/SvgImages/rotate-right.svg");
        public static object ScreenCloseWindow { get; set; } = new Uri("avares://RalneVel/SvgImages/screen-close-window.svg");
        public static object ScreenMediaPlay { get; set; } = new Uri("avares://RalneVel/SvgImages/screen-media-play.svg");
        public static object ScreenSettings { get; set; } = new Uri("avares://RalneVel/SvgImages/screen-settings.svg");
        public static object SecurityError { get; set; } = new Uri("avares://RalneVel/SvgImages/secure-error.svg");
        public static object SessionOpen { get; set; } = new Uri("avares://RalneVel/SvgImages/Session-Open.svg");
        /// <summary>
        /// Session32 reads Session.svg, which has no size suffix, while Session16 reads
        /// Session16.svg.
        /// </summary>
        public static object Session32 { get; set; } = new Uri("avares://RalneVel/SvgImages/Session.svg");
        public static object Session16 { get; set; } = new Uri("avares://RalneVel/SvgImages/Session16.svg");
        public static object SigTest { get; set; } = new Uri("avares://RalneVel/SvgImages/SigTest.svg");
        public static object SinglePanel { get; set; } = new Uri("avares://RalneVel/SvgImages/SinglePanel.svg");
        public static object SortTextDown { get; set; } = new Uri("avares://RalneVel/SvgImages/sort-text-down.svg");
        public static object SortTextUp { get; set; } = new Uri("avares://RalneVel/SvgImages/sort-text-up.svg");
        public static object SymbolCancelRed { get; set; } = new Uri("avares://RalneVel/SvgImages/symbol-cancel-red.svg");
        public static object SymbolCancelSilver { get; set; } = new Uri("avares://RalneVel/SvgImages/symbol-cancel-silver.svg");
        public static object SymbolMinus { get; set; } = new Uri("avares://RalneVel/SvgImages/symbol-minus.svg");
        public static object SymbolOkGreen { get; set; } = new Uri("avares://RalneVel/SvgImages/symbol-ok-green.svg");
        public static object SymbolOkSilver { get; set; } = new Uri("avares://RalneVel/SvgImages/symbol-ok-silver.svg");
        public static object SymbolPlus { get; set; } = new Uri("avares://RalneVel/SvgImages/symbol-plus.svg");
        public static object SymbolUpdate16 { get; set; } = new Uri("avares://RalneVel/SvgImages/symbol-update16.svg");
        public static object TableAdd2 { get; set; } = new Uri("avares://RalneVel/SvgImages/table-add-2.svg");
        public static object TableAdd { get; set; } = new Uri("avares://RalneVel/SvgImages/table-add.svg");
        public static object TableGear { get; set; } = new Uri("avares://RalneVel/SvgImages/table-gear.svg");
        public static object TableRemove { get; set; } = new Uri("avares://RalneVel/SvgImages/table-remove.svg");
        public static object TableGood { get; set; } = new Uri("avares://RalneVel/SvgImages/TableGood.svg");
        public static object TableMissing { get; set; } = new Uri("avares://RalneVel/SvgImages/TableMissing.svg");
        public static object TableOld { get; set; } = new Uri("avares://RalneVel/SvgImages/TableOld.svg");
        public static object Tables { get; set; } = new Uri("avares://RalneVel/SvgImages/tables.svg");
        public static object Test16 { get; set; } = new Uri("avares://RalneVel/SvgImages/Test16.svg");
        public static object TestFolderClosed { get; set; } = new Uri("avares://RalneVel/SvgImages/test-folder-closed.svg");
        public static object TestFolderOpen { get; set; } = new Uri("avares://RalneVel/SvgImages/test-folder-open.svg");
        public static object TestResultsConfig { get; set; } = new Uri("avares://RalneVel/SvgImages/TestResultsConfig.svg");
        public static object Ticket3_16 { get; set; } = new Uri("avares://RalneVel/SvgImages/Ticket-3-16.svg");
        /// <summary>
        /// Ticket3_32 reads Ticket-3.svg without a size suffix, and its 16-pixel pair reads
        /// Ticket-3-16.svg.
        /// </summary>
        public static object Ticket3_32 { get; set; } = new Uri("avares://RalneVel/SvgImages/Ticket-3.svg");
        public static object TicketConfig { get; set; } = new Uri("avares://RalneVel/SvgImages/Ticket-Config.svg");
        /// <summary>
        /// The enabled and disabled pairing is carried by the property names: TypeAsGoDisable reads
        /// TypeAsGo.svg, while TypeAsGoEnable reads TypeAsGoEnable.svg.
        /// </summary>
        public static object TypeAsGoDisable { get; set; } = new Uri("avares://RalneVel/SvgImages/TypeAsGo.svg");
        public static object TypeAsGoEnable { get; set; } = new Uri("avares://RalneVel/SvgImages/TypeAsGoEnable.svg");
        public static object UserAdd { get; set; } = new Uri("avares://RalneVel/SvgImages/user-add-2.svg");
        public static object UserProfile { get; set; } = new Uri("avares://RalneVel/SvgImages/user-profile.svg");
        public static object UserRemove { get; set; } = new Uri("avares://RalneVel/SvgImages/user-remove-2.svg");
        public static object UserInitTest { get; set; } = new Uri("avares://RalneVel/SvgImages/UserInitTest.svg");
        public static object UsersManWomanPadlock { get; set; } = new Uri("avares://RalneVel/SvgImages/users-man-woman-padlock.svg");
        public static object UsersManWoman { get; set; } = new Uri("avares://RalneVel/SvgImages/users-man-woman.svg");
        public static object ViewFullScreen { get; set; } = new Uri("avares://RalneVel/SvgImages/view-full-screen.svg");
        public static object WindowText16 { get; set; } = new Uri("avares://RalneVel/SvgImages/WindowText16.svg");
        public static object Workbench { get; set; } = new Uri("avares://RalneVel/SvgImages/Workbench.svg");
        public static object Workbench24 { get; set; } = new Uri("avares://RalneVel/SvgImages/Workbench24.svg");
        public static object ZoomIn { get; set; } = new Uri("avares://RalneVel/SvgImages/zoom-in.svg");
        public static object ZoomOut { get; set; } = new Uri("avares://RalneVel/SvgImages/zoom-out.svg");
        public static object FitScreen { get; set; } = new Uri("avares://RalneVel/SvgImages/FitScreen.svg");
        public static object FitWidth { get; set; } = new Uri("avares://RalneVel/SvgImages/FitWidth.svg");
        public static object SymbolArrowUp { get; set; } = new Uri("avares://RalneVel/SvgImages/symbol-arrow-up.svg");
        public static object SymbolArrowDown { get; set; } = new Uri("avares://RalneVel/SvgImages/symbol-arrow-down.svg");
        /// <summary>
        /// FolderClosed16 and FolderOpen16 are separate files from Folder and FolderOpen, which
        /// read folder.svg and folder-open.svg.
        /// </summary>
        public static object FolderClosed16 { get; set; } = new Uri("avares://RalneVel/SvgImages/FolderClosed16.svg");
        public static object FolderOpen16 { get; set; } = new Uri("avares://RalneVel/SvgImages/FolderOpen16.svg");
        #endregion

        /// <summary>
        /// Rasterizes an SVG read from a file path. It throws InvalidOperationException when
        /// loading fails, whereas the Uri and stream loaders return null instead. Each target
        /// dimension may be given alone, and the missing one falls back to the picture's cull
        /// rectangle. Example: a cull rectangle of 24.8 by 16.3 with targetWidth 32 gives a 32 by
        /// 16 image, because the int cast truncates toward zero.
        /// </summary>
        public static SKImage? LoadSvgAsSkImage(string svgPath, int? targetWidth = null, int? targetHeight = null) {
            // The using declaration disposes the SKSvg when the method returns, which is after the
            // image has been created from its picture.
            using var svg = new SKSvg();
            if(svg.Load(svgPath) == null || svg.Picture == null) {
                throw new InvalidOperationException("Failed to load SVG") ;
            }
            SkiaSharp.SKPicture? skpicture = svg.Picture;
            // CullRect holds the bounds recorded with the picture; its float width and height
            // become the output size when no target is given.
            var bounds = skpicture.CullRect;
            // If a dimension is missing and the cull rectangle has zero size there, that dimension
            // becomes 0 and is passed to FromPicture unchanged.
            var width = targetWidth ?? (int)bounds.Width;
            var height = targetHeight ?? (int)bounds.Height;
            var imageSize = new SkiaSharp.SKSizeI(width, height);
            // Only the dimensions are passed and no transform matrix, so a target size that
            // differs from the cull rectangle sets the canvas size rather than applying any
            // scaling of its own.
            return SkiaSharp.SKImage.FromPicture(skpicture, imageSize);
        }

        /// <summary>
        /// Returns the parsed SKSvg itself rather than an image, so the caller owns it and must
        /// dispose it. It is the one loader whose result keeps the SKSvg alive. The asset stream is
        /// closed on return on both the success and the failure path.
        /// </summary>
        public static SKSvg LoadSvg(Uri assetUri) {
            // AssetLoader.Open resolves the avares URI against the Avalonia resources of the
            // assembly named in its authority.
            using var assetStream = Avalonia.Platform.AssetLoader.Open(assetUri);
            var svg = new SKSvg();
            if(svg.Load(assetStream) == null || svg.Picture == null) {
                // Here svg is not under a using declaration, because on success it is returned.
                // The failure path therefore disposes it explicitly before throwing; otherwise the
                // rejected object would be left undisposed.
                svg.Dispose();
                throw new InvalidOperationException("Failed to load SVG");
             }
            return svg;
        }
        /// <summary>
        /// Sizes the image the same way as the path overload, but it reads an Avalonia asset and
        /// reports a failed parse by returning null instead of throwing. Callers must null-check
        /// the result. Any exception raised while opening the asset itself is not caught here and
        /// reaches the caller.
        /// </summary>
        public static SKImage? LoadSvgAsSkImage(Uri assetUri, int? targetWidth= null, int? targetHeight = null) {
            using var assetStream = Avalonia.Platform.AssetLoader.Open(assetUri);
            using var svg = new SKSvg();
            // Both a null Load result and a null Picture lead to null, so FromPicture below is
            // only ever called with a non-null picture.
            if (svg.Load(assetStream) == null || svg.Picture == null) return null;
            // Takes the same cull-rectangle fallback as the path overload, with the int cast
            // truncating each dimension.
            var bounds = svg.Picture.CullRect;
            var width = targetWidth ?? (int)bounds.Width;
            var height = targetHeight ?? (int)bounds.Height;
            var imageSize = new SkiaSharp.SKSizeI(width, height);
            return SkiaSharp.SKImage.FromPicture(svg.Picture, imageSize);
        }
        /// <summary>
        /// Rasterizes an SVG from a stream the caller supplies. The stream is read but not disposed
        /// here, so the caller keeps ownership and must close it. A null stream or a failed parse
        /// returns null. Unlike the other loaders, the size never comes from the cull rectangle. It
        /// defaults to 16 by 16, so a 48 by 48 drawing loaded without sizes still produces a 16 by
        /// 16 image.
        /// </summary>
        public static SKImage? LoadSvgFromStream(Stream? stream, int targetWidth = 16, int targetHeight = 16) {
            if (stream == null) return null;
            using var svg = new SKSvg();
            // The Picture check guarantees that FromPicture receives a non-null picture; either
            // failure returns null rather than throwing.
            if (svg.Load(stream) == null || svg.Picture == null) return null;
            var imageSize = new SKSizeI(targetWidth, targetHeight);
            return SKImage.FromPicture(svg.Picture, imageSize);
        }
        
    }

}
