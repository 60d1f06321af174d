/*
 * Holds the settings of one RTF banner: visibility, position, height and RTF text. It moves them
 * to and from the binary project format and XML. Each property setter acts only on a real change:
 * it stores the value, sets UpdateRequired (which raises UpdateStateChanged), then raises
 * PropertyChanged with the old and new values. Read, InitializeReader and Import assign the fields
 * directly, so loading raises no events. ResetUpdateRequired clears the dirty flag silently.
 */
using System;
using EVRALIX.Events;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Text;
using System.Xml;

namespace EVRALIX.Project.Banners
{
    public sealed class RtfProjectMenuBanner : IDSISerializer, IXmlReader, IXmlReaderPreProcess, IDisposable
    {
        /// <summary>
        /// Version stamp written first by Write. Read consumes it and discards it, so it does not
        /// select a layout.
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// Raised every time UpdateRequired is assigned, including assignments of the value it
        /// already has.
        /// </summary>
        public event EventHandler UpdateStateChanged;
        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Raised after the backing field has been updated, carrying the property name with the old
        /// and new values.
        /// </summary>
        public event PropertyChangedHandler PropertyChanged;
        private void OnPropertyChanged(PropertyChangedArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        private bool _visibile;
        private BannerPosition _position;
        /// <summary>
        /// Defaults to 100 until a Height node, binary data or the property replaces it.
        /// </summary>
        private int _height = 100;
        /// <summary>
        /// Import substitutes an empty string for a missing value so this stays non-null, which the
        /// Trim calls in both WriteXml methods rely on.
        /// </summary>
        private string _rtf = string.Empty;
        private bool _updateRequired;

        #region Properties
        public bool Visible
        {
            get => _visibile;
            set
            {
                if (_visibile != value)
                {
                    // The args are built before the assignment so that they capture the old value.
                    var args = new PropertyChangedArgs(nameof(Visible), _visibile, value);

                    _visibile = value;
                    // Set before PropertyChanged fires, so handlers already see the banner marked
                    // dirty.
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }

            }
        }

        public BannerPosition Position
        {
            get => _position;
            set
            {
                if (_position == value)
                {
                    return;
                }

                var args = new PropertyChangedArgs(nameof(Position), _position, value);

                _position = value;
                UpdateRequired = true;

                OnPropertyChanged(args);
            }
        }

        public int Height
        {
            get => _height;
            set
            {
                if (_height != value)
                {
                    var args = new PropertyChangedArgs(nameof(Height), _height, value);

                    _height = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }

            }
        }

        public string Rtf
        {
            get => _rtf;
            set
            {
                if (_rtf != value)
                {
                    // Reports the name as the literal "Rtf", which matches nameof(Rtf) here.
                    var args = new PropertyChangedArgs("Rtf", _rtf, value);

                    _rtf = value;
                    UpdateRequired = true;

                    OnPropertyChanged(args);
                }

            }
        }

        public bool UpdateRequired
        {
            get => _updateRequired;
            // No comparison with the old value, so each assignment, even false to false, raises
            // UpdateStateChanged.
            set
            {
                _updateRequired = value;
                OnUpdateStateChanged(EventArgs.Empty);
            }
        }
        #endregion
        /// <summary>
        /// Clears the flag without raising UpdateStateChanged, unlike assigning UpdateRequired =
        /// false.
        /// </summary>
        public void ResetUpdateRequired()
        {
            _updateRequired = false;
        }

        #region Constructors and Destructor
        public RtfProjectMenuBanner()
        {
        }
        /// <summary>
        /// Sets the field directly, so construction raises no events and leaves UpdateRequired
        /// false.
        /// </summary>
        public RtfProjectMenuBanner(BannerPosition position)
        {
            _position = position;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Detaches each UpdateStateChanged subscriber by walking the invocation list, which is a
        /// snapshot array, so removing entries during the loop is allowed.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free any other managed objects here.
                if (UpdateStateChanged != null)
                {
                    foreach (EventHandler d in UpdateStateChanged.GetInvocationList())
                    {
                        UpdateStateChanged -= d;
                    }
                }
            }
        }
        #endregion

        #region Interface EVRALIX.Serialization.IDSISerializer
        /// <summary>
        /// Must read in exactly the order Write writes: version, visible flag, position as one
        /// byte, height, then the RTF string.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            _ = reader.ReadInt16();
            _visibile = reader.ReadBoolean();
            _position = (BannerPosition)reader.ReadByte();
            _height = reader.ReadInt32();
            _rtf = reader.ReadString();
        }
        /// <summary>
        /// Writes the fields in the order Read expects, with the position narrowed to one byte.
        /// Returns 21 plus the length WriteString reports for the RTF.
        /// </summary>
        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(_visibile);
            writer.Write((byte)_position);
            writer.Write(_height);
            int dl = writer.WriteString(_rtf);

            return (21 + dl);
        }
        #endregion

        #region Interface IXmlReader
        /// <summary>
        /// Only Visible comes from an attribute. Position, Height and Rtf arrive as child nodes
        /// handled by Import.
        /// </summary>
        public void InitializeReader(MlReader reader)
        {
            _visibile = reader.ReadAttributeBooleanValue("Visible");
        }
        /// <summary>
        /// Node names are matched case-sensitively. Returns true for the three names it consumes
        /// and false for any other.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Position"))
            {
                _position = BannerPositionClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("Height"))
            {
                _height = reader.ReadIntNodeValue(NodeName);
            }
            else if (NodeName.Equals("Rtf"))
            {
                _rtf = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Writes Visible as an attribute and Position and Height as child elements. Rtf is written
        /// only when it has non-whitespace text, so on import a missing Rtf node leaves _rtf as it
        /// was.
        /// </summary>
        public void WriteXml(System.Xml.XmlWriter writer, string nodeName)
        {
            writer.WriteStartElement(nodeName);
            writer.WriteAttributeString("Visible", _visibile.ToString());
            writer.WriteElementString("Position", _position.ToXmlString());
            writer.WriteElementString("Height", _height.ToString());
            if (_rtf.Trim().Length > 0)
            {
                writer.WriteElementString("Rtf", _rtf);
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Builds the same XML by hand. level sets the number of leading spaces for the tag and
        /// children get one more, so level 2 gives two spaces before the tag and three before each
        /// child. A newline precedes the start tag only when level is above 0. Only the RTF text
        /// goes through SecurityElement.Escape.
        /// </summary>
        public void WriteXml(StringBuilder xml, string nodeName, int level)
        {
            string tabsc = new(' ', level);
            string iTabsc = new(' ', level + 1);

            if (level > 0)
            {
                xml.Append("\r\n");
            }
            xml.AppendFormat("{0}<{1}", tabsc, nodeName);

            xml.AppendFormat(" Visible=\"{0}\">", _visibile);
            xml.AppendFormat("\r\n{0}<Position>{1}</Position>", iTabsc, _position.ToXmlString());
            xml.AppendFormat("\r\n{0}<Height>{1}</Height>", iTabsc, _height);
            if (_rtf.Trim().Length > 0)
            {
                xml.AppendFormat("\r\n{0}<Rtf>{1}</Rtf>", iTabsc, System.Security.SecurityElement.Escape(_rtf));
            }
            xml.AppendFormat("\r\n{0}</{1}>", tabsc, nodeName);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Copies through the property setters, so each differing value marks this banner dirty and
        /// raises its own PropertyChanged, in assignment order. Equal values raise nothing.
        /// </summary>
        public void UpdateFromBanner(RtfProjectMenuBanner banner)
        {
            Visible = banner.Visible;
            Position = banner.Position;
            Height = banner.Height;
            Rtf = banner.Rtf;
        }

        #endregion
    }
}
