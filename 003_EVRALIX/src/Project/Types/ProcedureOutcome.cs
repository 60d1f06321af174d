/*
 * Outcome subtype for diagnostic procedures. It adds a two-byte version word after the base binary
 * data. On XML import it turns an Outcome_ID node into both the Name and a numeric ID drawn from
 * the shared procedure ID registry.
 */
using EVRALIX.Project.IDs;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;

namespace EVRALIX.Project.Types
{
    public class ProcedureOutcome : Outcome, IDSISerializer, IXmlReader
        {
        #region Fields

        private static readonly Int16 FILEVER = 100;

        #endregion Fields

        #region Constructors

        public ProcedureOutcome():base()
            {
            }

        #endregion Constructors

        #region Methods

        public override void Read(ProjectReader reader)
            {
            base.Read(reader);
            // The version word is read and discarded, but it must still be consumed so the stream
            // stays aligned for whatever is read next.
            reader.ReadInt16();
            }

        public override Int32 Write(ProjectWriter writer)
            {
            Int32 length = base.Write(writer);

            writer.Write(FILEVER);

            return 2 + length;
            }

        public override string ToString()
            {
            return Value?.ToString();
            }

        public override bool Import(MlReader reader, string NodeName)
            {
            if (NodeName.Equals("Outcome_ID"))
                {
                DiagProcIDs diagProcIDs = DiagProcIDs.ProcIDs;

                Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                // The ID comes from the registry's sorted outcome IDs, keyed by Name; any other
                // node goes to the base Import.
                ID = diagProcIDs.SortedOutcomeIDs.FindorAddID(Name);
                }
            else
                {
                if (base.Import(reader, NodeName) == false)
                    {
                    return false;
                    }
                }
            return true;
            }

        #endregion Methods
        }
    }
