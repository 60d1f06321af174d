/*
 * Holds four on/off flags for which buttons a timer shows: stop, reset, pause and exit. In XML
 * they are attributes of a "Buttons" element that ScanAttributes reads and WriteXml writes. There
 * are no child elements, so Import returns false. In the binary stream the flags follow the
 * version, in the same order in Write and Read.
 */
using System;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement.Details
{
    /// <summary>
    /// Settings Class for Timer Action containing Buttons. 
    /// </summary>
    public class TimerButtons : IDSISerializer, IXmlReaderScanAttributes
    {
        static readonly short FILEVER = 100;
        /// <summary>
        /// All four flags default to off until loaded.
        /// </summary>
        public bool Stop { get; set; } = false;
        public bool Reset { get; set; } = false;
        public bool Pause { get; set; } = false;
        public bool Exit { get; set; } = false;

        public TimerButtons()
        {
        }

        /// <summary>
        /// Each flag changes only when its value parses as a boolean. A value such as "yes" or "1"
        /// is ignored and leaves the flag as it was.
        /// </summary>
        public void ScanAttributes(string name, string value)
        {
            if (name.Equals("stop"))
            {
                bool b = false;
                if (bool.TryParse(value, out b))
                {
                    Stop = b;
                }
            }
            else if (name.Equals("reset"))
            {
                bool b = false;
                if (bool.TryParse(value, out b))
                {
                    Reset = b;
                }
            }
            else if (name.Equals("pause"))
            {
                bool b = false;
                if (bool.TryParse(value, out b))
                {
                    Pause = b;
                }
            }
            else if (name.Equals("exit"))
            {
                bool b = false;
                if (bool.TryParse(value, out b))
                {
                    Exit = b;
                }
            }
        }

        public bool Import(MlReader reader, string NodeName)
        {
            return false;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Buttons");
            // bool.ToString writes "True" or "False", which ScanAttributes reads back.
            writer.WriteAttributeString("stop", Stop.ToString());
            writer.WriteAttributeString("reset", Reset.ToString());
            writer.WriteAttributeString("pause", Pause.ToString());
            writer.WriteAttributeString("exit", Exit.ToString());
            writer.WriteEndElement();
        }

        public void Read(ProjectReader reader)
        {
            // The version is read and ignored. The flags must be read in the order Write emits
            // them.
            reader.ReadInt16();
            this.Stop = reader.ReadBoolean();
            this.Reset = reader.ReadBoolean();
            this.Pause = reader.ReadBoolean();
            this.Exit = reader.ReadBoolean();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(this.Stop);
            writer.Write(this.Reset);
            writer.Write(this.Pause);
            writer.Write(this.Exit);
            // The constant counts the two-byte version and the four flags instead of measuring
            // what the writer reports.
            return 6;//known constant bytes
        }
    }
}
