/*
 * Assigns fixed numbers to report data fields and groups them in blocks of a hundred by the kind
 * of entity each field reads from, then declares a second enum for the orders a field list can be
 * sorted in. Most members carry a StringValue key and a DisplayValue label from EVRALIX.Enums
 * alongside the number. Several numbers inside and between blocks are left unassigned, such as 106
 * to 109, 129 and 803.
 */
using EVRALIX.Enums;

namespace EVRALIX.DataConverters.MSWordReports.Enums
{
    /// <summary>
    /// Every member value is written out, so adding or moving a member leaves existing numbers
    /// unchanged, and Unknown = 0 is what default(DataFieldEntityField) gives. Integer division by
    /// 100 gives the block: 1 for design and UUT data, 2 items, 3 functions, 4 failure modes, 5
    /// tests, 6 test groups, 7 maintenance procedures, 8 sequences, 9 detection tests, 10
    /// diagnostic steps, 11 test sequences, 12 design views and 13 image views; for example 405 /
    /// 100 = 4, the failure-mode block.
    /// </summary>
    public enum DataFieldEntityField
    {
        /// <summary>
        /// Field is unknown.
        /// </summary>
        [StringValue("Unknown")]
        [DisplayValue("Unknown")]
        Unknown = 0,


        // Data for the design comments
        [StringValue("DiagnosticDesignTitle")]
        [DisplayValue("Diagnostic design comments \"Title\".")]
        DiagnosticDesignTitle = 101,

        /// <summary>
        /// Revision, status, contact and description follow the title one number apart at 102 to
        /// 105, and the design attribute value then jumps to 110.
        /// </summary>
        [StringValue("DiagnosticDesignRevision")]
        [DisplayValue("Diagnostic design comments \"Revision\".")]
        DiagnosticDesignRevision = 102,

        [StringValue("DiagnosticDesignStatus")]
        [DisplayValue("Diagnostic design comments \"Status\".")]
        DiagnosticDesignStatus = 103,

        [StringValue("DiagnosticDesignContact")]
        [DisplayValue("Diagnostic design comments \"Contact\".")]
        DiagnosticDesignContact = 104,

        [StringValue("DiagnosticDesignDescription")]
        [DisplayValue("Diagnostic design comments \"Description\".")]
        DiagnosticDesignDescription = 105,

        // Data for design attribute values.
        [StringValue("DiagnosticDesignAttributeValue")]
        [DisplayValue("Diagnostic design attribute \"String Value\".")]
        DiagnosticDesignAttributeValue = 110,




        // Data for the design history (for 120 to 129)
        [StringValue("UUTName")]                             
        [DisplayValue("The UUT \"Name\".")]                  
        UUTName = 120,

        /// <summary>
        /// UUT fields fill 120 to 128 with no gaps, leaving 129 unused before the item block starts
        /// at 201.
        /// </summary>
        [StringValue("UUTDescription")]
        [DisplayValue("The UUT \"Description\".")]
        UUTDescription = 121,

        /// <summary>
        /// The version fields take 122 to 128 in this order: date, revision, implementer, tool
        /// name, tool version, purpose, history.
        /// </summary>
        [StringValue("UUTVersionDate")]                      
        [DisplayValue("The UUT version \"Date\".")]          
        UUTVersionDate = 122,
        
        [StringValue("UUTVersionRevision")]                  
        [DisplayValue("The UUT version \"Revision\".")]      
        UUTVersionRevision = 123,
        
        [StringValue("UUTVersionImplementer")]               
        [DisplayValue("The UUT version \"Implementer\".")]   
        UUTVersionImplementer = 124,
        
        [StringValue("UUTVersionToolName")]                  
        [DisplayValue("The UUT version tool \"Name\".")]     
        UUTVersionToolName = 125,
        
        [StringValue("UUTVersionToolVersion")]               
        [DisplayValue("The UUT version tool \"Version\".")]  
        UUTVersionToolVersion = 126,
        
        [StringValue("UUTVersionPurpose")]                   
        [DisplayValue("The UUT version \"Purpose\".")]       
        UUTVersionPurpose = 127,
        
        [StringValue("UUTVersionHistory")]                   
        [DisplayValue("The UUT version \"History\".")]       
        UUTVersionHistory = 128,




        // Data for items (for 201 - 219)       
        [StringValue("ItemName")]                            
        [DisplayValue("The item \"Name\".")]                 
        ItemName = 201,
        
        /// <summary>
        /// The plain name and the fully qualified name sit on consecutive numbers, a pairing
        /// repeated for functions at 300 and 301 and for failure modes at 401 and 402.
        /// </summary>
        [StringValue("ItemFullyQualifiedName")]              
        [DisplayValue("The item \"Fully Qualified Name\".")] 
        ItemFullyQualifiedName = 202,
        
        [StringValue("ItemContext")]                         
        [DisplayValue("The item \"Context\".")]              
        ItemContext = 203,
        
        [StringValue("ItemDescription")]                     
        [DisplayValue("The item \"Description\".")]          
        ItemDescription = 204,
        
        /// <summary>
        /// Failure rate at 205 is a separate field from the two failure probabilities that follow
        /// it at 206 and 207.
        /// </summary>
        [StringValue("ItemFailureRate")]                     
        [DisplayValue("The item \"Failure Rate\".")]         
        ItemFailureRate = 205,
        
        /// <summary>
        /// Overall and isolated failure probability are distinct fields, 206 and 207, each with its
        /// own display label.
        /// </summary>
        [StringValue("ItemOverallFailureProb")]              
        [DisplayValue("The item overall \"Failure Probability\".")] 
        ItemOverallFailureProb = 206,                        

        [StringValue("ItemIsolatedFailureProb")]             
        [DisplayValue("The item isolated \"Failure Probability\".")] 
        ItemIsolatedFailureProb = 207,                       

        // Data for item attribute values.                   
        [StringValue("ItemAttributeValue")]                  
        [DisplayValue("The item attribute \"String Value\".")]
        ItemAttributeValue = 208,                            




        // Data for functions.                   
        [StringValue("FunctionName")]                            
        [DisplayValue("The function \"Name\".")]                 
        FunctionName = 300,
        
        /// <summary>
        /// The function block starts at 300, whereas most other blocks start one past the hundred,
        /// such as 201, 401 and 501.
        /// </summary>
        [StringValue("FunctionFullyQualifiedName")]              
        [DisplayValue("The function \"FullyQualifiedName\".")] 
        FunctionFullyQualifiedName = 301,
        
        [StringValue("FunctionContext")]                         
        [DisplayValue("The function \"Context\".")]              
        FunctionContext = 302,
        
        /// <summary>
        /// Functions have only a failure probability field here, with no rate field of the kind
        /// items (205) and failure modes (405, 406) have.
        /// </summary>
        [StringValue("FunctionFailureProb")]                     
        [DisplayValue("The function \"Failure Probability\".")]         
        FunctionFailureProb = 303,

        // Data for function attribute values.                   
        [StringValue("FunctionAttribute")]                  
        [DisplayValue("The function attribute \"String Value\".")]
        FunctionAttribute = 304,




        // Data for failure modes.                   
        [StringValue("FailureModeName")]                            
        [DisplayValue("The failure mode \"Name\".")]                 
        FailureModeName = 401,
        
        [StringValue("FailureModeFullyQualifiedName")]              
        [DisplayValue("The failure mode \"FullyQualifiedName\".")] 
        FailureModeFullyQualifiedName = 402,
        
        [StringValue("FailureModeContext")]                         
        [DisplayValue("The failure mode \"Context\".")]              
        FailureModeContext = 403,
        
        [StringValue("FailureModeFailureProb")]                     
        [DisplayValue("The failure mode \"Failure Probability\".")]         
        FailureModeFailureProb = 404,
        
        /// <summary>
        /// Adjusted rate (405) and raw rate (406) are separate fields, per their display labels,
        /// placed after the probability at 404.
        /// </summary>
        [StringValue("FailureModeRate")]                     
        [DisplayValue("The failure mode \"Adjusted Failure Rate\".")]         
        FailureModeRate = 405,
        
        [StringValue("FailureModeRawRate")]                     
        [DisplayValue("The failure mode \"Raw Failure Rate\".")]         
        FailureModeRawRate = 406,
        
        /// <summary>
        /// End item severity at 407 is the last value field before the failure mode attribute at
        /// 408.
        /// </summary>
        [StringValue("FailureModeEndItemSeverity")]                     
        [DisplayValue("The failure mode \"End Item Severity\".")]         
        FailureModeEndItemSeverity = 407,

        // Data for failure mode attribute values.                   
        [StringValue("FailureModeAttribute")]                  
        [DisplayValue("The failure mode attribute \"String Value\".")]
        FailureModeAttribute = 408,



        
        // Data for tests    
        [StringValue("TestName")]            
        [DisplayValue("The test \"Name\".")] 
        TestName = 501,

        /// <summary>
        /// Tests have no fully qualified name field, so context takes 502, directly after the name.
        /// </summary>
        [StringValue("TestContext")]         
        [DisplayValue("The test \"Context\".")] 
        TestContext = 502,

        [StringValue("TestDescription")]       
        [DisplayValue("The test \"Description\".")] 
        TestDescription = 503,

        // Data for test attribute values.                   
        [StringValue("TestAttributeValue")]                  
        [DisplayValue("The test attribute \"String Value\".")]
        TestAttributeValue = 504,



        
        // Data for test groups    
        [StringValue("TestGroupName")]            
        [DisplayValue("The test group \"Name\".")] 
        TestGroupName = 601,

        /// <summary>
        /// Test groups carry just name, description and attribute value, numbered 601 to 603.
        /// </summary>
        [StringValue("TestGroupDescription")]       
        [DisplayValue("The test group \"Description\".")] 
        TestGroupDescription = 602,

        // Data for test group attribute values.                   
        [StringValue("TestGroupAttributeValue")]                  
        [DisplayValue("The test group attribute \"String Value\".")]
        TestGroupAttributeValue = 603,




        // Data for maintenance procedures    
        [StringValue("MaintenanceProcedureName")]            
        [DisplayValue("The fault group \"Name\".")] 
        MaintenanceProcedureName = 701,

        /// <summary>
        /// Maintenance procedures use the same three-field layout as test groups, numbered 701 to
        /// 703.
        /// </summary>
        [StringValue("MaintenanceProcedureDescription")]       
        [DisplayValue("The fault group \"Description\".")] 
        MaintenanceProcedureDescription = 702,

        // Data for maintenance procedure attribute values.                   
        [StringValue("MaintenanceProcedureAttribute")]                  
        [DisplayValue("The fault group attribute \"String Value\".")]
        MaintenanceProcedureAttribute = 703,




        // Data for diagnosis sequences
        [StringValue("DiagnosticSequenceTable")]
        [DisplayValue("The diagnostic s")]
        DiagnosisDetectionTestSequence = 801,

        /// <summary>
        /// Isolation follows detection at 802; 803 is unused, so the two fault-group sequences sit
        /// at 804 and 805.
        /// </summary>
        DiagnosisIsolationTestSequence = 802,

        DiagnosisFaultGroupRepairItemSequence = 804,

        DiagnosisFaultGroupRootFailureSequence = 805,

        /// <summary>
        /// Detection test fields form the 9xx block as two pairs, form and table, where the
        /// by-category variant takes the next number: 901 and 902, then 903 and 904.
        /// </summary>
        DetectionTestForm = 901,

        DetectionTestFormByCategory = 902,

        DetectionTestTable = 903,

        DetectionTestTableByCatagory = 904,

        /// <summary>
        /// Diagnostic step fields fill 1001 to 1007 in order: step name and description, then
        /// entity name, entity description and entity attribute value, then the pass step name and
        /// the fail step names.
        /// </summary>
        [StringValue("DiagnosticStepName")]
        [DisplayValue("Unknown")]
        DiagnosticStepName = 1001,
        
        [StringValue("DiagnosticStepDescription")]
        [DisplayValue("Unknown")]
        DiagnosticStepDescription = 1002,

        [StringValue("DiagnosticStepEntityName")]
        [DisplayValue("Unknown")]
        DiagnosticStepEntityName = 1003,
        
        [StringValue("DiagnosticStepEntityDescription")]
        [DisplayValue("Unknown")]
        DiagnosticStepEntityDescription = 1004,

        [StringValue("DiagnosticStepEntityAttributeValue")]
        [DisplayValue("Unknown")]
        DiagnosticStepEntityAttributeValue = 1005,
        
        [StringValue("DiagnosticStepPassStepName")]
        [DisplayValue("Unknown")]
        DiagnosticStepPassStepName = 1006,
        
        /// <summary>
        /// This field is plural in name, while the pass field at 1006 is singular.
        /// </summary>
        [StringValue("DiagnosticStepFailStepNames")]
        [DisplayValue("Unknown")]
        DiagnosticStepFailStepNames = 1007,




        // Data for the test sequences.
        [StringValue("SafeToTurnOnTestSequenceTemplate")]
        [DisplayValue("Unknown")]
        SafeToTurnOnTestSequenceTemplate = 1101,

        [StringValue("PerformanceTestSequenceTemplate")]
        [DisplayValue("Unknown")]
        PerformanceTestSequenceTemplate = 1102,

        [StringValue("DiagnosticTestSequenceTemplate")]
        [DisplayValue("Unknown")]
        DiagnosticTestSequenceTemplate = 1103,
        
        /// <summary>
        /// Table members 1104 to 1106 repeat the three sequence kinds of the template members 1101
        /// to 1103 in the same order, so a table value is its template value plus 3, e.g. 1102 + 3
        /// = 1105 for performance.
        /// </summary>
        [StringValue("SafeToTurnOnTestSequenceTable")]
        [DisplayValue("Unknown")]
        SafeToTurnOnTestSequenceTable = 1104,
        
        [StringValue("PerformanceTestSequenceTable")]
        [DisplayValue("Unknown")]
        PerformanceTestSequenceTable = 1105,
        
        [StringValue("DiagnosticTestSequenceTable")]
        [DisplayValue("Unknown")]
        DiagnosticTestSequenceTable = 1106,



        // Data for the design views.
        [StringValue("DiagnosticDesignViewDesignColors")]
        [DisplayValue("Unknown")]
        DiagnosticDesignViewDesignColors = 1201,
        
        /// <summary>
        /// Design view fields 1201 to 1203 cover design colors, test coverage and diagnostic
        /// status, in that order.
        /// </summary>
        [StringValue("DiagnosticDesignViewTestCoverage")]
        [DisplayValue("Unknown")]
        DiagnosticDesignViewTestCoverage = 1202,
        
        [StringValue("DiagnosticDesignViewDiagnosticStatus")]
        [DisplayValue("Unknown")]
        DiagnosticDesignViewDiagnosticStatus = 1203,




        // Data for the image view (for the ImageView)
        [StringValue("DiagnosticImageViewDesignColors")]
        [DisplayValue("Unknown")]
        DiagnosticImageViewDesignColors = 1301,

        /// <summary>
        /// Image view fields come in pairs, an odd number for the plain view and the next even
        /// number for the same view with messages, e.g. 1303 for test coverage and 1304 for test
        /// coverage with messages.
        /// </summary>
        [StringValue("DiagnosticImageViewDesignColorsWithMessages")]
        [DisplayValue("Unknown")]
        DiagnosticImageViewDesignColorsWithMessages = 1302,

        [StringValue("DiagnosticImageViewTestCoverage")]
        [DisplayValue("Unknown")]
        DiagnosticImageViewTestCoverage = 1303,

        [StringValue("DiagnosticImageViewTestCoverageWithMessages")]
        [DisplayValue("Diagnostic ImageView displaying test coverage with messages")]
        DiagnosticImageViewTestCoverageWithMessages = 1304,

        [StringValue("DiagnosticImageViewDiagnosticStatus")]
        [DisplayValue("Diagnostic ImageView displaying diagnostic status")]
        DiagnosticImageViewDiagnosticStatus = 1305,

        [StringValue("DiagnosticImageViewDiagnosticStatusWithMessages")]
        [DisplayValue("Diagnostic ImageView displaying diagnostic status with messages")]
        DiagnosticImageViewDiagnosticStatusWithMessages = 1306,
    }

    /// <summary>
    /// Members have no written values, so they number from zero in declaration order: Original 0,
    /// AlphabeticalByName 1, AlphabeticalByFullyQualifiedName 2, FailureProbability 3,
    /// AttributeValue 4. Inserting or reordering members changes these numbers.
    /// </summary>
    public enum DataFieldListSortBy
    {
        /// <summary>
        /// Being 0, Original is the default value of the type, so an unset sort order reads as
        /// Original.
        /// </summary>
        [StringValue("Original")]
        Original,
        [StringValue("AlphabeticalByName")]
        AlphabeticalByName,
        [StringValue("AlphabeticalByFullyQualifiedName")]
        AlphabeticalByFullyQualifiedName,
        [StringValue("FailureProbability")]
        FailureProbability,
        [StringValue("AttributeValue")]
        AttributeValue,
    }
}
