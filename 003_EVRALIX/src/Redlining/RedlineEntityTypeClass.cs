/*
 * Turns each redline entity type into the label shown to users through an extension method on the
 * enum, with a fallback for values the switch does not name.
 */
using System;

namespace EVRALIX.Redlining
{
    public static class RedlineEntityTypeClass
    {
        public static string ToDisplayValue(this RedlineEntityType value)
        {
            switch(value)
            {
                case RedlineEntityType.Design:      return "Design";
                case RedlineEntityType.Item:        return "Item";
                case RedlineEntityType.ItemObject:  return "Item Object";
                case RedlineEntityType.IoObject:    return "I/O Flag";
                case RedlineEntityType.Annotation:  return "Annotation";
                case RedlineEntityType.Function:    return "Function";
                case RedlineEntityType.FailureMode: return "Failure Mode";
                case RedlineEntityType.Test:        return "Test";
                // TestGroup maps to an empty string, so its label is blank rather than "Unknown".
                case RedlineEntityType.TestGroup:   return "";
                case RedlineEntityType.FaultTemplate: return "Fault Template";
                case RedlineEntityType.Net:         return "Net";
                case RedlineEntityType.Port:        return "Port";
                case RedlineEntityType.Symbol:      return "Symbol";
                case RedlineEntityType.AttributeValue: return "Attribute Value";
                case RedlineEntityType.AttributeDefinition: return "Attribute Definition";
                // Any enum value without a case, including one cast from an undefined integer,
                // gets "Unknown".
                default:                            return "Unknown";
            }
        }
    }
}
