/*
 * Numbers sixty-one kinds of selectable object as ints 0 through 60, and tags each with a
 * GridTitle attribute from EVRALIX.Enums. The titles are not unique: several members share one
 * title, so a title names a group and cannot map back to a single member. Values are explicit and
 * contiguous, so the stored number, not the declaration order, identifies a member.
 */
using EVRALIX.Enums;

namespace EVRALIX.Collections.SelectedObjects
{
    public enum SelectedObjectType : int
    {
        /// <summary>
        /// None, Unknown, MultiObject and AuthoringProject all carry the title Project. None is 0,
        /// so default(SelectedObjectType) is None.
        /// </summary>
        [GridTitle("Project")]
        None = 0,
        [GridTitle("Project")]
        Unknown = 1,
        [GridTitle("Project")]
        MultiObject = 2,
        [GridTitle("Project")]
        AuthoringProject = 3,
        /// <summary>
        /// ProjectItem and ProjectData share the title Diagnostic rather than Project.
        /// </summary>
        [GridTitle("Diagnostic")]
        ProjectItem = 4,
        [GridTitle("Diagnostic")]
        ProjectData = 5,
        /// <summary>
        /// Items covers four members: ItemReference 6, Item 7, ItemObject 8 and, further down,
        /// IItemObject 49, so a shared title is not tied to a contiguous range.
        /// </summary>
        [GridTitle("Items")]
        ItemReference = 6,
        [GridTitle("Items")]
        Item = 7,
        [GridTitle("Items")]
        ItemObject = 8,
        [GridTitle("Functions")]
        Function = 9,
        [GridTitle("Failure Modes")]
        FailureMode = 10,
        [GridTitle("Ports")]
        Port = 11,
        [GridTitle("Nets")]
        Net = 12,
        [GridTitle("Item Aspects")]
        ItemAspectCollection = 13,
        [GridTitle("Item Aspects")]
        ItemAspect = 14,
        [GridTitle("Item Aspects")]
        AspectReference = 15,
        [GridTitle("Test Groups")]
        TestGroup = 16,
        [GridTitle("Tests")]
        TestDetails = 17,
        [GridTitle("Tests")]
        TestDetailsCollection = 18,
        [GridTitle("Tests")]
        Tests = 19,
        [GridTitle("Fault Groups")]
        FaultGroup = 20,
        /// <summary>
        /// FaultGroupRepairItemHashList and FaultGroupCollection each have a title of their own,
        /// while FaultGroup 20 and FaultGroupLocation 23 share Fault Groups.
        /// </summary>
        [GridTitle("Repair Item Group")]
        FaultGroupRepairItemHashList = 21,
        [GridTitle("Fault Group Definition")]
        FaultGroupCollection = 22,
        [GridTitle("Fault Groups")]
        FaultGroupLocation = 23,
        [GridTitle("Messages")]
        MessagesCollection = 24,
        [GridTitle("Messages")]
        Message = 25,
        [GridTitle("Message Sets")]
        MessageSet = 26,
        [GridTitle("Document References")]
        DocumentReferenceCollection = 27,
        [GridTitle("Document References")]
        DocumentReference = 28,
        [GridTitle("Test Results")]
        TestResultsConfiguration = 29,
        [GridTitle("Test Results")]
        TestResultsReference = 30,
        /// <summary>
        /// The four converter members, 31 to 34, all share Data Converters.
        /// </summary>
        [GridTitle("Data Converters")]
        ATEasyCDNConverter = 31,
        [GridTitle("Data Converters")]
        DependencyMatrixConverter = 32,
        [GridTitle("Data Converters")]
        DependencyMatrixConverterCollection = 33,
        [GridTitle("Data Converters")]
        DASHConverter = 34,
        [GridTitle("TSWP Export")]
        DiagnosticSpreadsheet = 35,
        [GridTitle("Design Reports")]
        MSWordReports = 36,
        [GridTitle("Design Reports")]
        MSWordReport = 37,
        [GridTitle("View Categories")]
        ViewCategoryList = 38,
        [GridTitle("View Categories")]
        ViewCategory = 39,
        [GridTitle("View Details")]
        ViewDetails = 40,
        [GridTitle("Views")]
        ProjectView = 41,
        [GridTitle("Overlays")]
        OverlayReference = 42,
        [GridTitle("Info Designs")]
        InfoDesignCollection = 43,
        [GridTitle("Info Designs")]
        InfoDesign = 44,
        [GridTitle("Reports")]
        IReportConfiguration = 45,
        [GridTitle("Reports")]
        ReportConfigurationCollection = 46,
        [GridTitle("Layouts")]
        LayoutList = 47,
        [GridTitle("Layouts")]
        ViewPanelLayout = 48,
        [GridTitle("Items")]
        IItemObject = 49,
        [GridTitle("Diagnostic Strategies")]
        DiagnosticStrategy = 50,
        [GridTitle("Diagnostic Procedures")]
        DiagnosticProcedure = 51,
        [GridTitle("Classifications")]
        ItemClassificationCollection = 52,
        [GridTitle("Classifications")]
        ItemClassification = 53,
        /// <summary>
        /// Subsets spans four members, 54 to 57, covering both selection sets and combination
        /// subsets.
        /// </summary>
        [GridTitle("Subsets")]
        SelectionSetCollection = 54,
        [GridTitle("Subsets")]
        SelectionSet = 55,
        [GridTitle("Subsets")]
        CombinationSubsetCollection = 56,
        [GridTitle("Subsets")]
        CombinationSubset = 57,
        /// <summary>
        /// FolderObject, FileObject and HierData 60 each have a title used by no other member.
        /// </summary>
        [GridTitle("Folders")]
        FolderObject = 58,
        [GridTitle("Files")]
        FileObject = 59,
        [GridTitle("Design")]
        HierData = 60
    }
}
