/*
 * Holds the settings of one dependency-matrix worksheet and computes the rows, columns and cell
 * data the matrix shows. The settings are name, description, dependency type, cell symbols,
 * display options, subset, included groups and orientation. Each public setter ignores an
 * unchanged value; otherwise it marks UpdateRequired, which raises UpdateStateChanged only when
 * the flag flips, and most setters also raise ViewChanged. Settings are loaded through
 * InitializeReader and Import, and saved through WriteXml. The computed data depends on call
 * order: UpdateFunctionChildrent must fill the parent-to-children map before
 * UpdateIncludedFailures filters functions with it and CalculateTestCoverages spreads coverage
 * through it. UpdateIncludedTests must fill IncludedTests before CalculateTestCoverages reads that
 * list.
 */
using EVRALIX.Collections;
using EVRALIX.Project;
using EVRALIX.Project.Design;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Subsets;
using EVRALIX.Project.Tests;
using EVRALIX.Utility;
using EVRALIX.Workbench;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EVRALIX.DataConverters.DependencyMatrix
{
  /// <summary>
  /// A worksheet object is created empty, through the ID/name constructor, from XML, or by Clone.
  /// It stays passive until a caller runs the Update and Calculate methods to fill its computed
  /// collections.
  /// </summary>
  public class DependencyMatrixWorksheet : IDisposable, IXmlReader, IXmlReaderPreProcess
  {
    /// <summary>
    /// Raised only when UpdateRequired actually changes value, not on every edit, so listeners see
    /// one notification per dirty cycle.
    /// </summary>
    public event EventHandler? UpdateStateChanged;
    private void OnUpdateStateChanged(EventArgs e)
    {
      UpdateStateChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Raised only by the SheetName setter, just before ViewChanged, because a name change also
    /// affects ordering and lookup in the owning collection.
    /// </summary>
    public event EventHandler? NameChanged;
    private void OnNameChanged(EventArgs e)
    {
      NameChanged?.Invoke(this, e);
    }

    public event EventHandler? ViewChanged;
    protected virtual void OnViewChanged(EventArgs e)
    {
      ViewChanged?.Invoke(this, e);
    }

    /// <summary>
    /// Starts at -1 until a constructor or InitializeReader assigns it; clones keep -1 because the
    /// cloning constructor takes no ID.
    /// </summary>
    private int _id = -1;
    public int ID
    {
      get { return _id; }
      set
      {
        // Unlike the display settings, an ID change marks the sheet as needing an update but
        // raises no ViewChanged.
        if (_id == value) { return; }
        _id = value;
        UpdateRequired = true;
      }
    }

    private string _sheetName = string.Empty;
    public string SheetName
    {
      get { return _sheetName; }
      set
      {
        if (_sheetName == value) { return; }
        _sheetName = value;
        UpdateRequired = true;
        OnNameChanged(EventArgs.Empty);
        OnViewChanged(EventArgs.Empty);
      }
    }

    private string _sheetDescription = string.Empty;
    public string SheetDescription
    {
      get { return _sheetDescription; }
      set
      {
        if (_sheetDescription == value) { return; }
        _sheetDescription = value;
        UpdateRequired = true;
        OnViewChanged(EventArgs.Empty);
      }
    }

    private DependencyType _dependencyType;
    public DependencyType DependencyType
    {
      get { return _dependencyType; }
      set
      {
        if (_dependencyType == value) { return; }
        _dependencyType = value;
        UpdateRequired = true;
        OnViewChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// These four symbols are the cell texts shown for detected, not detected, proven and not
    /// proven states, defaulting to "1" and "0". Import replaces them with the read text, or with
    /// an empty string when the node yields null.
    /// </summary>
    private string _detectedSymbol = "1";
    public string DetectedSymbol
    {
      get { return _detectedSymbol; }
      set
      {
        if (_detectedSymbol == value) { return; }
        _detectedSymbol = value;
        UpdateRequired = true;
        OnViewChanged(EventArgs.Empty);
      }
    }

    private string _notDetectedSymbol = "0";
    public string NotDetectedSymbol
    {
      get { return _notDetectedSymbol; }
      set
      {
        if (_notDetectedSymbol == value) { return; }
        _notDetectedSymbol = value;
        UpdateRequired = true;
        OnViewChanged(EventArgs.Empty);
      }
    }

    private string _provenSymbol = "1";
    public string ProvenSymbol
    {
      get { return _provenSymbol; }
      set
      {
        if (_provenSymbol == value) { return; }
        _provenSymbol = value;
        UpdateRequired = true;
        OnViewChanged(EventArgs.Empty);
      }
    }

    private string _notProvenSymbol = "0";
    public string NotProvenSymbol
    {
      get { return _notProvenSymbol; }
      set
      {
        if (_notProvenSymbol == value) { return; }
        _notProvenSymbol = value;
        UpdateRequired = true;
        OnViewChanged(EventArgs.Empty);
      }
    }

    private SymbolDisplayType _symbolDisplayType;
    public SymbolDisplayType SymbolDisplayType
    {
      get { return _symbolDisplayType; }
      set
      {
        if (_symbolDisplayType == value) { return; }
        _symbolDisplayType = value;
        UpdateRequired = true;
        OnViewChanged(EventArgs.Empty);
      }
    }

    private BackGroundColorType _backgroundColorType;
    public BackGroundColorType BackGroundColorType
    {
      get { return _backgroundColorType; }
      set
      {
        if (_backgroundColorType == value) { return; }
        _backgroundColorType = value;
        UpdateRequired = true;
        OnViewChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Has no public property; it is set only by Import and the cloning constructor. WriteXml saves
    /// it, and its value decides whether SubsetID is written at all.
    /// </summary>
    private SelectionType _selectionType;

    /// <summary>
    /// A value of -1 (any negative value) means no subset. WriteXml then omits it, and
    /// UpdateIncludedFailures falls back to the whole design when AllSubsets.Find returns null.
    /// </summary>
    private int _subsetID = -1;
    public int SubsetID
    {
      get { return _subsetID; }
      set
      {
        if (_subsetID == value) { return; }
        _subsetID = value;
        UpdateRequired = true;
        OnViewChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Changes to this list set UpdateRequired through the handler hooked up in the
    /// constructors.
    /// </summary>
    public SortedIntList IncludedGroups { get; private set; } = new();

    private MatrixOrientation _orientation = MatrixOrientation.TestsOnTop;
    public MatrixOrientation Orientation
    {
      get { return _orientation; }
      set
      {
        if (_orientation == value) { return; }
        _orientation = value;
        UpdateRequired = true;
        OnViewChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// The setter compares before assigning, so setting true twice raises UpdateStateChanged only
    /// once.
    /// </summary>
    private bool updateRequired = false;
    public bool UpdateRequired
    {
      get { return updateRequired; }
      set
      {
        if (updateRequired != value)
        {
          updateRequired = value;
          OnUpdateStateChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Clears the flag without raising UpdateStateChanged. The next real change then flips it back
    /// to true and notifies listeners again.
    /// </summary>
    public void ResetUpdateRequired()
    {
      updateRequired = false;
    }


    /// <summary>
    /// Rebuilt by UpdateIncludedFailures: it holds FailureMode items or leaf Function items
    /// depending on DependencyType, sorted by name.
    /// </summary>
    public List<FailureItem> IncludedFailures { get; private set; } = new List<FailureItem>();
    public List<Test> IncludedTests { get; private set; } = new List<Test>();
    public SortedFunctionChildrenCollection FunctionChildren { get; private set; } = new SortedFunctionChildrenCollection();
    /// <summary>
    /// Filled by CalculateTestCoverages, which records for each function or failure mode ID the
    /// tests that prove or indict it.
    /// </summary>
    public FailureItemTestsCollection FailureItemTests { get; private set; } = new FailureItemTestsCollection();

    /// <summary>
    /// Shared handler: IncludedGroups changes are turned into UpdateRequired, and the owning
    /// collection uses the same pattern for worksheets.
    /// </summary>
    private void Object_UpdateStateChanged(object? sender, EventArgs e)
    {
      UpdateRequired = true;
    }

    public DependencyMatrixWorksheet()
    {
      IncludedGroups.CollectionChanged += Object_UpdateStateChanged;
    }

    /// <summary>
    /// Assigns the backing fields directly, so construction raises no events and leaves
    /// UpdateRequired false.
    /// </summary>
    public DependencyMatrixWorksheet(int id, string name, string description)
    {
      _id = id;
      _sheetName = name;
      _sheetDescription = description;
      IncludedGroups.CollectionChanged += Object_UpdateStateChanged;
    }

    #region IDisposable Support

    private bool disposedValue = false; // To detect redundant calls

    /// <summary>
    /// Removes every UpdateStateChanged subscriber first, including an owning collection's handler.
    /// Any UpdateRequired change caused by clearing IncludedGroups therefore reaches no listener.
    /// The handler is unhooked after the groups are cleared.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          if (UpdateStateChanged != null)
          {
            foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
              UpdateStateChanged -= del;
          }
          IncludedGroups.Clear();
          IncludedGroups.CollectionChanged -= Object_UpdateStateChanged;
        }

        disposedValue = true;
      }
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
      // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    // Private for cloning
    private DependencyMatrixWorksheet(string sheetName, string sheetDescription, SortedIntList includedGroups,
                                      DependencyType dependencyType, string detectedSymbol, string notDetectedSymbol,
                                      string provenSymbol, string notProvenSymbol, SelectionType selectionType,
                                      int subsetID, BackGroundColorType backgroundColorType, MatrixOrientation orientation)
    {
      _sheetName = sheetName;
      _sheetDescription = sheetDescription;
      // The groups are copied before the change handler is attached, so filling the clone does not
      // mark it as needing an update.
      IncludedGroups.AddSortedList(includedGroups);
      IncludedGroups.CollectionChanged += Object_UpdateStateChanged;
      _dependencyType = dependencyType;
      _detectedSymbol = detectedSymbol;
      _notDetectedSymbol = notDetectedSymbol;
      _provenSymbol = provenSymbol;
      _notProvenSymbol = notProvenSymbol;
      _selectionType = selectionType;
      _subsetID = subsetID;
      _backgroundColorType = backgroundColorType;
      _orientation = orientation;
    }

    /// <summary>
    /// Copies every setting except the ID and the computed collections, which start empty.
    /// SymbolDisplayType is assigned after construction because the cloning constructor has no
    /// parameter for it. Event subscribers are not carried over.
    /// </summary>
    public DependencyMatrixWorksheet Clone()
    {
      DependencyMatrixWorksheet clone = new DependencyMatrixWorksheet(_sheetName, _sheetDescription, IncludedGroups,
                                           _dependencyType, _detectedSymbol, _notDetectedSymbol,
                                           _provenSymbol, _notProvenSymbol, _selectionType,
                                           _subsetID, _backgroundColorType, _orientation);
      clone._symbolDisplayType = _symbolDisplayType;
      return clone;
    }

    /// <summary>
    /// Reads the ID and Name attributes of the worksheet element. Child elements are then handed
    /// one at a time to Import.
    /// </summary>
    public void InitializeReader(MlReader reader)
    {
      _id = reader.ReadAttributeIntValue("ID");
      _sheetName = reader.ReadAttributeTextValue("Name");
    }

    /// <summary>
    /// Handles one child element by name and writes the backing fields directly, so loading raises
    /// no events and leaves UpdateRequired as it was. It returns false for an unknown name so the
    /// caller can deal with it. DependencyType is parsed unconditionally, while the other enum
    /// values use TryParse and keep the current value when parsing fails.
    /// </summary>
    public bool Import(MlReader reader, string NodeName)
    {
      if (NodeName.Equals("Description"))
      {
        _sheetDescription = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
      }
      else if (NodeName.Equals("DependencyType"))
      {
        _dependencyType = DependencyTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
      }
      else if (NodeName.Equals("SelectionType"))
      {
        if (SelectionTypeClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out SelectionType st))
        {
          _selectionType = st;
        }
      }
      else if (NodeName.Equals("SubsetID"))
      {
        _subsetID = reader.ReadIntNodeValue(NodeName);
      }
      else if (NodeName.Equals("DetectedSymbol"))
      {
        _detectedSymbol = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
      }
      else if (NodeName.Equals("NotDetectedSymbol"))
      {
        _notDetectedSymbol = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
      }
      else if (NodeName.Equals("ProvenSymbol"))
      {
        _provenSymbol = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
      }
      else if (NodeName.Equals("NotProvenSymbol"))
      {
        _notProvenSymbol = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
      }
      else if (NodeName.Equals("IncludedGroups"))
      {
        string sl = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
        // The text holds the group ID list in the form WriteXmlIntList produces when saving.
        IncludedGroups.ParseXmlIntList(sl);
      }
      else if (NodeName.Equals("SymbolDisplayType"))
      {
        if (SymbolDisplayTypeClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out SymbolDisplayType sdt))
        {
          _symbolDisplayType = sdt;
        }
      }
      else if (NodeName.Equals("BackgroundColorType"))
      {
        if (BackGroundColorTypeClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out BackGroundColorType bgct))
        {
          _backgroundColorType = bgct;
        }
      }
      else if (NodeName.Equals("Orientation"))
      {
        if (MatrixOrientationClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out MatrixOrientation mo))
        {
          _orientation = mo;
        }
      }
      else
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Writes a DependencyMatrixWorksheet element with ID and Name as attributes. Description is
    /// omitted when blank. SubsetID is written only when the selection is not Everything and the ID
    /// is not negative, so a read-back sheet keeps its defaults for the omitted nodes.
    /// </summary>
    public void WriteXml(XmlWriter writer)
    {
      writer.WriteStartElement("DependencyMatrixWorksheet");
      writer.WriteAttributeString("ID", _id.ToString());
      writer.WriteAttributeString("Name", _sheetName);
      if (!string.IsNullOrWhiteSpace(_sheetDescription))
      {
        writer.WriteElementString("Description", _sheetDescription);
      }
      writer.WriteElementString("DependencyType", _dependencyType.ToXmlString());
      writer.WriteElementString("SelectionType", _selectionType.ToXmlString());
      if (_selectionType != SelectionType.Everything && _subsetID >= 0)
      {
        writer.WriteElementString("SubsetID", _subsetID.ToString());
      }
      writer.WriteElementString("DetectedSymbol", _detectedSymbol);
      writer.WriteElementString("NotDetectedSymbol", _notDetectedSymbol);
      writer.WriteElementString("ProvenSymbol", _provenSymbol);
      writer.WriteElementString("NotProvenSymbol", _notProvenSymbol);
      writer.WriteElementString("SymbolDisplayType", _symbolDisplayType.ToXmlString());
      writer.WriteElementString("BackgroundColorType", _backgroundColorType.ToXmlString());
      writer.WriteElementString("Orientation", _orientation.ToXmlString());
      IncludedGroups.WriteXmlIntList(writer, "IncludedGroups");
      writer.WriteEndElement();
    }

    /// <summary>
    /// Rebuilds the parent-to-children map from scratch. For example, function 7 with parents 2 and
    /// 3 adds 7 under both 2 and 3. A null design leaves the map empty. Functions with no children
    /// get no entry, which is what UpdateIncludedFailures and the coverage walks rely on.
    /// </summary>
    public void UpdateFunctionChildrent(ProjectData design)
    {
      FunctionChildren.Clear();
      if (design == null) { return; }
      foreach (Function function in design.Functions)
      {
        foreach (int parentID in function.Parent_IDs)
        {
          FunctionChildren.Add(parentID, function.ID);
        }
      }
    }

    /// <summary>
    /// Rebuilds the list of matrix rows or columns from the chosen subset. For FailureModes it
    /// collects failure modes; otherwise it collects functions and keeps only leaf functions. A
    /// null diagnostic or design leaves the list empty.
    /// </summary>
    public void UpdateIncludedFailures(WorkbenchDiagnostic diagnostic)
    {
      IncludedFailures.Clear();
      if (diagnostic == null) { return; }
      ProjectData design = diagnostic.Design;
      if (design == null) { return; }
      // A null result (for example SubsetID -1) means no subset, and the whole design is used.
      AbstractSubset subset = diagnostic.AllSubsets.Find(SubsetID);
      if (DependencyType == DependencyType.FailureModes)
      {
        SortedIIDList<FailureMode> failures = new();
        if (subset == null)
        {
          foreach (FailureMode fm in design.FailureModes)
          {
            failures.Add(fm);
          }
        }
        else
        {
          // A selection set can list items, functions or failure modes. Each kind is mapped to
          // failure modes through the design, and IDs not found in the design are skipped.
          if (subset is SelectionSet)
          {
            SelectionSet selectionSet = subset as SelectionSet;
            if (selectionSet == null) { return; }
            switch (selectionSet.ItemType)
            {
              case SelectionSetItemType.Item:
                foreach (int item_ID in selectionSet)
                {
                  Item item = design.Items.Find(item_ID);
                  if (item != null)
                  {
                    foreach (FailureMode fm in item.FailureModes)
                    {
                      failures.Add(fm);
                    }
                  }
                }
                break;
              case SelectionSetItemType.Function:
                foreach (int function_ID in selectionSet)
                {
                  Function function = design.Functions.Find(function_ID);
                  if (function != null)
                  {
                    foreach (int fm_ID in function.FailureMode_IDs)
                    {
                      FailureMode fm = design.FailureModes.Find(fm_ID);
                      if (fm != null)
                      {
                        failures.Add(fm);
                      }
                    }
                  }
                }
                break;
              case SelectionSetItemType.FailureMode:
                foreach (int fm_ID in selectionSet)
                {
                  FailureMode fm = design.FailureModes.Find(fm_ID);
                  if (fm != null)
                  {
                    failures.Add(fm);
                  }
                }
                break;
            }
          }
          else if (subset is CombinationSubset)
          {
            // A combination subset's root failures are either failure modes, taken as is, or
            // functions, whose failure modes are looked up.
            CombinationSubset combinationSubset = subset as CombinationSubset;
            if (combinationSubset != null)
            {
              if (combinationSubset.RootFailureType == SubsetRootFailureType.FailureMode)
              {
                foreach (int fm_ID in combinationSubset.RootFailuresIDs)
                {
                  FailureMode fm = design.FailureModes.Find(fm_ID);
                  if (fm != null)
                  {
                    failures.Add(fm);
                  }
                }
              }
              else
              {
                foreach (int function_ID in combinationSubset.RootFailuresIDs)
                {
                  Function function = design.Functions.Find(function_ID);
                  if (function != null)
                  {
                    foreach (int fm_ID in function.FailureMode_IDs)
                    {
                      FailureMode fm = design.FailureModes.Find(fm_ID);
                      if (fm != null)
                      {
                        failures.Add(fm);
                      }
                    }
                  }
                }
              }
            }
          }
        }
        // Candidates are gathered in a SortedIIDList first and then copied into IncludedFailures.
        foreach (FailureMode fm in failures)
        {
          IncludedFailures.Add(fm);
        }
      }
      else
      {
        SortedIIDList<Function> functions = new();
        if (subset == null)
        {
          foreach (Function function in design.Functions)
          {
            functions.Add(function);
          }
        }
        else
        {
          if (subset is SelectionSet)
          {
            // In the function branch, failure modes selected in the set are mapped back to the
            // functions listed in their Function_IDs.
            SelectionSet selectionSet = subset as SelectionSet;
            if (selectionSet == null) { return; }
            switch (selectionSet.ItemType)
            {
              case SelectionSetItemType.Item:

                foreach (int item_ID in selectionSet)
                {
                  Item item = design.Items.Find(item_ID);
                  if (item != null)
                  {
                    foreach (Function function in item.Functions)
                    {
                      functions.Add(function);
                    }
                  }
                }
                break;
              case SelectionSetItemType.Function:
                foreach (int function_ID in selectionSet)
                {
                  Function function = design.Functions.Find(function_ID);
                  if (function != null)
                  {
                    functions.Add(function);
                  }
                }
                break;
              case SelectionSetItemType.FailureMode:
                foreach (int fm_ID in selectionSet)
                {
                  FailureMode fm = design.FailureModes.Find(fm_ID);
                  if (fm != null)
                  {
                    foreach (int function_ID in fm.Function_IDs)
                    {
                      Function function = design.Functions.Find(function_ID);
                      if (function != null)
                      {
                        functions.Add(function);
                      }
                    }
                  }
                }
                break;
            }
          }
          else if (subset is CombinationSubset)
          {
            CombinationSubset combinationSubset = subset as CombinationSubset;
            if (combinationSubset != null)
            {
              // Root failures given as functions are used directly; otherwise each root failure
              // mode contributes its functions.
              if (combinationSubset.RootFailureType == SubsetRootFailureType.Function)
              {
                foreach (int function_ID in combinationSubset.RootFailuresIDs)
                {
                  Function function = design.Functions.Find(function_ID);
                  if (function != null)
                  {
                    functions.Add(function);
                  }
                }
              }
              else
              {
                foreach (int fm_ID in combinationSubset.RootFailuresIDs)
                {
                  FailureMode fm = design.FailureModes.Find(fm_ID);
                  if (fm != null)
                  {
                    foreach (int function_ID in fm.Function_IDs)
                    {
                      Function function = design.Functions.Find(function_ID);
                      if (function != null)
                      {
                        functions.Add(function);
                      }
                    }
                  }
                }
              }
            }
          }
        }
        // Keeps only functions that have no entry in FunctionChildren, that is, functions no other
        // function names as a parent. This needs an up-to-date UpdateFunctionChildrent call.
        foreach (Function function in functions)
        {
          if (FunctionChildren.Find(function) == null)
          {
            IncludedFailures.Add(function);
          }
        }
      }
      // Failure modes and functions are sorted together by name with StringUtil.PartialCompare,
      // whatever the dependency type.
      IncludedFailures.Sort((FailureItem fi1, FailureItem fi2) => { return StringUtil.PartialCompare(fi1.Name, fi2.Name); });
    }

    /// <summary>
    /// Keeps only tests whose ID is 10000 or higher, sorted with Test.CompareByName.
    /// CalculateTestCoverages reads this list.
    /// </summary>
    public void UpdateIncludedTests(ProjectData design)
    {
      IncludedTests.Clear();
      foreach (Test test in design.Tests)
      {
        if (test.ID >= 10000)
        {
          IncludedTests.Add(test);
        }
      }
      IncludedTests.Sort(Test.CompareByName);
    }

    /// <summary>
    /// For each included test and each of its coverages, marks the covered function or failure mode
    /// as proven (Pass) or indicted (any other coverage type), then spreads the mark. Example: a
    /// Pass on function 5 whose parent is 2 and whose child is 8 marks 5, 2, 8, every ancestor of
    /// 2, every descendant of 8, and the failure modes of each found function.
    /// </summary>
    public void CalculateTestCoverages(ProjectData design)
    {
      FailureItemTests.Clear();
      if (design == null) { return; }
      foreach (Test test in IncludedTests)
      {
        foreach (Coverage coverage in test.Coverages)
        {
          foreach (int function_ID in coverage.TestFunction_IDs)
          {
            if (coverage.CoverageType == CoverageType.Pass)
            {
              // The parent walk marks the function itself and all its ancestors; the children walk
              // starts from the direct children so the function is not entered twice.
              AddProveByParentsInteratively(design, function_ID, test);
              FunctionChildren functionChildren = FunctionChildren.Find(function_ID);
              if (functionChildren != null)
              {
                foreach (int childrenID in functionChildren.Children)
                {
                  AddProveByChildrenIteratively(design, childrenID, test);
                }
              }
            }
            else
            {
              AddIndictsByParentsInteratively(design, function_ID, test);
              FunctionChildren functionChildren = FunctionChildren.Find(function_ID);
              if (functionChildren != null)
              {
                foreach (int childrenID in functionChildren.Children)
                {
                  AddIndictsByChildrenIteratively(design, childrenID, test);
                }
              }
            }
          }
          foreach (int failureModeID in coverage.TestFailureMode_IDs)
          {
            // A covered failure mode is marked itself, and then each function it belongs to is
            // spread up and down exactly as for a directly covered function.
            FailureMode fm = design.FailureModes.Find(failureModeID);
            if (coverage.CoverageType == CoverageType.Pass)
            {
              FailureItemTests.AddProvenByTest(failureModeID, test);
              if (fm != null)
              {
                foreach (int function_ID in fm.Function_IDs)
                {
                  AddProveByParentsInteratively(design, function_ID, test);
                  FunctionChildren functionChildren = FunctionChildren.Find(function_ID);
                  if (functionChildren != null)
                  {
                    foreach (int childrenID in functionChildren.Children)
                    {
                      AddProveByChildrenIteratively(design, childrenID, test);
                    }
                  }
                }
              }
            }
            else
            {
              FailureItemTests.AddIndictedByTest(failureModeID, test);
              if (fm != null)
              {
                foreach (int function_ID in fm.Function_IDs)
                {
                  AddIndictsByParentsInteratively(design, function_ID, test);
                  FunctionChildren functionChildren = FunctionChildren.Find(function_ID);
                  if (functionChildren != null)
                  {
                    foreach (int childrenID in functionChildren.Children)
                    {
                      AddIndictsByChildrenIteratively(design, childrenID, test);
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Marks the function and its failure modes, then recurses through Parent_IDs. Stopping when
    /// the function is not found in the design ends the walk at unknown IDs, although the unknown
    /// ID itself is still marked.
    /// </summary>
    private void AddProveByParentsInteratively(ProjectData design, int functionID, Test test)
    {
      if (design == null || test == null) { return; }
      FailureItemTests.AddProvenByTest(functionID, test);
      Function function = design.Functions.Find(functionID);
      if (function != null)
      {
        foreach (int failIDs in function.FailureMode_IDs)
        {
          FailureItemTests.AddProvenByTest(failIDs, test);
        }
        foreach (int parentIDs in function.Parent_IDs)
        {
          AddProveByParentsInteratively(design, parentIDs, test);
        }
      }
    }

    /// <summary>
    /// Marks the function and its failure modes, then recurses through the FunctionChildren map
    /// rather than the design. It therefore only reaches children registered by the last
    /// UpdateFunctionChildrent.
    /// </summary>
    private void AddProveByChildrenIteratively(ProjectData design, int functionID, Test test)
    {
      if (design == null || test == null) { return; }
      FailureItemTests.AddProvenByTest(functionID, test);
      Function function = design.Functions.Find(functionID);
      if (function != null)
      {
        foreach (int failIDs in function.FailureMode_IDs)
        {
          FailureItemTests.AddProvenByTest(failIDs, test);
        }
      }
      FunctionChildren functionChildren = FunctionChildren.Find(functionID);
      if (functionChildren != null)
      {
        foreach (int childrenIDs in functionChildren.Children)
        {
          AddProveByChildrenIteratively(design, childrenIDs, test);
        }
      }
    }

    /// <summary>
    /// Indicting counterpart of AddProveByParentsInteratively: it records the test as indicting the
    /// function, its failure modes and all ancestors.
    /// </summary>
    private void AddIndictsByParentsInteratively(ProjectData design, int functionID, Test test)
    {
      if (design == null || test == null) { return; }
      FailureItemTests.AddIndictedByTest(functionID, test);
      Function function = design.Functions.Find(functionID);
      if (function != null)
      {
        foreach (int failIDs in function.FailureMode_IDs)
        {
          FailureItemTests.AddIndictedByTest(failIDs, test);
        }
        foreach (int parentIDs in function.Parent_IDs)
        {
          AddIndictsByParentsInteratively(design, parentIDs, test);
        }
      }
    }

    /// <summary>
    /// Indicting counterpart of AddProveByChildrenIteratively: it follows the FunctionChildren map
    /// down through all descendants.
    /// </summary>
    private void AddIndictsByChildrenIteratively(ProjectData design, int functionID, Test test)
    {
      if (design == null || test == null) { return; }
      FailureItemTests.AddIndictedByTest(functionID, test);
      Function function = design.Functions.Find(functionID);
      if (function != null)
      {
        foreach (int failIDs in function.FailureMode_IDs)
        {
          FailureItemTests.AddIndictedByTest(failIDs, test);
        }
      }
      FunctionChildren functionChildren = FunctionChildren.Find(functionID);
      if (functionChildren != null)
      {
        foreach (int childrenIDs in functionChildren.Children)
        {
          AddIndictsByChildrenIteratively(design, childrenIDs, test);
        }
      }
    }
  }
}
