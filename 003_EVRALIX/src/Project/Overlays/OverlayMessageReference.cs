/*
 * Links a view to a popup message by its ID and holds one or more placed instances of that
 * message. Each instance is painted onto the layout's Skia canvas, together with its leader lines,
 * after its page position is mapped through rotation (mirrored against 10000), scale, drag and
 * offset. Changes to MessageID or Instances set UpdateRequired, and each change of UpdateRequired
 * raises UpdateStateChanged. On XML import, InitializeReader reads the ID and looks up the Message
 * before Import adds Instance nodes; WriteXml writes the ID and the instances but not the Message
 * itself.
 */
using Avalonia;
using EVRALIX.Draw;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Views;
using EVRALIX.Workbench;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.Xml;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Xml;

namespace EVRALIX.Project.Overlays
{
    /*	Class OverlayMessageReference
	 *	Reference data for managing overlay messages associated with a view
	 * 
	 *	Note the Message property gets added dynamically.  The serialized component references an ID that
	 *	is kept for each message in the overlay subsystem.
	 */

    public class OverlayMessageReference : IXmlReader, IXmlReaderPreProcess
    {
        /// <summary>
        /// Raised on every change of UpdateRequired, including a change back to false.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        #region PublicProperties
        #region MessageID
        private int _messageID;

        /// <summary>
        /// A new ID sets UpdateRequired but leaves Message unchanged, so Message can refer to a
        /// different ID until it is reassigned.
        /// </summary>
        public int MessageID
        {
            get
            {
                return _messageID;
            }
            set
            {
                if (_messageID == value)
                    return;

                _messageID = value;
                UpdateRequired = true;
            }
        }

        #endregion
        #region Instances
        private List<OverlayMessageReferenceInstance> _instances;

        /// <summary>
        /// Only replacing the list counts as a change; adding to or removing from the existing list
        /// does not set UpdateRequired.
        /// </summary>
        public List<OverlayMessageReferenceInstance> Instances
        {
            get
            {
                return _instances;
            }
            set
            {
                if (_instances != value)
                {
                    _instances = value;
                    UpdateRequired = true;
                }
            }
        }
        #endregion
        #region UpdateRequired
        private bool _updateRequired;

        /// <summary>
        /// Setting the current value again is ignored, so listeners are told about each transition
        /// once.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return _updateRequired;
            }
            set
            {
                if (_updateRequired == value)
                    return;

                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        #endregion
        #endregion

        #region Constructor

        /// <summary>
        /// The ID -1 and an empty list are the starting state for XML import, which fills both
        /// through InitializeReader and Import.
        /// </summary>
        public OverlayMessageReference() 
        {
            _messageID = -1;
            Message = null;
            _instances = new List<OverlayMessageReferenceInstance>();
        }

        /// <summary>
        /// Starts with one default instance; message must not be null because its ID is read
        /// straight away.
        /// </summary>
        public OverlayMessageReference(Message message)
        {
            _messageID = message.ID;
            this.Message = message;
            _instances = new List<OverlayMessageReferenceInstance> { new OverlayMessageReferenceInstance() };
        }

        #endregion
        #region Message property

        private Message _message;

        public Message Message
        {
            get { return _message; }
            set { _message = value; }
        }

        #endregion

        #region Paint
        /// <summary>
        /// Nothing is drawn without a layout, a visible message or a canvas. The larger of the two
        /// ratios is used, so the message is sized the same way on both axes. For each instance the
        /// leader lines are painted before the box, so the box covers their ends.
        /// </summary>
        public void PaintMessage(ImageViewLayout layout, Point offset, string rootPath, float xratio, float yratio)
        {
            if (layout == null || Message == null || !Message.IsVisible)
                return;
            SKCanvas canvas = layout.Canvas;
            Scale scale = layout.Scale;

            if (canvas is null)
                return;

            float ratio = Math.Max(xratio, yratio);

            foreach (OverlayMessageReferenceInstance instance in _instances)
            {
                // The same measured size drives both the position calculation and the leader-line
                // painting.
                SKSize measuredSize = Message.GetMeasuredSize(ratio);
                Size size = new((double)measuredSize.Width, (double)measuredSize.Height);
                Point rotatedPoint = GetRotatedMessagePoint(instance, layout.Rotation, scale, offset, size);
                // Any exception from leader-line painting is discarded, so the message box for
                // this instance is still drawn.
                try
                {
                    SKPoint lastPoint = SKPoint.Empty;
                    SKPoint sOffset = new((float)offset.X, (float)offset.Y);
                    SKPoint messageLocation = new((float)rotatedPoint.X, (float)rotatedPoint.Y);
                    foreach (LeaderLine line in instance.LeaderLines)
                    {
                        line.Paint(canvas, measuredSize, messageLocation, lastPoint, layout.Rotation, scale, sOffset);
                    }
                }
                catch { }

                Message.PaintMessage(canvas, new SKPoint((float)rotatedPoint.X, (float)rotatedPoint.Y), rootPath, ratio, instance.IsSelected);
            }
        }

        /// <summary>
        /// Each leader line's last point has its X clamped into the box span, inset by half the box
        /// height on each side. The midpoint of the lowest and highest clamped X is then returned.
        /// Example: left 100, width 200, halfHeight 10 gives the range 110 to 290. Leaders ending
        /// at X 50 and X 400 clamp to 110 and 290, giving 200, which is then divided by XScale.
        /// Every leader line must have at least one point, or [^1] throws.
        /// </summary>
        public static Point LeaderMiddlePoint(OverlayMessageReferenceInstance instance, Avalonia.Size measuredSize, Scale scale)
        {
            double halfHeight = measuredSize.Height / 2;
            double lowX = double.MaxValue;
            double highX = double.MinValue;
            double left = instance.Location.X * scale.XScale;
            double width = measuredSize.Width;

            foreach (LeaderLine leaderLine in instance.LeaderLines)
            {
                List<SKPoint> leaderPoints = leaderLine.Points;
                SKPoint leader = leaderPoints[^1];
                double thisX;

                if (leader.X < left + halfHeight)
                    thisX = left + halfHeight;
                else if (leader.X > left + width - halfHeight)
                    thisX = left + width - halfHeight;
                else
                    thisX = leader.X;

                if (thisX < lowX)
                    lowX = thisX;

                if (thisX > highX)
                    highX = thisX;
            }

            // With no leader lines the horizontal middle of the message box is used instead.
            if (lowX > highX)
                lowX = highX = left + (width / 2);

            // X is divided back out of screen scale into page units; Y is half the height below
            // the top, also in page units.
            return new Point((lowX + ((highX - lowX)/2))/scale.XScale, instance.Location.Y + (halfHeight/scale.YScale));
        }

        /// <summary>
        /// For 90 and 270 degrees the box is placed from the leader middle point rather than from
        /// Location, offset by half the box height or width. For 180 degrees the full size is
        /// subtracted. Example: pX 2000, XScale 0.1, width 50, no drag or offset gives (8000 × 0.1)
        /// − 50 = 750.
        /// </summary>
        public static Point GetRotatedMessagePoint(OverlayMessageReferenceInstance instance, Rotation rotation, Scale scale, Point offset, Size measuredSize)
        {
            /*  case 0:	normal
             *  case 90:	x = 10000-y
             *              y = x
             *  case 180:	x = 10000-x
             *              y = 10000-y
             *  case 270:	x = y
             *              y = 10000-x
             */

            Point leader = LeaderMiddlePoint(instance, measuredSize, scale);
            // Drag is added after scaling, so it is in screen units, not page units.
            double dragX = instance.Drag.X;
            double dragY = instance.Drag.Y;
            double pX = instance.Location.X;
            double pY = instance.Location.Y;
            double newX, newY;

            switch (rotation)
            {
                case Rotation.None:
                    newX = pX * scale.XScale + dragX + offset.X;
                    newY = pY * scale.YScale + dragY + offset.Y;
                    break;
                case Rotation.Rotated90:
                    newX = ((10000 - leader.Y) * scale.XScale) + dragX + offset.X - measuredSize.Height/2;
                    newY = leader.X * scale.YScale + dragY + offset.Y;
                    break;
                case Rotation.Rotated180:
                    newX = ((10000 - pX) * scale.XScale) + dragX + offset.X - measuredSize.Width;
                    newY = ((10000 - pY) * scale.YScale) + dragY + offset.Y - measuredSize.Height;
                    break;
                case Rotation.Rotated270:
                    newX = (leader.Y) * scale.XScale + dragX + offset.X;
                    newY = ((10000 - leader.X) * scale.YScale) + dragY + offset.Y - measuredSize.Width/2;
                    break;
                default:
                    newX = pX * scale.XScale + dragX + offset.X;
                    newY = pY * scale.YScale + dragY + offset.Y;
                    break;
            }

            return new Point(newX, newY);
        }


        /// <summary>
        /// Applies the same rotation mapping as GetRotatedMessagePoint to a single point, with no
        /// size correction and with drag taken from an SKPoint.
        /// </summary>
        internal static Point GetRotatedPoint(SKPoint point, Rotation rotation, Scale scale, Point offset, SKPoint drag)
        {
            double newX, newY;

            switch (rotation)
            {
                case Rotation.None:
                    newX = (point.X * scale.XScale) + drag.X + offset.X;
                    newY = (point.Y * scale.YScale) + drag.Y + offset.Y;
                    break;
                case Rotation.Rotated90:
                    newX = ((10000 - point.Y) * scale.XScale) + drag.X + offset.X;
                    newY = (point.X * scale.YScale) + drag.Y + offset.Y;
                    break;
                case Rotation.Rotated180:
                    newX = ((10000 - point.X) * scale.XScale) + drag.X + offset.X;
                    newY = ((10000 - point.Y) * scale.YScale) + drag.Y + offset.Y;
                    break;
                case Rotation.Rotated270:
                    newX = (point.Y * scale.XScale) + drag.X + offset.X;
                    newY = ((10000 - point.X) * scale.YScale) + drag.Y + offset.Y;
                    break;
                default:
                    newX = (point.X * scale.XScale) + drag.X + offset.X;
                    newY = (point.Y * scale.YScale) + drag.Y + offset.Y;
                    break;
            }

            return new Point(newX, newY);
        }

        #endregion
        #region Import and Export
        /// <summary>
        /// The ID goes straight into the field, so reading it does not set UpdateRequired. Message
        /// is resolved only when the first reader parameter is a WorkbenchDiagnostic; otherwise it
        /// keeps its current value, which is null after the default constructor.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            _messageID = reader.ReadAttributeIntValue("MessageID");
            if(reader.Parameters is object[] parms && parms.Length > 0 && parms[0] is WorkbenchDiagnostic wd)
                Message = wd.PopupMessages.Find(_messageID);
        }

        /// <summary>
        /// Returns false for any node other than Instance. An Instance that reads back as null is
        /// skipped but still reported as handled. Adding to the existing list raises no update.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Instance"))
            {
                OverlayMessageReferenceInstance instance = reader.ReadClassData<OverlayMessageReferenceInstance>(NodeName);
                if (instance != null)
                    Instances.Add(instance);
            }
            else
                return false;

            return true;
        }

        /// <summary>
        /// The ID is written even when it is -1. The Message is not serialized here and is found
        /// again by ID when the data is read back.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("MessageReference");
            writer.WriteAttributeString("MessageID", _messageID.ToString());

            int icount = Instances.Count;
            for (int i = 0; i < icount; i++)
                Instances[i].WriteXml(writer);

            writer.WriteEndElement();
        }

        #endregion
    }
}
