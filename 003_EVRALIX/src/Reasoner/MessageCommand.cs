/*
 * Numbers each command that can be sent to the reasoner. Commands are grouped in bands of one
 * hundred by subject: project, design loading and settings, design details, common settings, unit
 * under test, items, item objects, functions, failure modes, fault groups, tests, test groups,
 * test results, detected failures, diagnostic steps, diagnostic actions and current diagnostic
 * state. Every value is set explicitly, so the numbers do not depend on member order.
 */
using System;

namespace EVRALIX.Reasoner
{
   /// <summary>
   /// Backed by Int16, so every value must fit between -32768 and 32767.
   /// </summary>
   public enum MessageCommand : Int16
   {
      /// <summary>
      /// Zero is the default value of any uninitialized MessageCommand, so an unset command reads
      /// as NotSpecified.
      /// </summary>
      NotSpecified = 0,

      /// <summary>
      /// This value sits alone below the project band that starts at 100.
      /// </summary>
      GetReasoner_OpteXpressVersion = 54,
      /// <summary>
      /// In this band and in most later bands, the round number fetches all details at once and the
      /// following numbers fetch one field each; for example, GetProject_Name is 101.
      /// </summary>
      GetProject_AllDetails = 100,
      GetProject_Name = 101,
      GetProject_Description = 102,
      GetProject_Revision = 103,
      GetProject_RevisionDate = 104,
      GetProject_Implementer = 105,
      GetProject_PublishingTool = 106,
      GetProject_PublishingToolVersion = 107,
      GetProject_Purpose = 108,
      GetProject_History = 109,
      GetProject_DesignList = 110,

      // COMMANDS ABOVE HERE DO NOT REQUIRE A DESIGN TO BE LOADED

      LoadDesign = 200,

      // COMMANDS BETWEEN 200 AND 299 INCLUSIVE DO NOT REQUIRE A DESIGN TO BE LOADED

      UnloadDesign = 201,
      /// <summary>
      /// Values 204 to 207 are unassigned; the date format pair is 202/203 and the log path pair is
      /// 208/209.
      /// </summary>
      GetDateFormat = 202,
      SetDateFormat = 203,
      GetLogPath = 208,
      SetLogPath = 209,
      StartLogging = 210,
      EndLogging = 211,

      DisableLicensing = -4241,

      // COMMANDS ABOVE HERE DO NOT REQUIRE A DESIGN TO BE LOADED

      GetDesignDetails = 300,
      /// <summary>
      /// Numbers 301 to 312 each fetch one design version field; 313 to 318 fetch attribute data;
      /// 319 to 325 return ID lists for each kind of object.
      /// </summary>
      GetDesignName = 301,
      GetDesignDescription = 302,
      GetDesignVersion = 303,
      GetDesignVersionDate = 304,
      GetDesignVersionRevision = 305,
      GetDesignVersionImplementer = 306,
      GetDesignVersionExportTool = 307,
      GetDesignVersionExportToolVersion = 308,
      GetDesignVersionPublishingTool = 309,
      GetDesignVersionPublishingToolVersion = 310,
      GetDesignVersionPurpose = 311,
      GetDesignVersionHistory = 312,
      GetAllAttributeTemplates = 313,
      GetItemAttributes = 314,
      GetFunctionAttributes = 315,
      GetFailureModeAttributes = 316,
      GetTestAttributes = 317,
      GetFaultGroupAttributes = 318,
      GetAllItemIDs = 319,
      GetAllFunctionIDs = 320,
      GetAllFailureModeIDs = 321,
      GetAllTestIDs = 322,
      GetAllDetectionTestIDs = 323,
      GetAllFaultGroupIDs = 324,
      GetAllPortIDs = 325,

      /// <summary>
      /// Sits alone in the 350 range, apart from the 300 to 325 design queries.
      /// </summary>
      Design_HasConnectionData = 351,

      // REASONER COMMON SETTINGS
      GetItemContextParentSource = 400,
      /// <summary>
      /// Settings from 400 to 423 come in pairs where the Get value is even and the matching Set
      /// value is one higher; for example, GetTestCodeSource is 408 and SetTestCodeSource is 409.
      /// </summary>
      SetItemContextParentSource = 401,
      GetItemContextParentAttribute = 402,
      SetItemContextParentAttribute = 403,
      GetItemContextDelimeter = 404,
      SetItemContextDelimeter = 405,
      GetTestContextAttribute = 406,
      SetTestContextAttribute = 407,
      GetTestCodeSource = 408,
      SetTestCodeSource = 409,
      GetTestCodeAttribute = 410,
      SetTestCodeAttribute = 411,
      GetFaultCodeSource = 412,
      SetFaultCodeSource = 413,
      GetFaultCodeAttribute = 414,
      SetFaultCodeAttribute = 415,
      GetTestProcedureSource = 416,
      SetTestProcedureSource = 417,
      GetTestProcedureAttribute = 418,
      SetTestProcedureAttribute = 419,
      GetRepairProcedureSource = 420,
      SetRepairProcedureSource = 421,
      GetRepairProcedureAttribute = 422,
      SetRepairProcedureAttribute = 423,
      // REASONER COMMON SETTINGS

      GetUUTAllDetails = 500,
      /// <summary>
      /// In the unit band, Get values are odd and each Set value is one higher, for example
      /// 501/502; the parity is the reverse of the 400 band, so parity cannot tell a Get from a
      /// Set.
      /// </summary>
      GetUUTModel = 501,
      SetUUTModel = 502,
      GetUUTVersion = 503,
      SetUUTVersion = 504,
      GetUUTUnitID = 505,
      SetUUTUnitID = 506,
      GetUUTLocation = 507,
      SetUUTLocation = 508,
      GetUUTComment = 509,
      SetUUTComment = 510,

      /// <summary>
      /// The item band runs from 600 to 617 and covers identity, hierarchy, failure data,
      /// attributes and related lists.
      /// </summary>
      GetItemAllDetails = 600,
      GetItemExternalID = 601,
      GetItemHierExtID = 602,
      GetItemName = 603,
      GetItemDescription = 604,
      GetItemContext = 605,
      GetItemParent_Item_ID = 606,
      GetItemParent_Object_ID = 607,
      GetItemObjectType = 608,
      GetItemFailureRate = 609,
      GetItemFailureProbability = 610,
      GetItemIsRepairItem = 611,
      GetItemAttribute = 612,
      GetItemAllAttributes = 613,
      GetItemFunctions = 614,
      GetItemFailureModes = 615,
      GetItemItemObjects = 616,
      GetItemRepairInstructions = 617,

      /// <summary>
      /// The item object band stops at 710; GetPortName sits alone at 751.
      /// </summary>
      GetItemObjectAllDetails = 700,
      GetItemObjectExternalID = 701,
      GetItemObjectName = 702,
      GetItemObjectDescription = 703,
      GetItemObjectContext = 704,
      GetItemObjectParent_Item_ID = 705,
      GetItemObjectObjectType = 706,
      GetItemObjectAttribute = 707,
      GetItemObjectAllAttributes = 708,
      GetItemObjectFunctions = 709,
      GetItemObjectFailureModes = 710,

      GetPortName = 751,

      /// <summary>
      /// The function band runs from 800 to 808.
      /// </summary>
      GetFunctionAllDetails = 800,
      GetFunctionName = 801,
      GetFunctionContext = 802,
      GetFunctionParent_Item_ID = 803,
      GetFunctionParent_Object_ID = 804,
      GetFunctionFailureProbability = 805,
      GetFunctionIsFaultGroupMessage = 806,
      GetFunctionAttribute = 807,
      GetFunctionAllAttributes = 808,

      /// <summary>
      /// The failure mode band runs from 900 to 912 and includes both a rate (907) and a raw rate
      /// (908).
      /// </summary>
      GetFailureModeAllDetails = 900,
      GetFailureModeName = 901,
      GetFailureModeContext = 902,
      GetFailureModeParent_Item_ID = 903,
      GetFailureModeParent_Object_ID = 904,
      GetFailureModeFailureProbability = 905,
      GetFailureModeIsFaultGroupMessage = 906,
      GetFailureModeRate = 907,
      GetFailureModeRawRate = 908,
      GetFailureModeSeverity = 909,
      GetFailureModeSeverityValue = 910,
      GetFailureModeAttribute = 911,
      GetFailureModeAllAttributes = 912,

      /// <summary>
      /// The fault group band runs from 1000 to 1010.
      /// </summary>
      GetFaultGroupAllDetails = 1000,
      GetFaultGroupName = 1001,
      GetFaultGroupDescription = 1002,
      GetFaultGroupFaultCode = 1003,
      GetFaultGroupRepairInstructions = 1004,
      GetFaultGroupMaintenaceActions = 1005,
      GetFaultGroupSuspectedFunctionIDs = 1006,
      GetFaultGroupSuspectedFailureModeIDs = 1007,
      GetFaultGroupIsolatedProbability = 1008,
      GetFaultGroupAttribute = 1009,
      GetFaultGroupAllAttributes = 1010,

      /// <summary>
      /// The test band runs from 1100 to 1115; 1111 and 1112 fetch test parameters rather than
      /// attributes.
      /// </summary>
      GetTestAllDetails = 1100,
      GetTestExternalID = 1101,
      GetTestName = 1102,
      GetTestDescription = 1103,
      GetTestContext = 1104,
      GetTestCode = 1105,
      GetTestProcedure = 1106,
      GetTestExecutionEnvironment = 1107,
      GetTestLocator = 1108,
      GetTestAttribute = 1109,
      GetTestAllAttributes = 1110,
      GetTestParameter = 1111,
      GetTestAllParameters = 1112,
      GetTestOutcomes = 1113,
      GetTestTestGroupID = 1114,
      GetTestProbability = 1115,

      /// <summary>
      /// The test group band runs from 1200 to 1206.
      /// </summary>
      GetTestGroupAllDetails = 1200,
      GetTestGroupExternalID = 1201,
      GetTestGroupName = 1202,
      GetTestGroupDescription = 1203,
      GetTestGroupContext = 1204,
      GetTestGroupAttribute = 1205,
      GetTestGroupAllAttributes = 1206,

      /// <summary>
      /// 1300 and 1301 read all results, and 1302 and 1303 set them in bulk. From 1304 to 1315,
      /// Get/Set pairs address a single test by ID, name or code, first for the result and then for
      /// its details. 1316 clears all results.
      /// </summary>
      GetAllTestResultsResultsOnly = 1300,
      GetAllTestResultsAllDetails = 1301,
      SetTestResultsByEVRALIXXml = 1302,
      SetTestResultsByBinaryTable = 1303,
      GetTestResultResultByTestID = 1304,
      SetTestResultResultByTestID = 1305,
      GetTestResultResultByTestName = 1306,
      SetTestResultResultByTestName = 1307,
      GetTestResultResultByTestCode = 1308,
      SetTestResultResultByTestCode = 1309,
      GetTestResultDetailsByTestID = 1310,
      SetTestResultDetailsByTestID = 1311,
      GetTestResultDetailsByTestName = 1312,
      SetTestResultDetailsByTestName = 1313,
      GetTestResultDetailsByTestCode = 1314,
      SetTestResultDetailsByTestCode = 1315,
      ClearAllTestResult = 1316,

      /// <summary>
      /// Numbers from 1400 to 1414 query the current step and the detected failures.
      /// </summary>
      GetDependentSequenceCurrentStep = 1400,

      GetDetectedFailuresDetectionSteps = 1401,
      GetDetectedFailureCurrentStep = 1402,
      GetDetectedFailureSuspectedFailures = 1403,
      GetDetectedFailureRepairItemsIDs = 1404,
      GetDetectedFailureRootFailuresIDs = 1405,
      GetDetectedFailureRepairItemsNameIDs = 1406,
      GetDetectedFailureRootFailuresNameIDs = 1407,
      GetDetectedFailureRemainingUsefulTests = 1408,
      GetDetectedFailureNextBestTest = 1409,
      GetDetectedFailureIsFullyIsolated = 1410,
      GetDetectedFailureIsolatedFaultGroup = 1411,
      GetDetectedFailureIsolatedFaultCode = 1412,
      GetAllIsolatedFaultGroups = 1413,
      GetAllIsolatedFaultCodes = 1414,

      /// <summary>
      /// 1500 to 1505 apply to any diagnostic step, 1506 to 1510 only to test steps, and 1511 and
      /// 1512 only to fault group steps.
      /// </summary>
      GetDiagnosticStepAllDetails = 1500,
      GetDiagnosticStepName = 1501,
      GetDiagnosticStepDescription = 1502,
      GetDiagnosticStepType = 1503,
      GetDiagnosticStepPriorStepIDAndOutcomeID = 1504,
      GetDiagnosticStepOutcomeDescription = 1505,
      GetTestStepTestID = 1506,
      GetTestStepPassStepID = 1507,
      GetTestStepFailStepIDsAndOutcomes = 1508,
      GetTestStepAllowMultipleFailures = 1509,
      GetTestStepIsDetectionStep = 1510,
      GetFaultGroupStepFaultGroupID = 1511,
      GetFaultGroupStepIsolatedProbability = 1512,

      /// <summary>
      /// These commands drive a diagnostic session: start it, record pass, fail or skip for the
      /// current test, undo the previous test, or restart fully.
      /// </summary>
      Diagnostics_Start = 1600,
      Diagnostics_CurrentTest_Pass = 1601,
      Diagnostics_CurrentTest_Fail = 1602,
      Diagnostics_CurrentTest_Skip = 1603,
      Diagnostics_UndoPrevious_Test = 1604,
      Diagnostics_FullRestart = 1605,
      
      /// <summary>
      /// Queries on the live session state. 1710 and 1714 are unassigned; the probability and
      /// suspected connection queries sit from 1730 up.
      /// </summary>
      GetCurrentTestID = 1700,
      GetCurrentTestStepInfo = 1701,
      GetCurrentTestDetails = 1702,
      GetCurrentSuspectIDs = 1703,
      GetCurrentSuspectInfo = 1704,
      GetRepairItems = 1705,
      Diagnostics_IsFullyIsolated = 1706,
      GetTestSequence = 1707,

      GetAllTestStatuses = 1708,
      GetReleventTestStatuses = 1709,
      GetSimplifiedItemStatuses = 1711,
      GetAllItemStatuses = 1712,
      Diagnostics_CanUndoTest = 1713,

      GetItemStatuses = 1715,
      GetFunctionStatuses = 1716,
      GetFailureModeStatuses = 1717,

      GetCurrentSuspectFailureProbs = 1730,

      GetCurrentFailureProbability = 1731,
      GetSuspectedConnections_Downstream = 1735,
      GetSuspectedConnections_Upstream = 1736,
   }
}
