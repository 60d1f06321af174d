/*
 * Holds a timer's timeout: its length, its units and whether a progress bar is shown. All XML data
 * sits in attributes of "Timeout_Settings", which ScanAttributes reads and WriteXml writes. Import
 * returns false because there are no child elements to read. The binary form is the version, the
 * time, a units byte and the progress flag, and Read consumes them in that order.
 */
using System;
using System.Globalization;
using System.Xml;
using EVRALIX.Project.Tests.Implement.Details;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement.Details
{
    /// <summary>
    /// Settings Class for Timeout the containing Timer Action. 
    /// </summary>
    public class TimeoutSettings : IDSISerializer, IXmlReaderScanAttributes
    {
        static readonly short FILEVER = 100;
        public float TimeoutTime { get; set; }
        public UnitsType Units { get; set; } = UnitsType.Seconds;
        public bool ProgressBar { get; set; }

        public TimeoutSettings()
        {
        }

        /// <summary>
        /// Values that fail to parse leave the current setting. The time tries invariant culture
        /// before the current one, so "1.5" is read the same in any locale.
        /// </summary>
        public void ScanAttributes(string name, string value)
        {
            if (name.Equals("timeout_time"))
            {
                float f = 0f;
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) || float.TryParse(value, out f))
                {
                    this.TimeoutTime = f;
                }
            }
            else if (name.Equals("units"))
            {
                this.Units = UnitsTypeClass.ParseString(value);
            }
            else if (name.Equals("progress_bar"))
            {
                bool b = false;
                // bool.TryParse accepts "True" or "False" in any letter case, which matches what
                // bool.ToString writes.
                if (bool.TryParse(value, out b))
                {
                    this.ProgressBar = b;
                }
            }
        }

        public bool Import(MlReader reader, string NodeName)
        {
            return false;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Timeout_Settings");
            // The invariant culture keeps the decimal separator the same in every locale.
            writer.WriteAttributeString("timeout_time", this.TimeoutTime.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("units", this.Units.ToXmlString());
            writer.WriteAttributeString("progress_bar", this.ProgressBar.ToString());
            writer.WriteEndElement();
        }

        public void Read(ProjectReader reader)
        {
            // The stored version is read and ignored.
            reader.ReadInt16();
            this.TimeoutTime = reader.ReadSingle();
            this.Units = (UnitsType)reader.ReadByte();
            this.ProgressBar = reader.ReadBoolean();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(this.TimeoutTime);
            writer.Write((byte)this.Units);
            writer.Write(ProgressBar);
            return 22;//known constant bytes
        }
    }
}
