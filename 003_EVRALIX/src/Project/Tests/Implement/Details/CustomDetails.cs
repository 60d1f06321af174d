/*
 * Holds the details of an imported action whose type was not recognised, kept as a list of DASH
 * shapes. XML import sends each child element whose name starts with "DASH" to DASHShapes. The
 * binary form is a version short and a count, then one record per shape. Each record is the
 * shape's type as its XML string followed by the shape object. Read turns each type string back
 * into a concrete node class through a switch.
 */
using EVRALIX.DataConverters.DASH;
using EVRALIX.DataConverters.DASH.eXpressML;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests.Implement.Details
{
    /// <summary>
    /// Custom (blind) action for imported XML files where the action type was unknown, but the Details were available.
    /// </summary>
    public class CustomDetails : ActionDetails
    {
        /// <summary>
        /// Filled by Import during XML loading or by Read from a project file; Write walks it in
        /// index order.
        /// </summary>
        public DASH_ShapeCollection DASHShapes { get; private set; } = new DASH_ShapeCollection();
        /// <summary>
        /// Written as the leading short of Write. Read reads it back into a local that nothing else
        /// uses.
        /// </summary>
        private static readonly short FILEVER = 100;
        #region Construction
        public CustomDetails()
        {
        }

        #endregion

        #region IXmlReaderScanAttributes Members
        /// <summary>
        /// This element has no attributes of its own, so every attribute is ignored.
        /// </summary>
        public override void ScanAttributes(string name, string value)
        {
        }
        #endregion

        #region IXmlReader Members

        /// <summary>
        /// Only child elements whose names start with "DASH" are handled. Returning false lets the
        /// caller deal with any other child.
        /// </summary>
        public override bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.StartsWith("DASH"))
            {
                return DASHShapes.Import(reader, NodeName);
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Emits an empty Custom_Details element with no attributes and no children.
        /// </summary>
        public override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Custom_Details");
            writer.WriteEndElement();
        }

        public override void Read(ProjectReader reader)
        {
            // Header: a version short, then an Int32 count of shape records.
            short fileVer = reader.ReadInt16();
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Each record starts with the shape type's XML string, which Write produces with
                // ToXmlString. That string picks the concrete node class to deserialize next.
                DASHShapeType detailType = DASHShapeTypeClass.Parse(reader.ReadString());
                DASH_Shape? rObj = null;
                switch (detailType)
                {
                    case DASHShapeType.AddFaultFilters:
                        rObj = reader.ReadObject<AddFaultFiltersNode>(); break;
                    case DASHShapeType.AddFaultCodes:
                        rObj = reader.ReadObject<AddFaultFiltersNode>(); break;
                    case DASHShapeType.AddMaintenanceLink:
                        rObj = reader.ReadObject<AddMaintenanceLinkNode>(); break;
                    case DASHShapeType.AlertShape:
                        rObj = reader.ReadObject<AlertNode>(); break;
                    case DASHShapeType.ClearFaultFilters:
                        rObj = reader.ReadObject<ClearFaultFiltersNode>(); break;
                    case DASHShapeType.ClearFaultsShape:
                        rObj = reader.ReadObject<ClearFaultCodesNode>(); break;
                    case DASHShapeType.Comment:
                        rObj = reader.ReadObject<CommentNode>(); break;
                    case DASHShapeType.CommitActionsShape:
                        rObj = reader.ReadObject<CommitActionsNode>(); break;
                    case DASHShapeType.DataEntryShape:
                        rObj = reader.ReadObject<DataEntryNode>(); break;
                    case DASHShapeType.DataDecisionShape:
                        rObj = reader.ReadObject<DataDecisionNode>(); break;
                    case DASHShapeType.DecisionSwitchShape:
                        rObj = reader.ReadObject<DecisionSwitchNode>(); break;
                    case DASHShapeType.FITRestartShape:
                        rObj = reader.ReadObject<FITRestartNode>(); break;
                    case DASHShapeType.IBITDecisionShape:
                        rObj = reader.ReadObject<IBITDecisionNode>(); break;
                    case DASHShapeType.InformationalStatementShape:
                        rObj = reader.ReadObject<InfoStatementNode>(); break;
                    case DASHShapeType.MaintenanceModeShape:
                        rObj = reader.ReadObject<MaintenanceModeNode>(); break;
                    case DASHShapeType.ModifyFaultDetailsShape:
                        rObj = reader.ReadObject<ModifyFaultDetailsNode>(); break;
                    case DASHShapeType.RemoveAmbiguityShape:
                        rObj = reader.ReadObject<RemoveAmbiguityNode>(); break;
                    case DASHShapeType.RestrictFaultsShape:
                        rObj = reader.ReadObject<RestrictFaultsNode>(); break;
                    case DASHShapeType.ReturnShape:
                        rObj = reader.ReadObject<ReturnNode>(); break;
                    case DASHShapeType.RuntimeDataRequestShape:
                        rObj = reader.ReadObject<RuntimeDataRequestNode>(); break;
                    case DASHShapeType.ScriptDecisionShape:
                        rObj = reader.ReadObject<ScriptDecisionNode>(); break;
                    case DASHShapeType.SetAmbiguityShape:
                        rObj = reader.ReadObject<SetAmbiguityNode>(); break;
                    case DASHShapeType.SetVariablesShape:
                        rObj = reader.ReadObject<SetVariablesNode>(); break;
                    case DASHShapeType.StartShape:
                        rObj = reader.ReadObject<StartNode>(); break;
                    case DASHShapeType.SubFunctionShape:
                        rObj = reader.ReadObject<SubfunctionNode>(); break;
                    case DASHShapeType.TestInstruction:
                        rObj = reader.ReadObject<TestInstructionNode>(); break;
                    case DASHShapeType.UncertaintyShape:
                        rObj = reader.ReadObject<UncertaintyNode>(); break;
                    case DASHShapeType.UserDecisionShape:
                        rObj = reader.ReadObject<UserDecisionNode>(); break;
                    case DASHShapeType.WaitFor:
                        rObj = reader.ReadObject<WaitForNode>(); break;
                    case DASHShapeType.Wait:
                        rObj = reader.ReadObject<WaitNode>(); break;
                    case DASHShapeType.WordN:
                        rObj = reader.ReadObject<WordNNode>(); break;
                    case DASHShapeType.InputVariables:
                        rObj = reader.ReadObject<InputVariablesNode>(); break;
                }

                // A type that matches no case leaves rObj null, so nothing is added for that
                // record.
                if (rObj != null)
                    DASHShapes.Add(rObj);
            }
        }

        public override int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int count = DASHShapes.Count;
            writer.Write(count);

            int size = 0;
            for (int i = 0; i < count; i++)
            {
                // A null entry still counts toward the count written above, but it gets no type
                // string and no object.
                DASH_Shape? dObj = DASHShapes[i];
                if (dObj != null)
                {
                    size += writer.WriteString(dObj.ShapeType.ToXmlString());
                    size += writer.WriteObject(dObj);
                }
            }

            // Adds the fixed header to the variable part: 2 bytes for the version short and 4 for
            // the Int32 count. For example, two shapes whose type strings take 10 bytes each and
            // whose objects take 50 each give 120 + 6 = 126.
            return size + 2 + 4;
        }

    }
}
