
/*
 * Gives names to the integers 0 through 52, one per member, backed by int, with no gaps or
 * repeats. Paired entries such as FolderClosed/FolderOpen and
 * TestGroupFolderClosed/TestGroupFolderOpen sit on adjacent numbers.
 */
namespace EVRALIX.AvaloniaTreeNodes
{ 
    public enum ImageIndexValue : int
    {
        /// <summary>
        /// Values are explicit, so a cast yields the written number rather than the declaration
        /// position. An int outside 0 to 52 still casts to this type without matching any member.
        /// </summary>
        FolderClosed = 0,
        FolderOpen = 1,
        FolderEmpty = 2,
        Project = 3,
        Diagnostic = 4,
        Component = 5,
        MultiObjectItem = 6,
        Assembly = 7,
        Function = 8,
        FailureMode = 9,
        FaultGroup = 10,
        Test = 11,
        List = 12,
        TestGroupFolderClosed = 13,
        TestGroupFolderOpen = 14,
        Session = 15,
        ViewCategory = 16, 
        DesignView = 17,
        ImageView = 18, 
        PDF = 19,
        Overlay = 20,
        Documents = 21,
        Document = 22,
        TestResultsReference = 23,
        DocumentConvert = 24,
        FormItems = 25,
        TestScript = 26,
        Reports = 27,
        Report = 28,
        Layout = 29,
        Aspect = 30,
        Message = 31,
        MessageFolder = 32,
        DiagnosticStep = 33,
        SelectionSets = 34,
        SelectionSet = 35,
        classification = 36,
        DependencyMatrix = 37,
        OperationalTest = 38,
        UserInitiatedTest = 39,
        ProbeTest = 40,
        InspectionTest = 41,
        SignatureTest = 42,
        BITTest = 43,
        GroupTest = 44,
        MultiOutcomeTest = 45,
        MaintenaceProcTest = 46,
        DiagnosticProcTest = 47,
        HierarchicalTest = 48,
        EffectTest = 49,
        RepairItem = 50,
        RepairItemUp = 51,
        RepairAtLevel = 52
    }
}
