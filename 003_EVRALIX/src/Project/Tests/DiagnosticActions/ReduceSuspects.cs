/*
 * Defines how a suspect set is modified and a diagnostic action that reduces the set using a
 * modifier and a coverage type. ModifierType converts to and from its stored strings in the same
 * way as DiagnosticActionType. ReduceSuspectSet is loaded in one of two ways. Read takes it from
 * the binary project stream and must mirror the field order of Write. Import takes it from XML and
 * is called once per child element. Both paths start from the defaults set by Initialize.
 */
using System;
using EVRALIX.Enums;
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.DiagnosticActions
{
    public enum ModifierType
    {
        [StringValue("REMOVE_SUSPECTS"), DisplayValue("Remove Suspects")]
        Remove = 0,
        [StringValue("REPLACE_SUSPECTS"), DisplayValue("Replace Suspects")]
        Replace
    }

    public static class ModifierTypeExtensions
    {
        public static string ToXmlString(this ModifierType val)
        {
            System.Reflection.FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            StringValueAttribute[] attribs = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);
            return attribs.Length > 0 ? attribs[0].StringValue : string.Empty;
        }
    }

    public class ModifierTypeClass
    {
        /// <summary>
        /// Null, empty or unknown text matches no member and falls back to Remove.
        /// </summary>
        public static ModifierType ParseString(string val)
        {
            foreach (ModifierType i in Enum.GetValues(typeof(ModifierType)))
            {
                if (i.ToXmlString().Equals(val))
                {
                    return i;
                }
            }
            return ModifierType.Remove;
        }
    }

    public class ReduceSuspectSet : DiagnosticAction, IDSISerializer, IXmlReader
    {
        static readonly short FILEVER = 100;

        public override DiagnosticActionType type => DiagnosticActionType.ReduceSuspectSet;

        public ModifierType Modifier { get; set; }
        public CoverageType CoverageType { get; set; }
        
        public ReduceSuspectSet()
        {
            this.Initialize();
        }

        public void Initialize()
        {
            this.Modifier = ModifierType.Remove;
            this.CoverageType = CoverageType.Pass;
        }

        /// <summary>
        /// The stored version is read and discarded, so every stream is decoded with the same
        /// layout. Any byte is accepted; a value outside the enum gives a member whose ToXmlString
        /// is empty.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            reader.ReadInt16();
            this.Modifier = (ModifierType)reader.ReadByte();
            this.CoverageType = (CoverageType)reader.ReadByte();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write((byte)Modifier);
            writer.Write((byte)CoverageType);
            // The 4 is the two-byte version plus one byte each for the modifier and the coverage
            // type.
            return 4;
        }

        public override string ToString()
        {
            // With the default modifier the text ends in " by REMOVE_SUSPECTS".
            return "Reduce Suspect Set for " + this.CoverageType.ToXmlString() + " by " + Modifier.ToXmlString();
        }

        #region IXmlReader interface methods
        /// <summary>
        /// Returns true when the element name is recognised and its text has been consumed, and
        /// false for any other name. A missing text value is parsed as an empty string, which gives
        /// the parser's fallback.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            
            if (NodeName.Equals("Modifier"))
            {
                this.Modifier = ModifierTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else if (NodeName.Equals("CoverageInterpretationType"))
            {
                this.CoverageType = CoverageTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
