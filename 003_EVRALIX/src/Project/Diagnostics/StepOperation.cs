/*
 * Holds a substep number and an operation ID for a step, written and read as a versioned binary
 * record and imported from XML nodes. Both fields start empty and stay non-null on XML import,
 * since missing text becomes an empty string.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;

using System;

namespace EVRALIX.Project.Diagnostics
{
    public class StepOperation: IDSISerializer, IXmlReader
    {
        static readonly short FILEVER = 100;

        public string Substep_Num { get; set; }
        public string Operation_ID { get; set; }

        public StepOperation()
        {
            Substep_Num = string.Empty;
            Operation_ID = string.Empty;
        }


        #region IDSISerializer Members

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();     // Read the version, not used

            Substep_Num = reader.ReadString();

            Operation_ID = reader.ReadString();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);  // Version for this record

            int inc = writer.WriteString(Substep_Num);

            inc += writer.WriteString(Operation_ID);

            // The 2 counts the version short written first; the rest is what WriteString reports
            // for the two strings.
            return (2 + inc);
        }
        #endregion

        #region IXmlReader Members

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Substep_Num"))
            {
                Substep_Num = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("TP_Operation_ID"))
            {
                // The XML node is named TP_Operation_ID, while the property is Operation_ID.
                Operation_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                // Returning false leaves any other node name to the caller.
                return false;
            }

            return true;
        }
        #endregion
    }
}
