using EVRALIX.Enums;
using System.Reflection;

namespace EVRALIX.Project.Tests
{
    #region TestType Types  Values represent Schema enumeration
    /// <summary>
    /// Stored as a byte in project files and as the StringValue token in XML. Members must stay in
    /// this order.
    /// </summary>
    public enum TestType : byte
    {
        [StringValue("")] Unspecified, //.   6 = NTE/Ambiguous Code
        [StringValue("MaintenanceProc")] TemplateBased, //.   1 = Diag Maint Template #1  ( previously stored/displayed to user as "Maintenance Procedure" )
        /// <summary>
        /// TemplateBased and Criteria share one token, so Criteria written to XML reads back as
        /// TemplateBased.
        /// </summary>
        [StringValue("MaintenanceProc")] Criteria,      //.   5 = Diag Maint Template #2 (as above)
        [StringValue("ExecutableExt")] ExecutableExt, //.  11 = Call Executable or DLL code using system parameters in one of two modes (ExecutableNameValue)
        [StringValue("FDEServices")] FDEServices, //.  12 = Call Methods in the "FDE Services" interface  (Not defined - defer this until new Diag Lib (ExecutableNameValue)
        [StringValue("SimpleTest")] SimpleTest, //.  16 = Call Executable or DLL code passing params as simple ASCII text via a vector (ExecutableNameValue)
        [StringValue("TestExec")] TestExec, //.  17 = Call a specified Test Executive in a specified mode  (ECN-3358)
        [StringValue("ComplexTest")] ComplexTest, //.  18 = ComplexTestInterface
        [StringValue("AtlasPgm")] AtlasPgm, //.   3 = Atlas Program Diag Test
        [StringValue("HierarchicalTest")] Hierarchical, //  20 = Hierarchical Test Task (must be supported by Hierarchical System)
        [StringValue("GraphicalFlowTest")] Graphical,        //  21 = DiagExec native Graphical Flow Test (ECN-3740) 
        [StringValue("ManualTest")] Manual,              //  22 = DiagExec scipted flow of text instructions to user (ECN-3739) 
        [StringValue("GroupTest")] Group,               //  23 = DiagnosticEngineering style Sub-Group (i.e. "Combination" from Diag Model). (ECN-3765) 
        // "PowerPoint", "Word", and "Excel" were defined to provide a more complete test to replace these legacy
        // types as well.  They were not fully vetted for support by current tools, hence the legacy types are still used
        // in some cases.
        [StringValue("PowerPointTest")] PowerPoint,        //  ??? = Run a third-party application by calling into it (even across network boundaries, etc.) vs. EXEX/FDE ...with parameter via simple ASCII text via a vector (initial lack of support)
        [StringValue("WordTest")] WordProcess,      //  ??? = Run a third-party application by calling into it (even across network boundaries, etc.) vs. EXEX/FDE ...with parameter via simple ASCII text via a vector (initial lack of support)
        [StringValue("ExcelTest")] ExcelProcess,     //  ??? = Run a third-party application by calling into it (even across network boundaries, etc.) vs. EXEX/FDE ...with parameter via simple ASCII text via a vector (initial lack of support)
        [StringValue("DataAcquisitionTest")] DataAcq
    }

    public static class TestTypeExtensions
    {
        public static string ToXmlString(this TestType val)
        {
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            StringValueAttribute[]? attributes =
                (StringValueAttribute[]?)fi.GetCustomAttributes(typeof(StringValueAttribute),
                                                                false);

            if (attributes?.Length == 0)
                return string.Empty;


            return attributes![0].StringValue;
        }
    }

    public class TestTypeClass
    {
        /// <summary>
        /// Returns the first member whose token matches and falls back to Unspecified. The empty
        /// string also maps to Unspecified.
        /// </summary>
        public static TestType ParseString(string val)
        {
            // Hack to make sure that pre-schema version files are mapped back properly
            if (val.Equals("MaintenanceProc"))
                return TestType.TemplateBased;

            foreach (TestType tt in Enum.GetValues(typeof(TestType)))
            {
                if (tt.ToXmlString().Equals(val))
                    return tt;
            }
            return TestType.Unspecified;
        }
    }
    #endregion
}
