/*
 * Holds one dock layout record (a proportion, a dock type, a float location and a preferred float
 * size) plus an optional nested record, so records can form a chain. Every property setter that
 * actually changes a value sets UpdateRequired, which raises UpdateStateChanged. Each record
 * listens to its inner record's event, so a change anywhere down the chain marks every record
 * above it. ResetUpdateRequired clears the flag down the chain without raising events. The record
 * can be saved and loaded as XML elements or in a binary form, and in the binary form Write and
 * Read must keep the same field order.
 */
using System;
using System.Linq;
using System.Xml;

using SkiaSharp;

using EVRALIX.Serialization;
using EVRALIX.Xml;


namespace EVRALIX.Project.Scripting
{
	public class DockReference : IDSISerializer, IXmlReader, IDisposable
    {        
        /// <summary>
        /// Version tag that Write puts first in the binary form; Read consumes it but never
        /// branches on it.
        /// </summary>
        static readonly short FILEVER = 100;

        protected bool updateRequired;
        /// <summary>
        /// While a record is held here, this record stays subscribed to its UpdateStateChanged so
        /// changes inside it propagate upward.
        /// </summary>
        private DockReference _innerDock = null;
        private double _dockProportion = 0.5;
        private DockType _dockType = DockType.Panel;
        private SKPointI _floatLocation = new SKPointI(100, 100);
        private SKSizeI _preferedFloatSize = new SKSizeI(400, 300);

        public event EventHandler UpdateStateChanged;
        void OnUpdateStateChanged(EventArgs e)
        {
            if (UpdateStateChanged != null) UpdateStateChanged(this, e);
        }

        public DockReference()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);

            // A finalizer has nothing to do here, so the object is kept out of the finalization
            // queue.
            GC.SuppressFinalize(this); // Prevent the object from being placed into the
            // finalization queue.
        }

        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches every handler so the event no longer references them, then unhooks from
                // and disposes the inner record, so disposal walks the whole chain.
                if (this.UpdateStateChanged != null)
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                        this.UpdateStateChanged -= d;

                if (this._innerDock != null) {
                    this._innerDock.UpdateStateChanged -= new EventHandler(InnerDock_UpdateStateChanged);
                    this._innerDock.Dispose();
				}
            }
        }

        public DockReference InnerDock
        {
            get { return _innerDock; }
            set {
                // The equality guard skips resubscribing and raising an event when the same
                // instance is assigned again; the old record is unhooked before the swap so it no
                // longer marks this one.
                if (_innerDock == value) return;
                if (_innerDock != null)
                    _innerDock.UpdateStateChanged -= new EventHandler(InnerDock_UpdateStateChanged);
                _innerDock = value;
                if (_innerDock != null)
                    _innerDock.UpdateStateChanged += new EventHandler(InnerDock_UpdateStateChanged);
                UpdateRequired = true;
			}
        }
        /// <summary>
        /// Relays any change from the inner record upward; because each level relays, a change
        /// three levels down sets the flag on every level above it.
        /// </summary>
        private void InnerDock_UpdateStateChanged(object sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        public double DockProportion
        {
            get { return _dockProportion; }
            set {
                // Exact double comparison: any difference, however small, counts as a change and
                // marks the record.
                if (_dockProportion == value) return;
                _dockProportion = value;
                UpdateRequired = true;
            }
        }

        public DockType DockType
        {
            get { return _dockType; }
            set { 
                if (_dockType == value) return;
                _dockType = value;
                UpdateRequired = true;
            }
        }

        public SKPointI FloatLocation
        {
            get { return _floatLocation; }
            set {
                if (_floatLocation == value) return;
                _floatLocation = value;
                UpdateRequired = true;
            }
        }

        public SKSizeI PreferedFloatSize
        {
            get { return _preferedFloatSize; }
            set { 
                if (_preferedFloatSize == value) return;
                _preferedFloatSize = value;
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// The setter raises UpdateStateChanged on every assignment, even when the value is
        /// unchanged or set to false.
        /// </summary>
        public bool UpdateRequired
        {
            get { return this.updateRequired; }
            set
            {
                this.updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }

        public void ResetUpdateRequired()
        {
            // Writes the backing field directly, so clearing the flag raises no event on this
            // record or on the inner ones.
            this.updateRequired = false;
            this._innerDock?.ResetUpdateRequired();
        }


        #region IXmlReader Members

        /// <summary>
        /// Called once per child node name, and returns false for names it does not know so the
        /// caller can handle them. Values go straight into the backing fields, so importing never
        /// sets UpdateRequired.
        /// </summary>
        public virtual bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("DockReference"))
            {
                this._innerDock = reader.ReadClassData<DockReference>(NodeName);
                if (this._innerDock != null)
                    this._innerDock.UpdateStateChanged += new EventHandler(InnerDock_UpdateStateChanged);
            }
            else if (NodeName.Equals("DockProportion"))
                this._dockProportion = reader.ReadDoubleNodeValue(NodeName);
            else if (NodeName.Equals("DockType"))
                this._dockType = DockTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            else if (NodeName.Equals("FloatLocation"))
                this._floatLocation = reader.ReadAttributePointValue(NodeName);
            else if (NodeName.Equals("PreferedFloatSize"))
                this._preferedFloatSize = reader.ReadAttributeSizeValue(NodeName);
            else
                return false;

            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("DockReference");

            // The inner record is written as a nested DockReference element inside this one, and
            // that nested element is what Import recognises by the name DockReference.
            this._innerDock?.WriteXml(writer);

            writer.WriteElementString("DockProportion", this._dockProportion.ToString());
            writer.WriteElementString("DockType", this._dockType.ToXmlString());
            writer.WriteAttributePointValue("FloatLocation", this._floatLocation);
            writer.WriteAttributeSizeValue("PreferedFloatSize", this._preferedFloatSize);

            writer.WriteEndElement();
        }

        #endregion IXmlReader Members


        #region IDSISerilaizer Members

        /// <summary>
        /// Reads the fields in exactly the order Write emits them; the version value is read only
        /// to move past it.
        /// </summary>
        public virtual void Read(ProjectReader reader)
        {
            int fileVer = reader.ReadInt16();
            this._innerDock = reader.ReadObject<DockReference>();
            if (this._innerDock != null)
                this._innerDock.UpdateStateChanged += new EventHandler(InnerDock_UpdateStateChanged);
            this._dockProportion = reader.ReadDouble();
			// The dock type is stored as a single byte, so it is cast back to the enum.
			this._dockType = (DockType)reader.ReadByte();
			this._floatLocation = reader.ReadPoint();
			this._preferedFloatSize = reader.ReadSize();
        }

        public virtual int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            int size = writer.WriteObject(this._innerDock);
			writer.Write(this._dockProportion);
            writer.Write((byte)this._dockType);
			writer.Write(this._floatLocation);
			writer.Write(this._preferedFloatSize);
            // 27 is the byte count of the fixed fields: the short version (2), the double (8) and
            // the byte (1) account for 11, which leaves 16 for the point and the size. The size
            // reported by WriteObject for the inner record is added on top.
            return 27 + size;
        }

        #endregion IDSISerilaizer Members
    }
}
