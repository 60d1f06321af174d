using System.Xml;
using EVRALIX.Project.Views;
using EVRALIX.Serialization;
using EVRALIX.Xml;
#if (AVALONIA)
#endif

namespace EVRALIX.Project.Scripting;

/// <summary>
/// Class to represent a panel action reference in a script, EVRALIX_CLR_ProcSeq_Script_Panel
/// </summary>
public class ScriptPanelReference : ScriptAction
{
    #region Constructors
    public ScriptPanelReference() : base()
    {
        PanelType = PanelType.Unspecified;
        dockReference = null;
        action = PanelAction.OpenAtSpecifiedPosition;
    }
    #endregion

    #region Properties for stub methods
    public override ScriptActionType ScriptActionType { get => ScriptActionType.Panel; internal set { } }
    public override int ReferenceTypeID => 3;
    #endregion

    #region Properties
    private PanelType panelType;
    public PanelType PanelType
    {
        get => panelType;
        set
        {
            if (panelType == value)
                return;

            panelType = value;
            UpdateRequired = true;
        }
    }

    private DockReference? dockReference;
    public DockReference? DockReference
    {
        get => dockReference;
        set
        {
            if (dockReference == value)
                return;

            dockReference = value;
            UpdateRequired = true;
        }
    }

    private PanelAction action;
    public PanelAction Action
    {
        get => action;
        set
        {
            if (action == value)
                return;
            
            action = value;
            UpdateRequired = true;
        }
    }
    #endregion

    #region IDSISerializer methods
    public override bool Import(MlReader reader, string NodeName)
    {
        if (base.Import(reader, NodeName))
            return true;
        
        if (NodeName.Equals("PanelType"))
            panelType = EVRALIX.Project.Views.PanelTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
        else if (NodeName.Equals("DockReference"))
            dockReference = reader.ReadClassData<DockReference>(NodeName);
        else if (NodeName.Equals("Action"))
            action = PanelActionClass.ParseXMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
        else
            return false;

        return true;
    }

    protected override void WriteMembers(XmlWriter writer)
    {
        base.WriteMembers(writer);
        writer.WriteElementString("PanelType", panelType.ToXmlString());

        dockReference?.WriteXml(writer);

        writer.WriteElementString("Action", action.ToXmlString());
    }

    public override void Read(ProjectReader reader)
    {
        base.Read(reader);
        int temp = reader.ReadInt16();          // version

        panelType = (PanelType)reader.ReadByte();

        dockReference = reader.ReadObject<DockReference>();

        action = (PanelAction)reader.ReadByte();
    }

    public override int Write(ProjectWriter writer)
    {
        int total = base.Write(writer);
        writer.Write(FILEVER);
        writer.Write((byte)panelType);
        total += writer.WriteObject(dockReference);
        writer.Write((byte)action);

        return 4 + total;
    }

    private static readonly short FILEVER = 100;
    #endregion
}
