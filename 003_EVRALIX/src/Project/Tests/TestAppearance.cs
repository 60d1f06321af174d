/*
 * Holds the display data of a test: the displayed locations, the stimulus IO object IDs, the
 * related net IDs and the object views. It is written to and read from the binary project format
 * with a version number. It is also built from XML through Import, where stimulus and net nodes
 * are parsed by nested callbacks that turn text IDs into integer IDs through the main loader.
 */
using System;
using System.Collections.Generic;

using EVRALIX.Serialization;
using EVRALIX.Project.Info;
using EVRALIX.Xml;
using EVRALIX.Collections;

namespace EVRALIX.Project.Tests
{
  public class TestAppearance : IDSISerializer, IXmlReader
  {
    /// <summary>
    /// Error texts handed to ReadData for the nested stimulus and related-net reads.
    /// </summary>
    internal readonly string Error_DisplayedInput  = "Error - Stimuli Read Error";
    internal readonly string Error_DisplayedPath   = "Error - Related Nets Read Error";

    public List<Location> Locations { get; set; } = new List<Location>();

    public SortedIntList Stimuli { get; set; } = new SortedIntList();

    public SortedIntList RelatedNets { get; set; } = new SortedIntList();

    /// <summary>
    /// The Drawing index and time when this object emerges into view.
    /// </summary>
    public List<Object_View> ObjectViews  { get; set; } = new List<Object_View>();

    public TestAppearance() { }

    private static readonly Int16 FILEVER = 101;

    /// <summary>
    /// ObjectViews are only present from version 101; older streams leave that list as it is.
    /// </summary>
    public void Read(ProjectReader reader)
    {
      Int16 ver = reader.ReadInt16();
      reader.ReadList(Locations);
      reader.ReadSortedIntList(Stimuli);
      reader.ReadSortedIntList(RelatedNets);
      if (ver >= 101)
      {
        reader.ReadList(ObjectViews);
      }
    }

    /// <summary>
    /// Always writes version 101 with all four parts; returns 2 for the version plus the reported
    /// lengths.
    /// </summary>
    public int Write(ProjectWriter writer)
    {
      writer.Write(FILEVER);

      int length = writer.WriteList(Locations);
      length += writer.WriteSortedIntList(Stimuli);
      length += writer.WriteSortedIntList(RelatedNets);
      length += writer.WriteList(ObjectViews);
      return 2 + length;
    }

    #region IXmlReader Members

    /// <summary>
    /// Returns false for unrecognised node names; Displayed_Input and Related_Net are read with
    /// their own child-node callbacks.
    /// </summary>
    bool IXmlReader.Import(MlReader reader, string NodeName)
    {
      if (NodeName.Equals("Displayed_Location"))
      {
        Locations.Add(reader.ReadClassData<Location>(NodeName));
      }
      else if (NodeName.Equals("Displayed_Input"))
      {
        reader.ReadData(ImportDisplayedInput, NodeName, Error_DisplayedInput);
      }
      else if (NodeName.Equals("Related_Net"))
      {
        reader.ReadData(ImportDisplayedPath, NodeName, Error_DisplayedPath);
      }
      else if (NodeName.Equals("Object_View"))
      {
        ObjectViews.Add(reader.ReadClassData<Object_View>(NodeName));
      }
      else
        return false;
      return true;
    }

    /// <summary>
    /// Accepts only IoObject_ID children. The text is mapped through SortedIoObjectIDs, which adds
    /// the ID if it is new, and the result goes into Stimuli; without a main loader the value is
    /// read but dropped.
    /// </summary>
    private bool ImportDisplayedInput(MlReader reader, string NodeName)
    {
      if (NodeName.Equals("IoObject_ID"))
      {
        string? id = reader.ReadTextNodeValue(NodeName);
        if (ProjectLoader.MainLoader != null)
          Stimuli.Add(ProjectLoader.MainLoader.SortedIoObjectIDs.FindorAddID(id ?? string.Empty));
      }
      else
        return false;
      return true;
    }

    /// <summary>
    /// Same pattern for Net_ID children, which are mapped through SortedNetIDs into RelatedNets.
    /// </summary>
    private bool ImportDisplayedPath(MlReader reader, string NodeName)
    {
      if (NodeName.Equals("Net_ID"))
      {
        string? id = reader.ReadTextNodeValue(NodeName);
        if (ProjectLoader.MainLoader != null)
          RelatedNets.Add(ProjectLoader.MainLoader.SortedNetIDs.FindorAddID(id ?? string.Empty));
      }
      else
        return false;
      return true;
    }

    #endregion
  }
}
