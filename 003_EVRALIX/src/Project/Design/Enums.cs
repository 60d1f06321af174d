/*
 * Declares the enumerations, event-handler delegates and small interfaces shared by the design,
 * diagnostics, forms, info, instruction, layout, maintenance, media, overlay and publishing
 * namespaces, using several namespace blocks in one file. Most enum members carry a StringValue
 * attribute that attaches fixed text to the value, and some also carry DisplayValue or Description
 * text. That text is separate from the member name, so renaming a member leaves its attached text
 * unchanged. Many enums set byte or sbyte as the underlying type, which limits their values to
 * 0..255 or -128..127. The interfaces and delegates only declare signatures and hold no logic.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Enums;
using SkiaSharp;

namespace EVRALIX.Project.Design
{

    /// <summary>
    /// The attached strings differ in case, "Specified" against "percent", so any text match must
    /// use exactly these spellings.
    /// </summary>
    public enum RateUnit : byte
    {

        [StringValue("Specified")]
        Specified = 0,

        [StringValue("percent")]
        Percent = 1

    }

    /// <summary>
    /// Values run 0 to 8 with no gaps, each with a StringValue equal to its name and a spaced
    /// DisplayValue. ScreenedNotTestedOrRepaired is its own value 8, not a combination of Screened
    /// 6 and NotTestedOrRepaired 7.
    /// </summary>
    public enum RepairItemVisibility : byte
    {

        [StringValue("PrimarySuspect")]
        [DisplayValue("Primary Suspect")]
        PrimarySuspect = 0,

        [StringValue("PrimarySuspectFailures")]
        [DisplayValue("Primary Suspect With Root Failures")]
        PrimarySuspectFailures = 1,

        [StringValue("SecondarySuspect")]
        [DisplayValue("Secondary Suspect")]
        SecondarySuspect = 2,

        [StringValue("SecondarySuspectFailures")]
        [DisplayValue("Secondary Suspect With Root Failures")]
        SecondarySuspectFailures = 3,

        [StringValue("NeverDisplayed")]
        [DisplayValue("Never Displayed")]
        NeverDisplayed = 4,

        [StringValue("RepairItem")]
        [DisplayValue("Repair Item")]
        RepairItem = 5,

        [StringValue("Screened")]
        [DisplayValue("Screened")]
        Screened = 6,

        [StringValue("NotTestedOrRepaired")]
        [DisplayValue("Not Tested Or Repaired")]
        NotTestedOrRepaired = 7,

        [StringValue("ScreenedNotTestedOrRepaired")]
        [DisplayValue("Screened, Not Tested Or Repaired")]
        ScreenedNotTestedOrRepaired = 8

    }

    /// <summary>
    /// Carries no attributes, so these members have no attached text, only the numbers 0 to 2.
    /// </summary>
    public enum SymbolFlagType : byte
    {
        StandardSymbol = 0,
        UndirectionalFlag = 1,
        BidirectionalFlag = 2
    }

    /// <summary>
    /// No underlying type or explicit values are given, so this is an int enum numbered by
    /// position: SVG 0, Bitmap 1, Other 2. Reordering the members changes their numbers.
    /// </summary>
    public enum ViewType
    {
        [StringValue("SVG")]
        SVG,
        [StringValue("Bitmap")]
        Bitmap,
        [StringValue("Other")]
        Other
    }
}
namespace EVRALIX.Project.Design.Events
{
    /// <summary>
    /// Each delegate is a distinct type pairing an untyped sender with its own argument class, so a
    /// matching method must be wrapped in the right delegate type for each event.
    /// </summary>
    public delegate void DesignSizeChangedHandler(object sender, DesignSizeChangedArgs e);
    public delegate void OffsetChangedHandler(object sender, OffsetChangedArgs e);
    public delegate void ViewPositionChangedHandler(object sender, ViewPositionChangedArgs e);
    public delegate void ZoomChangedHandler(object sender, ZoomChangedArgs e);
}
namespace EVRALIX.Project.Design.nets
{
    /// <summary>
    /// The attached strings contain spaces, such as "No Arrows", and do not equal the member names.
    /// </summary>
    public enum ArrowStyle : byte
    {

        [StringValue("No Arrows")]
        NoArrows = 0,

        [StringValue("Filled Arrows")]
        FilledArrows = 1,

        [StringValue("Hollow Arrows")]
        HollowArrows = 2

    }

    /// <summary>
    /// These are plain values, not bit flags: Up 2 OR Down 4 gives 6, which is LeftRight, so UpDown
    /// and LeftRight must be chosen directly rather than built by combining directions.
    /// </summary>
    public enum ArrowType : byte
    {

        [StringValue("None")]
        None = 0,

        [StringValue("Left")]
        Left = 1,

        [StringValue("Up")]
        Up = 2,

        [StringValue("Right")]
        Right = 3,

        [StringValue("Down")]
        Down = 4,

        [StringValue("UpDown")]
        UpDown = 5,

        [StringValue("LeftRight")]
        LeftRight = 6

    }

    /// <summary>
    /// The attached strings are spaced phrases; NoJunctions 0 is also the default value of a zeroed
    /// field.
    /// </summary>
    public enum JunctionStyle : byte
    {

        [StringValue("No Junctions")]
        NoJunctions = 0,

        [StringValue("Circle Junctions")]
        CircleJunctions = 1,

        [StringValue("Diamond Junctions")]
        DiamondJunctions = 2

    }

    /// <summary>
    /// AutoLabels 1 stands apart from the two fixed placements, LabelsAbove 2 and LabelsBelow 3.
    /// </summary>
    public enum LabelStyle : byte
    {

        [StringValue("No Labels")]
        NoLabels = 0,

        [StringValue("Auto Labels")]
        AutoLabels = 1,

        [StringValue("Labels Above")]
        LabelsAbove = 2,

        [StringValue("Labels Below")]
        LabelsBelow = 3

    }

    //'These values need to be contiguous beginning at zero.
    public enum NetViewType : byte
    {
        /// <summary>
        /// The five members run 0 through 4 with no gaps, so a new member would take 5 to keep the
        /// run unbroken.
        /// </summary>
        Design = 0,
        SessionGray = 1,
        InCoverage = 2,
        Location = 3,
        Hidden = 4
    }

}

namespace EVRALIX.Project.Design.ports
{

    /// <summary>
    /// The attached strings are lowercase, so "circle" rather than "Circle" is the text tied to
    /// Circle.
    /// </summary>
    public enum PortShape : byte
    {
        [StringValue("circle")]
        Circle = 0,
        [StringValue("square")]
        Square = 1,
        [StringValue("unused_x")]
        Unused_X = 2
    }

    /// <summary>
    /// Bidirectional is its own value 2, not a combination: Input 0 OR Output 1 gives 1, which is
    /// Output.
    /// </summary>
    public enum PortType : byte
    {

        [StringValue("Input")]
        Input = 0,

        [StringValue("Output")]
        Output = 1,

        [StringValue("Bidirectional")]
        Bidirectional = 2,

        [StringValue("Control")]
        Control = 3,

        [StringValue("Unused")]
        Unused = 4

    }

    // NOTE: The order in which these items appear are the same (for now) as the order used in port rotation transitions...
    // NOTE: This order is used in PortInfo objects

    public enum Side
    {
        /// <summary>
        /// The horizontal pair comes first and the vertical pair second, so XOR with 1 turns each
        /// side into its opposite: Left 0 and Right 1, Top 2 and Bottom 3.
        /// </summary>
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3
    }

}
namespace EVRALIX.Project.Design.symbols
{

    // Symbol-based Vectors 
    public enum VectorType : byte
    {
        /// <summary>
        /// Three sequential values; EMFImage 2 is listed apart from Image 1.
        /// </summary>
        [StringValue("Shape")]
        Shape = 0,

        [StringValue("Image")]
        Image = 1,

        [StringValue("EMFImage")]
        EMFImage = 2
    }

    // Shape Types
    public enum ShapeType : byte
    {
        /// <summary>
        /// Sequential values 0 to 4, each with a StringValue equal to its name.
        /// </summary>
        [StringValue("Line")]
        Line = 0,
        [StringValue("Frame")]
        Frame = 1,
        [StringValue("Oval")]
        Oval = 2,
        [StringValue("Arc")]
        Arc = 3,
        [StringValue("Polygon")]
        Polygon = 4
    }

    // Outline Fill Methods

    public enum OutlineType : byte
    {

        /// <summary>
        /// OutlineType and FillType use the same numbers and strings ("None", "FG", "BG"), so a
        /// numeric cast between them keeps the meaning; Foreground is 1 in both.
        /// </summary>
        [StringValue("None")]
        None = 0,

        [StringValue("FG")]
        Foreground = 1,

        [StringValue("BG")]
        Background = 2

    }

    // Enclosed Shape Fill Methods 

    public enum FillType : byte
    {

        [StringValue("None")]
        None = 0,

        [StringValue("FG")]
        Foreground = 1,

        [StringValue("BG")]
        Background = 2

    }

    /// <summary>
    /// These numbers differ from Media.MimeType for the same formats: png is 4 here but 6 there. A
    /// numeric cast between the two enums therefore picks the wrong format, while the attached
    /// strings, "png" in both, agree.
    /// </summary>
    public enum ImageType : byte
    {

        [StringValue("emf")]
        EMF = 0,

        [StringValue("wmf")]
        WMF = 1,

        [StringValue("jpg")]
        JPG = 2,

        [StringValue("gif")]
        GIF = 3,

        [StringValue("png")]
        PNG = 4,

        [StringValue("bmp")]
        BMP = 5

    }

}
namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// Carries DisplayValue text only, with no StringValue attributes.
    /// </summary>
    public enum DiagnosticMode : byte
    {
        [DisplayValue("None")]
        None = 0,

        [DisplayValue("Session")]
        Session = 1,

        [DisplayValue("Monitor")]
        Monitor = 2
    }
    
    /// <summary>
    /// Four sequential values, each with a StringValue equal to its name.
    /// </summary>
    public enum DetectionApproach : byte
    {
        [StringValue("Sequence")]
        Sequence = 0,

        [StringValue("Independent")]
        Independent = 1,

        [StringValue("Separate")]
        Separate = 2,

        [StringValue("Omitted")]
        Omitted = 3
    }

    /// <summary>
    /// Two values; FaultTree 0 is the default of a zeroed field.
    /// </summary>
    public enum DiagProcType : byte
    {
        [StringValue("FaultTree")]
        FaultTree = 0,

        [StringValue("Dynamic")]
        Dynamic = 1
    }

    /// <summary>
    /// The values form three blocks matching DiagSeqType: 0 to 3 are test states, 4 and 5 are
    /// fault-group states, 6 and 7 are end states.
    /// </summary>
    public enum DiagSeqState : byte
    {
        // Initial States
        [StringValue("TestStatic")]
        TestStatic = 0,

        [StringValue("TestPass")]
        TestPass = 1,

        [StringValue("TestFail")]
        TestFail = 2,

        [StringValue("TestInProgress")]
        TestInProgress = 3,

        [StringValue("FaultGroupStatic")]
        FaultGroupStatic = 4,

        [StringValue("FaultGroupSelected")]
        FaultGroupSelected = 5, // Popup shown, waiting for disposition

        [StringValue("EndStatic")]
        EndStatic = 6,

        [StringValue("EndSelected")]
        EndSelected = 7 // Popup shown, waiting to close form

    };

    /// <summary>
    /// One member for each block of states in DiagSeqState; End is 2 here.
    /// </summary>
    public enum DiagSeqType : byte
    {
        [StringValue("Test")]
        Test = 0,

        [StringValue("FaultGroup")]
        FaultGroup = 1,

        [StringValue("End")]
        End = 2
    }

    /// <summary>
    /// Shares the names Test and End with DiagSeqType, but End is 3 here and 2 there, so the two
    /// cannot be cast into each other by number.
    /// </summary>
    public enum ExecutionType : byte
    {
        [StringValue("Test")]
        Test = 0,

        [StringValue("DiagnosticProcedure")]
        DiagnosticProcedure = 1,

        [StringValue("MaintenanceProcedure")]
        MaintenanceProcedure = 2,

        [StringValue("End")]
        End = 3
    }

    /// <summary>
    /// Carries no attributes; NotStarted 0 is the default of a zeroed field.
    /// </summary>
    public enum GuidedSessionState : byte
    {
        NotStarted = 0,
        InProgress = 1,
        Completed = 2,
        Stopped = 3,
        Isolated = 4
    }

    /// <summary>
    /// Pairs a suspect number with the item object it refers to; both properties are settable.
    /// </summary>
    public interface IHRepairItem
    {
        int SuspectID { get; set; }
        Design.IItemObject ItemObject { get; set; }
    }
    
    /// <summary>
    /// Unknown 0 is the default of a zeroed field, ahead of Internal 1 and External 2.
    /// </summary>
    public enum InputType : byte
    {

        [StringValue("Unknown")]
        Unknown = 0,

        [StringValue("Internal")]
        Internal = 1,

        [StringValue("External")]
        External = 2

    }

    /// <summary>
    /// Two values, one for each branch after a test.
    /// </summary>
    public enum NextStepType : byte
    {

        [StringValue("TestPassed")]
        TestPassed = 0,

        [StringValue("TestFailed")]
        TestFailed = 1

    }

    /// <summary>
    /// Numbering starts at 1 and no member has 0, so default(ProcedureLevel), a zeroed field,
    /// matches no named member.
    /// </summary>
    public enum ProcedureLevel : byte
    {

        [StringValue("Primary")]
        Primary = 1,

        [StringValue("Secondary")]
        Secondary = 2

    }

    /// <summary>
    /// Values run 0 to 10 and are not bit flags. PrimarySuspect 3 and SecondarySuspect 4 share
    /// their strings with RepairItemVisibility but not their numbers, which are 0 and 2 there.
    /// </summary>
    public enum Status : byte
    {

        [StringValue("Unknown")]
        Unknown = 0,

        [StringValue("Good")]
        Good = 1,

        [StringValue("PartiallyGood")]
        PartiallyGood = 2,

        [StringValue("PrimarySuspect")]
        PrimarySuspect = 3,

        [StringValue("SecondarySuspect")]
        SecondarySuspect = 4,

        [StringValue("Isolated")]
        Isolated = 5,

        [StringValue("IsolatedWithin")]
        IsolatedWithin = 6,

        [StringValue("ExpicitSuspect")]
        ExplicitSuspect = 7,

        [StringValue("IsolatedCollapsed")]
        IsolatedCollapsed = 8,

        [StringValue("FullyPrognosed")]
        FullyPrognosed = 9,

        [StringValue("PartlyPrognosed")]
        PartlyPrognosed = 10

    }

    /// <summary>
    /// Unspecified is 2 here, not 0, so a zeroed field reads as Cumulative.
    /// </summary>
    public enum StatusMethod : byte
    {

        [StringValue("Cumulative")]
        Cumulative = 0,

        [StringValue("Delta")]
        Delta = 1,

        [StringValue("Unspecified")]
        Unspecified = 2

    }

}
namespace EVRALIX.Project.Diagnostics.Dynamic.Enums
{
    /// <summary>
    /// An int enum numbered 0 to 7; NoMethod 0 is the default.
    /// </summary>
    public enum BestMethod
    {
        NoMethod = 0,
        LowBest = 1,
        HighBest = 2,
        MeanBest = 3,
        MedianBest = 4,
        HalfBest = 5,
        Ascending = 6,
        Descending = 7
    }

    /// <summary>
    /// The underlying type is sbyte. Candidate 0 is the only value that is not negative, so a test
    /// for less than zero separates every other state from a candidate.
    /// </summary>
    public enum ChosenStatus : sbyte
    {

        // Answers: 
        // TestStatic             = 0, 
        // FaultGroupCandidate    = 0, 
        // TestCandidate          = 0
        Candidate = 0,


        // Answers: 
        // FaultGroupStatic       = -1, 
        // FaultGroupChosen       = -1, 
        // TestChosen             = -1, 
        // TestPass               = -1, 
        // TestFail               = -1
        Chosen = -1,


        // Answers:
        // TestRefinement         = -2,
        // FaultGroupRefinement   = -2
        Refinement = -2,

        /// <summary>
        /// Values continue one step apart down to -9; NotAllowed -3 and NeverAllowed -8 are
        /// separate values.
        /// </summary>
        NotAllowed = -3,

        NotApplicable = -4,

        TempMarked = -5,

        Excluded = -6,

        IE = -7,

        NeverAllowed = -8,

        PreReqNotMet = -9,

        // Answers:
        // TestInProgress         = -10
        Evaluated = -10,

    }

    public enum DiagStudyScope
    {
        NoScope = 0,
        DetectScope = 1,
        IsolateScope = 2,
        DiagnoseScope = 3,
        ReplaceScope = 4,
        RepairScope = 5
    };

    /// <summary>
    /// Values follow a fixed pattern: within a block, BadF is +0, GoodF +1, BadM +2 and GoodM +3; a
    /// Suspects block sits 20 above its Deps block, as N_GoodMSuspects 123 = N_GoodMDeps 103 + 20.
    /// </summary>
    public enum DomainType
    {
        NoDomain = 0,
        Test = 1,

        // Fault_Tests
        F_TestDeps = 10,

        // NominalFFail_Tests
        N_TestDeps = 20,

        // Nominal_Tests
        // Nominal_FDEP_Tests
        // Nominal_All_Tests
        N_Tests = 30,
        N_IsoTests = 31,
        N_RefTests = 32,

        // Nominal_FDEP_BadPass_Tests
        N_BadFDeps = 100,

        // Nominal_FDEP_GoodPass_Tests
        N_GoodFDeps = 101,

        // Nominal_MDEP_BadPass_Tests
        N_BadMDeps = 102,

        // Nominal_MDEP_GoodPass_Tests
        N_GoodMDeps = 103,

        // Nominal_FDEP_BadFail_They're_Suspects
        N_BadFSuspects = 120,

        // Nominal_FDEP_GoodFail_They're_Suspects
        N_GoodFSuspects = 121,

        // Nominal_MDEP_BadFail_They're_Suspects
        N_BadMSuspects = 122,

        // Nominal_MDEP_GoodFail_They're_Suspects
        N_GoodMSuspects = 123,

        // UsagePrognostic_Tests
        U_BadFDeps = 200,
        /// <summary>
        /// The U blocks mirror the N blocks 100 higher, as U_GoodFDeps 201 = N_GoodFDeps 101 + 100.
        /// </summary>
        U_GoodFDeps = 201,

        U_BadMDeps = 202,
        U_GoodMDeps = 203,

        U_BadFSuspects = 220,
        U_GoodFSuspects = 221,

        U_BadMSuspects = 222,
        U_GoodMSuspects = 223,

        /// <summary>
        /// EnclosureAG 300 and Stimuli 400 stand outside the Deps and Suspects pattern.
        /// </summary>
        EnclosureAG = 300,
        Stimuli = 400
    }

    /// <summary>
    /// Three sequential values; UnknownOutcome 0 is the default.
    /// </summary>
    public enum OutcomeType
    {
        UnknownOutcome = 0,        // Contribution (like Maint)
        TestPassed = 1,        // Positive (like Maint)
        TestFailed = 2        // Negative (like Maint)
    }

    /// <summary>
    /// Every single state except Suspect is a power of two, so states can be OR-ed together.
    /// Suspect is 0 and so holds no bit of its own. There is no Flags attribute, so ToString prints
    /// a name only for values that equal a declared member.
    /// </summary>
    public enum ProvStatus
    {
        Suspect = 0,        // Item Is a Suspect
        Proven = 1,        // Item is proven Good
        NonDetected = 2,        // Item is Undetected (too few Tests)
        NonSuspect = 4,        // Item is Not a Suspect            
        TempProven = 8,        // Item is proven Good by passing Tests (non-Revised)
        TempMarked = 16,       // Item suspect marked during simulation
        Excluded = 32,       // Item is proven Good by problem solving
        Inferred = 64,       // Item is proven Good by short-circuiting
        TempInferred = 128,      // Item is proven Good by short-circuiting (non-permanent)

        /// <summary>
        /// 6 = NonDetected 2 | NonSuspect 4.
        /// </summary>
        NonCombo = 6,        // Combines values for 'NonSuspect' and 'NonDetected'
        /// <summary>
        /// 201 = TempInferred 128 | Inferred 64 | TempProven 8 | Proven 1.
        /// </summary>
        ProvenCombo = 201,    // Combines values to turn off Prognosis etc. when Proven
        /// <summary>
        /// 65 = Inferred 64 | Proven 1.
        /// </summary>
        PrevGoodCombo = 65,     // Combines values to turn off suspicion when it was PrevGood
        /// <summary>
        /// 140 = TempInferred 128 | TempProven 8 | NonSuspect 4.
        /// </summary>
        LevelCombo = 140,    // Combines values to turn off suspicion when it was Secondary Suspect
        /// <summary>
        /// 142 is LevelCombo 140 plus NonDetected 2.
        /// </summary>
        ResetCombo = 142     // Combines values to turn off suspicion and limbo states
    }

    /// <summary>
    /// Three sequential values; Initial 0 is the default.
    /// </summary>
    public enum SimStatus
    {
        Initial = 0,
        Continue = 1,
        Regenerate = 2
    }

    /// <summary>
    /// Values run 0 to 6 in sequence and are not bit flags. TempMarked is 5 here, 16 in ProvStatus
    /// and -5 in ChosenStatus, so these enums cannot be converted into each other by number.
    /// </summary>
    public enum SuspStatus : sbyte
    {
        NotSuspect = 0,        // Item is Not a Suspect
        Suspected = 1,        // Item Is a Suspect
        Excluded = 2,         // Item is excluded by problem solving
        TempSuspected = 3,     // Item is suspected by explanation (non-permanent)
        PrevSuspected = 4,     // Item was suspected by explanation (permanent)
        TempMarked = 5,        // Item suspect marked during simulation
        PrevMarked = 6         // Item suspect marked by Purge Simulation
    }

    /// <summary>
    /// Three values; UnknownTTopo 0 is the default.
    /// </summary>
    public enum TestTopoType
    {
        UnknownTTopo = 0,            // (like Maint)
        InternalTest = 1,            // Internally Generated Test (diag data) (like Maint)
        TerminalTest = 2,            // Observed Functional Test (like Maint)
    }

    /// <summary>
    /// Sequential values, not flags. DetectionTest 1 and IsolationTest 2 match the bits in
    /// UsageType, but RefinementTest 3 cast to UsageType would read as Detection | Isolation.
    /// </summary>
    public enum TestUsageType
    {
        UnknownTUsage = 0,           // No usage determined (like Maint)
        DetectionTest = 1,           // Is a Detection Test  (like Maint)
        IsolationTest = 2,           // Is an Isolation Test  (like Maint)
        RefinementTest = 3,           // Used for isolating lower levels within a FRU or to 
                                      // degrade the suspects of multiple FRUs
        ExplicitTest = 4            // Earmarks just two FRUs as the most likely suspects (without guidance for FRU pass/fail determination)
    }

    /// <summary>
    /// Members are bits to combine, so Detection | Prognostic is 9. Unknown 0 sets no bit, and
    /// HasFlag(Unknown) returns true for any value.
    /// </summary>
    [Flags()]
    public enum UsageType
    {
        Unknown = 0,
        Detection = 1,        // (Bit Flags)
        Isolation = 2,
        Replacement = 4,
        Prognostic = 8,
        Template = 16,
        Explicit = 32
    }

    /// <summary>
    /// Nine sequential values; NoType 0 is the default.
    /// </summary>
    public enum WeightType
    {
        NoType = 0,        // Not Weighted
        Direct = 1,        // Used for (Instructions, Resources, Time)
        Sum = 2,
        Max = 3,       // Max value determines cost (Input, Output)
        Min = 4,
        Mean = 5,
        Count = 6,
        CountDiff = 7,
        CountSame = 8
    }

    /// <summary>
    /// Member names carry the WeightType_ prefix, and the values run 0 to 2.
    /// </summary>
    public enum WeightingType
    {
        WeightType_Unspecified = 0,
        WeightType_Test = 1,
        WeightType_MProcAction = 2
    }
}
namespace EVRALIX.Project.Events
{
    /// <summary>
    /// AppearanceChangedHandler and DesignViewChangedHandler take plain EventArgs; the other
    /// handlers take their own argument classes.
    /// </summary>
    public delegate void AppearanceChangedHandler(object sender, EventArgs e);
    public delegate void BringToFrontRequestedHandler(object sender, BringToFrontRequestedArgs e);
    public delegate void CurrentProcedureChangedHandler(object sender, CurrentProcedureChangedArgs e);
    public delegate void CurrentStepChangedHandler(object sender, CurrentStepChangedArgs e);
    public delegate void DesignViewChangedHandler(object sender, EventArgs e);
    public delegate void DiagnosticModeChangedHandler(object sender, DiagnosticModeChangedArgs e);
    public delegate void ItemClassificationHandler(object sender, ItemClassificationHandlerArgs e);
    public delegate void ItemIDHandler(object sender, ItemIDHandlerArgs e);
    /// <summary>
    /// Unlike the other handlers, the sender is typed as Diagnostics.ItemStatuses rather than
    /// object.
    /// </summary>
    public delegate void ItemStatusCalculatedHandler(Diagnostics.ItemStatuses sender, EventArgs e);
    public delegate void ObjectSelectedHandler(object sender, ObjectSelectedArgs e);
    public delegate void OpenDesignViewHandler(object sender, OpenDesignViewArgs e);
    public delegate void OpenInfoDesignHandler(object sender, OpenInfoDesignArgs e);
    public delegate void OpenPropertiesHandler(object sender, OpenPropertiesArgs e);
    public delegate void ProjectNameChangedHandler(object sender,ProjectNameChangedArgs e);
    public delegate void ProjectViewRequestedHandler(object sender, ProjectViewRequestedArgs e);
    public delegate void SecurityRightValueChangedHandler(object sender,SecurityRightValueChangedArgs e);
    public delegate void SelectedProjectItemChangedHandler(object sender, SelectedProjectItemChangedArgs e);
    public delegate void SessionStateChangedHandler(object sender, SessionStateChangedArgs e);
    public delegate void ViewModeChangedHandler(object sender, ViewModeChangedArgs e);
}
namespace EVRALIX.Project.Forms
{

    /// <summary>
    /// Three sequential values; Pending 0 is the default.
    /// </summary>
    public enum DatumStatus
    {
        Pending = 0,
        Loading = 1,
        Complete = 2
    }

    // These datum types are used to flag datum that can be asynchronously loaded.
    public enum DatumType
    {

        /// <summary>
        /// Only the first member has an explicit value, so the rest count up from it: Items is 4
        /// and DiagnosticSteps is 18. Inserting a member in the middle shifts every later value by
        /// one.
        /// </summary>
        [StringValue("Design Data")]
        DesignData = 0,

        [StringValue("Design Instances")]
        DesignInstances,

        [StringValue("Design Comments")]
        DesignComments,

        [StringValue("Color Labels")]
        ColorLabels,

        [StringValue("Items")]
        Items,

        /// <summary>
        /// The attached text "I/O Flags" differs from the member name IOObjects.
        /// </summary>
        [StringValue("I/O Flags")]
        IOObjects,

        [StringValue("Annotations")]
        Annotations,

        [StringValue("Functions")]
        Functions,

        [StringValue("Failure Modes")]
        FailureModes,

        [StringValue("Nets")]
        Nets,

        [StringValue("Symbols")]
        Symbols,

        [StringValue("Maintenance Data")]
        MaintenanceData,

        [StringValue("Maintenance Procedures")]
        MaintenanceProcedures,

        [StringValue("Test Data")]
        TestData,

        [StringValue("Test Procedures")]
        TestProcedures,

        /// <summary>
        /// The attached text is "Test Definitions" while the member is named Tests.
        /// </summary>
        [StringValue("Test Definitions")]
        Tests,

        [StringValue("Test Groups")]
        TestGroups,

        [StringValue("Diagnostic Data")]
        DiagnosticData,

        [StringValue("Diagnostic Steps")]
        DiagnosticSteps

    }
}
namespace EVRALIX.Project.IDs
{
    /// <summary>
    /// Both the number and the name are settable.
    /// </summary>
    public interface IID
    {
        int ID { get; set; }
        string Name { get; set; }
    }

    /// <summary>
    /// Internal, so only code in the same assembly can see it. Read and Write take the same
    /// SerializationInfo and StreamingContext pair used by .NET serialization, plus an infoLabel
    /// string.
    /// </summary>
    internal interface IIDSerialize
    {
        void Read(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, string infoLabel);
        void Write(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context, string infoLabel);
    }
}
namespace EVRALIX.Project.Info
{
    /// <summary>
    /// Two values, each with a StringValue equal to its name.
    /// </summary>
    public enum DisplayLocation : byte
    {
        [StringValue("Header")]
        Header = 0,
        [StringValue("List")]
        List = 1
    }

    /// <summary>
    /// An int enum with no attributes; member names are used exactly as written.
    /// </summary>
    public enum InfoDescriptionType
    {
        Default = 0,
        Scipted = 1,
        Attribute = 2
    }

    /// <summary>
    /// Values run 0 to 4, and StringValue and DisplayValue differ on some members.
    /// </summary>
    public enum InfoDisplayType : byte
    {

        [StringValue("DoNotDisplay")]
        [DisplayValue("Do Not Display")]
        DoNotDisplay = 0,

        [StringValue("PropertyGrid")]
        [DisplayValue("Property Grid")]
        PropertyGrid = 1,

        [StringValue("Table")]
        [DisplayValue("Table")]
        Table = 2,

        /// <summary>
        /// This one member has three different texts: the name GroupLayout, the string "GroupBox"
        /// and the display text "Grouped Table".
        /// </summary>
        [StringValue("GroupBox")]
        [DisplayValue("Grouped Table")]
        GroupLayout = 3,

        [StringValue("RepairTable")]
        [DisplayValue("Repair Item Table")]
        RepairTable = 4,
    }

    /// <summary>
    /// Two values; Standard 0 is the default.
    /// </summary>
    public enum InfoPanelUsage : byte
    {

        [StringValue("Standard")]
        [DisplayValue("Standard Info Panel")]
        Standard = 0,

        [StringValue("GuidedTroubleshooting")]
        [DisplayValue("Guided Troubleshooting")]
        GuidedTroubleshooting = 1,

    }

    /// <summary>
    /// Three sequential values, each with a StringValue and a DisplayValue.
    /// </summary>
    public enum InfoType : byte
    {

        [StringValue("Objects")]
        [DisplayValue("Objects")]
        Objects = 0,

        [StringValue("Tests")]
        [DisplayValue("Tests")]
        Tests = 1,

        [StringValue("FaultGroups")]
        [DisplayValue("Fault Groups")]
        FaultGroups = 2
    }

    /// <summary>
    /// Two values; Object 0 is the default.
    /// </summary>
    public enum ItemContext : byte
    {

        [StringValue("Object")]
        [DisplayValue("Object")]
        Object = 0,

        [StringValue("RepairItem")]
        [DisplayValue("Repair Item")]
        RepairItem = 1,
    }

    /// <summary>
    /// All three members are read-only getters.
    /// </summary>
    public interface IInfoObject
    {

        string Name { get; }


        string Description { get; }


        Types.AttributeCollection Attributes { get; }
    }

    /// <summary>
    /// Has a single member, so every valid value is Attribute 0.
    /// </summary>
    public enum SourceType : byte
    {

        [StringValue("Attribute")]
        Attribute = 0

    }
}
namespace EVRALIX.Project.Instructions
{
    //        InstructionType values
    //Test
    //TestSetup
    //Remediation

    public enum EditType : byte
    {

        /// <summary>
        /// Shares its name with Overlays.VectorElements.EditType, so code that imports both
        /// namespaces must qualify it. The font members 3 to 6 are single values, not flags, so
        /// bold and italic together cannot be held in one value.
        /// </summary>
        [StringValue("Unspecified")]
        Unspecified = 0,

        [StringValue("TextChange")]
        TextChange = 1,

        [StringValue("CrossOut")]
        CrossOut = 2,

        [StringValue("FontRegular")]
        FontRegular = 3,

        [StringValue("FontBold")]
        FontBold = 4,

        [StringValue("FontItalic")]
        FontItalic = 5,

        [StringValue("FontUnderline")]
        FontUnderline = 6
    }

    /// <summary>
    /// Besides the three kinds in the note above, this enum has Unspecified 0 and Enclosure 4.
    /// </summary>
    public enum InstructionType : byte
    {

        [StringValue("Unspecified")]
        Unspecified = 0,

        [StringValue("Test")]
        Test = 1,

        [StringValue("TestSetup")]
        TestSetup = 2,

        [StringValue("Remediation")]
        Remediation = 3,

        [StringValue("Enclosure")]
        Enclosure = 4

    }

    /// <summary>
    /// The numbers differ from Maintenance.MainType: Replace is 0 here and 2 there, and Adjust is 2
    /// here and 0 there; only Repair is 1 in both.
    /// </summary>
    public enum RemediationType : byte
    {

        [StringValue("Replace")]
        Replace = 0,

        [StringValue("Repair")]
        Repair = 1,

        [StringValue("Adjust")]
        Adjust = 2

    }
}
namespace EVRALIX.Project.Layout
{
    /// <summary>
    /// Each value times 90 gives the angle in degrees, so Rotated270 is 3.
    /// </summary>
    public enum Rotation : byte
    {
        None = 0,
        Rotated90 = 1,
        Rotated180 = 2,
        Rotated270 = 3
    }

    /// <summary>
    /// Pages are addressed by int. GotoPage returns bool, while NextPage and PreviousPage return
    /// nothing.
    /// </summary>
    public interface IMultipage
    {
        int CurrentPage { get; set; }
        int PageCount { get; }

        event EventHandler CurrentPageChanged;
        event EventHandler ResolutionChanged;

        void NextPage();
        void PreviousPage();
        bool GotoPage(int page);
    }

    /// <summary>
    /// Declares quarter turns in both directions and nothing else.
    /// </summary>
    public interface IRotatable
    {
        void RotateClockwise();
        void RotateCounterClockwise();
    }

    /// <summary>
    /// Positions and sizes use SkiaSharp's SKPoint and SKSize. Refresh and Redraw are declared as
    /// separate operations.
    /// </summary>
    public interface IViewCanvas
    {
        SKPoint ScrollPosition { get; set; }
        SKSize ClientSize { get; }
        event System.EventHandler Resize;
        void Refresh();
        void Redraw();
        ViewLayout ViewLayout { get; }
        void HideToolTip();
        /// <summary>
        /// The tooltip takes text, a title and x and y coordinates, plus a tempTip flag.
        /// </summary>
        void ShowToolTip(string text, string title, int x, int y, bool tempTip);
        IViewControl ViewControl { get; }
    }

    /// <summary>
    /// ScrollBarWidth is read-only, while ViewLayout and ScrollPosition are settable.
    /// </summary>
    public interface IViewControl
    {
        ViewLayout ViewLayout { get; set; }
        SKPoint ScrollPosition { get; set; }
        int ScrollBarWidth { get; }

    }
}
namespace EVRALIX.Project.Maintenance
{
    /// <summary>
    /// The attached strings are lowercase and the display texts are capitalized.
    /// </summary>
    public enum MainType : byte
    {

        [StringValue("adjust")]
        [DisplayValue("Adjust")]
        Adjust = 0,

        [StringValue("repair")]
        [DisplayValue("Repair")]
        Repair = 1,

        [StringValue("replace")]
        [DisplayValue("Replace")]
        Replace = 2,

        [StringValue("inspect")]
        [DisplayValue("Inspect")]
        Inspect = 3,
    }

    // Repair Instruction Sync Values
    public enum RepairInstructionsSource
    {

        /// <summary>
        /// Uses a Description attribute rather than DisplayValue, and has int as its underlying
        /// type.
        /// </summary>
        [StringValue("DefaultDescriptionSource")]
        [Description("Default Description Source")]
        DefaultDescriptionSource = 0,

        [StringValue("MaintenanceProcedureDescription")]
        [Description("Maintenance Procedure Description")]
        MaintenanceProcedureDescription = 1,

        [StringValue("FaultGroupAttribute")]
        [Description("FaultGroup Attribute")]
        FaultGroupAttribute = 2,

        [StringValue("RepairItemAttribute")]
        [Description("Constructed from a composite of repair item repair instructions.")]
        RepairItemAttribute = 3,
    }


    /// <summary>
    /// Two values; PromptAndRetest 0 is the default.
    /// </summary>
    public enum FaultGroupBehavior
    {
        [StringValue("PromptAndRetest")]
        [DisplayValue("Prompt for repair comments and then retest.")]
        PromptAndRetest = 0,

        [StringValue("RetestOnly")]
        [DisplayValue("Retest without prompting for repair comments.")]
        RetestOnly = 1
    }
}
namespace EVRALIX.Project.Media
{

    /// <summary>
    /// Member names are lowercase, and Unspecified 0 is the default.
    /// </summary>
    public enum MimeType : byte
    {

        [StringValue("Unspecified")]
        [DisplayValue("Unspecified")]
        Unspecified = 0,

        [StringValue("bmp")]
        [DisplayValue("BMP Image")]
        bmp = 1,

        [StringValue("exif")]
        [DisplayValue("Exif Image")]
        exif = 2,

        [StringValue("gif")]
        [DisplayValue("GIF Image")]
        gif = 3,

        [StringValue("jpg")]
        [DisplayValue("JPG Image")]
        jpg = 4,

        [StringValue("pdf")]
        [DisplayValue("PDF Document")]
        pdf = 5,

        [StringValue("png")]
        [DisplayValue("PNG Image")]
        png = 6,

        [StringValue("rtf")]
        [DisplayValue("RTF Document")]
        rtf = 7,

        [StringValue("tiff")]
        [DisplayValue("TIFF Image")]
        tiff = 8,

        [StringValue("doc")]
        [DisplayValue("MS Word Document")]
        doc = 9,

        [StringValue("emf")]
        [DisplayValue("EMF Image")]
        emf = 10,

        [StringValue("wmf")]
        [DisplayValue("WMF Image")]
        wmf = 11,

        [StringValue("html")]
        [DisplayValue("HTML Document")]
        html = 12

    }
}
namespace EVRALIX.Project.Overlays
{
    /// <summary>
    /// Its argument type is AssociationChangedArgs.
    /// </summary>
    public delegate void AssociationAdded(object sender, AssociationChangedArgs e);

    // All objects that do associations should implement this interface
    public interface IAssociations
    {
        /// <summary>
        /// Exposes a read-only association collection.
        /// </summary>
        AssociationCollection Associations { get; }
    }

    // enum LeaderEndShape is declared once, in Overlays/LeaderLine.cs.

    [Flags()]
    public enum UsageType : byte
    {
        /// <summary>
        /// A byte flag set in which None 0 sets no bit and single bits run from 1 to 16.
        /// </summary>
        None = 0,

        /// <summary>
        /// The attached string is "ItemObject", not the member name Diagnostic.
        /// </summary>
        [StringValue("ItemObject")]
        Diagnostic = 1,

        [StringValue("Test")]
        Test = 2,

        [StringValue("TestSetup")]
        TestSetup = 4,

        [StringValue("Remediation")]
        Remediation = 8,

        [StringValue("Level")]
        Level = 16,

        /// <summary>
        /// 255 sets all eight bits, so HasFlag on Global is true for every member; the bits 32, 64
        /// and 128 are set but have no name.
        /// </summary>
        [StringValue("General")]
        Global = 255

    }

    /// <summary>
    /// Three values; CaptionAndText 0 is the default.
    /// </summary>
    public enum MessageDisplayType
    {
        CaptionAndText = 0,
        CaptionOnly = 1,
        TextOnly = 2
    }

    // Used when doing selections
    public enum SelectionFillType
    {
        /// <summary>
        /// Three sequential values.
        /// </summary>
        Component = 0,
        Assembly = 1,
        GroupItems = 2
    }
}
namespace EVRALIX.Project.Overlays.VectorElements
{

    // Vector-based shape types
    public enum ElementType
    {

        /// <summary>
        /// Four sequential values; Hotspot 3 is listed among the shapes.
        /// </summary>
        Rectangle = 0,
        Ellipse = 1,
        Polygon = 2,
        Hotspot = 3

    }

    // Edit States

    public enum EditType
    {

        /// <summary>
        /// Corners take 1 to 4 and edges 5 to 8 in the order Top, Left, Bottom, Right, followed by
        /// the point and element operations 9 to 12.
        /// </summary>
        Unspecified = 0,
        TopLeft = 1,
        TopRight = 2,
        BottomLeft = 3,
        BottomRight = 4,
        Top = 5,
        Left = 6,
        Bottom = 7,
        Right = 8,
        PointDrag = 9,
        ElementDrag = 10,
        PointAdd = 11,
        PointRemove = 12

    }

    // Vector editState

    public enum EditingState
    {

        /// <summary>
        /// Creating is 0, so a zeroed field reads as Creating rather than NotEditing 2.
        /// </summary>
        Creating = 0,
        Editing = 1,
        NotEditing = 2

    }

    // Line drawing modes

    public enum DashStyle
    {

        /// <summary>
        /// Six sequential values, with Custom 5 last.
        /// </summary>
        Solid = 0,
        Dash = 1,
        Dot = 2,
        DashDot = 3,
        DashDotDot = 4,
        Custom = 5

    }

    public enum SegmentType
    {

        Line = 0,
        Curve = 1

    }

}
namespace EVRALIX.Project.Publishing
{
    public enum IncludedSymbols : byte
    {

        /// <summary>
        /// Values run 0 to 2, with All 0 as the default of a zeroed field.
        /// </summary>
        [StringValue("All")]
        All = 0,

        [StringValue("eXpressSymbols")]
        eXpressSymbols = 1,

        [StringValue("None")]
        None = 2

    }
}
