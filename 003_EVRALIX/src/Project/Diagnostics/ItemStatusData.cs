/*
 * Holds a status method and a list of ItemStatus entries that can be saved and loaded. There are
 * two binary layouts, standard and embedded, and both are an Int16 version, then the method as one
 * byte, then the list. XML import fills the same members node by node.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;

namespace EVRALIX.Project.Diagnostics
{
  public class ItemStatusData : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
  {
    #region Constants & Statics

    private static readonly short FILEVER = 100;
    private static readonly short EmbeddedFILEVER = 100;

    #endregion

    #region Data Members

    public StatusMethod StatusMethod {  get; set; } = StatusMethod.Unspecified;
    public List<ItemStatus> ItemStatuses {  get; set; }  = new List<ItemStatus>();

    #endregion

    #region Methods

    public ItemStatusData()
    {

    }

    public void Read(ProjectReader reader)
    {
      // The version is read and thrown away, but it must still be read so the reader moves past
      // its two bytes.
      reader.ReadInt16(); // file version
      // Read order must match the write order.
      StatusMethod = (StatusMethod)reader.ReadByte();
      reader.ReadList<ItemStatus>(ItemStatuses);
    }

    public int Write(ProjectWriter writer)
    {
      writer.Write(FILEVER);
      writer.Write((byte)StatusMethod);
      int writeCount = writer.WriteList<ItemStatus>(ItemStatuses);

      // 2 bytes for the Int16 version plus 1 for the method byte plus the count WriteList returns;
      // a list returning 40 gives 43.
      return 2 + 1 + writeCount;
    }

    public void ReadEmbeddedFormat(ProjectReader reader)
    {
      reader.ReadInt16(); //EmbeddedFILEVER
      StatusMethod = (StatusMethod)reader.ReadByte();
      reader.ReadEmbeddedList<ItemStatus>(ItemStatuses);
    }

    public int WriteEmbeddedFormat(ProjectWriter writer)
    {
      writer.Write(EmbeddedFILEVER); 
      writer.Write((byte)StatusMethod);
      int writeCount = writer.WriteEmbeddedList<ItemStatus>(ItemStatuses);
      return 2 + 1 + writeCount;
    }

    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
      if (NodeName.Equals("StatusMethod"))
      {
        // A missing text value becomes an empty string before parsing.
        StatusMethod = StatusMethodClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
      }
      else if (NodeName.Equals("ItemStatus") || NodeName.Equals("Item"))
      {
        // Either node name adds one entry; earlier entries are kept.
        ItemStatuses.Add(reader.ReadClassData<ItemStatus>(NodeName));
      }
      else
        return false;

      // Returning false for other node names tells the caller this node was not handled here.
      return true;
    }

    #endregion
  }
}
