/*
 * Attaches one integer index to an enum type or field; the constructor sets it once and Index
 * reads it.
 */
namespace EVRALIX.Enums {
    using System;

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Enum, AllowMultiple = false)]
    public class IndexAttribute : Attribute {
        public IndexAttribute(int value) {
            Index = value;
        }

        public int Index {
            get;
            protected set;
        }
    }
}
