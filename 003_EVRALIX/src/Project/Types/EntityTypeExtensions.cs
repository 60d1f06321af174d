using EVRALIX.Enums;

namespace EVRALIX.Project.Types
{
    /// <summary>
    /// Extensions to the EntityType enum
    /// </summary>
    public static class EntityTypeExtensions
    {
        /// <summary>
        /// Gets the Xml string representation of the EntityType
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static string ToXmlString(this EntityType val)
        {
            // Builds a '|'-separated list of every defined flag contained in val, in the order
            // Enum.GetValues returns them.
            var sb = new System.Text.StringBuilder();
            foreach (EntityType et in Enum.GetValues(typeof(EntityType)))
            {
                // HasFlag(0) is always true, so the zero member is skipped unless val itself is
                // zero. That way zero shows up only for an empty value.
                if (et == 0 && val > 0) continue;
                // Composite members whose bits are all set in val are listed alongside their
                // component flags.
                if (val.HasFlag(et))
                {
                    if (sb.Length > 0) sb.Append('|');
                    sb.Append(et.ToString());
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Determines whether the flags of EntityType contain the Design bitmask.
        /// </summary>
        /// <param name="val"></param>
        /// <returns>True when the Design bit is set.</returns>
        public static bool IsDesignAttribute(this EntityType val) => (val & EntityType.Design) == EntityType.Design;
        /// <summary>
        /// Determines whether the flags of EntityType contain the Item bitmask.
        /// </summary>
        /// <param name="val"></param>
        /// <returns>True when the Item bit is set.</returns>
        public static bool IsItemAttribute(this EntityType val) => (val & EntityType.Item) == EntityType.Item;
        /// <summary>
        /// Determines whether the flags of EntityType contain the Function bitmask.
        /// </summary>
        /// <param name="val"></param>
        /// <returns>True when the Function bit is set.</returns>
        public static bool IsFunctionAttribute(this EntityType val) => (val & EntityType.Function) == EntityType.Function;

        /// <summary>
        /// Determines whether the flags of EntityType contain the FailureMode bitmask.
        /// </summary>
        /// <param name="val"></param>
        /// <returns>True when the FailureMode bit is set.</returns>
        public static bool IsFailureModeAttribute(this EntityType val) => (val & EntityType.FailureMode) == EntityType.FailureMode;


        /// <summary>
        /// Determines whether the flags of EntityType contain either the Failure or FailureMode bitmasks.
        /// </summary>
        /// <param name="val"></param>
        /// <returns>True when either the Failure or FailureMode bits are set.</returns>
        public static bool IsFailureAttribute(this EntityType val) => (val & EntityType.Function | val & EntityType.FailureMode) > 0;

        /// <summary>
        /// Determines whether the flags of EntityType contain the TestProcedure bitmask.
        /// </summary>
        /// <param name="val"></param>
        /// <returns>True when the TestProcedure bit is set.</returns>
        public static bool IsTestProcedureAttribute(this EntityType val) => (val & EntityType.TestProcedure) == EntityType.TestProcedure;

        /// <summary>
        /// Determines whether the flags of EntityType contain the Test bitmask.
        /// </summary>
        /// <param name="val"></param>
        /// <returns>True when the Test bit is set.</returns>
        public static bool IsTestAttribute(this EntityType val) => (val & EntityType.Test) == EntityType.Test;

        /// <summary>
        /// Determines whether the flags of EntityType contain the Maintenance bitmask.
        /// </summary>
        /// <param name="val"></param>
        /// <returns>True when the Maintenance bit is set.</returns>
        public static bool IsMaintenanceAttribute(this EntityType val) => (val & EntityType.Maintenance) == EntityType.Maintenance;

        /// <summary>
        /// Determines whether the flags of EntityType contain the GroupTest bitmask.
        /// </summary>
        /// <param name="val"></param>
        /// <returns>True when the GroupTest bit is set.</returns>
        public static bool IsTestGroupAttribute(this EntityType val) => (val & EntityType.TestGroup) == EntityType.TestGroup;
    }

    /// <summary>
    /// Class for parsing String/Enum conversions for EntityType
    /// </summary>
    public class EntityTypeClass
    {
        /// <summary>
        /// Gets the Enum value of type EntityType from the provided value
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public static EntityType ParseString(string val)
        {
            // Only strings equal to the ToXmlString of a single defined member are matched. A
            // combined "A|B" string for a value that is not itself a member gives Unknown.
            foreach (EntityType et in Enum.GetValues(typeof(EntityType)))
            {
                if (et.ToXmlString().Equals(val)) return et;
            }
            return EntityType.Unknown;
        }
    }

}
