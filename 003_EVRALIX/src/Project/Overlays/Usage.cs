/*
 * Records where an overlay is used: a UsageType flag value plus four SortedIntList ID lists, one
 * each for test, test setup, remediation and level usages. Queries either test flag bits on the
 * stored type or look up an ID in the list that belongs to the requested type. XML writing uses
 * the StringValueAttribute tag of each enum value, or its number when the value has no tag. Import
 * reverses this and routes each child element by name into the type or one of the lists. Clone
 * copies all four lists, so the copy can change without affecting the source.
 */
using System;
using System.Reflection;
using System.Xml;
using EVRALIX.Collections;
using EVRALIX.Enums;
using EVRALIX.Project.Overlays;
using EVRALIX.Xml;

namespace EVRALIX.Project.Overlays
{
    /// <summary>
    /// Class describing overlay usage
    /// </summary>
    public class Usage : IXmlReader
    {
        /// <summary>
        /// Stays Global when the blank constructor is used.
        /// </summary>
        public UsageType UsageType { get; set; } = UsageType.Global;
        public SortedIntList Test_IDs { get; set; } = new();
        public SortedIntList TestSetup_IDs { get; set; } = new();
        public SortedIntList Remediation_IDs { get; set; } = new();
        public SortedIntList Level_IDs { get; set; } = new();
        /// <summary>
        /// Constructor for a single usage
        /// </summary>
        /// <param name="OverlayUsage"></param>
        public Usage(UsageType OverlayUsage, int Usage_ID)
        {
            UsageType = OverlayUsage;
            // Only the four single list types record Usage_ID. Every other value, including the
            // listed combinations and any value not listed, stores the type with all lists empty.
            switch (OverlayUsage)
            {
                case UsageType.Test: Test_IDs.Add(Usage_ID); break;
                case UsageType.TestSetup: TestSetup_IDs.Add(Usage_ID); break;
                case UsageType.Remediation: Remediation_IDs.Add(Usage_ID); break;
                case UsageType.Level: Level_IDs.Add(Usage_ID); break;
                //none
                case UsageType.None:
                //diagnostic
                case UsageType.Diagnostic:
                //diagnostic and test
                case UsageType.Diagnostic | UsageType.Test:
                //diagnostic and testsetup
                case UsageType.Diagnostic | UsageType.TestSetup:
                //test and testsetup
                case UsageType.Test | UsageType.TestSetup:
                //diagnostic, test and testsetup
                case UsageType.Diagnostic | UsageType.Test | UsageType.TestSetup:
                //global
                case UsageType.Global: break;
            }
        }
        /// <summary>
        /// Blank constructor for DB access
        /// </summary>
        public Usage()
        {
        }

        /// <summary>
        /// ToString override
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Combined flag values fall to the last arm and report Unknown. Each count comes only
            // from the list that matches the type.
            return UsageType switch
            {
                UsageType.None => "Usage: None",
                UsageType.Diagnostic => "Usage: Diagnostic",
                UsageType.Test => string.Format("Usage: Test with {0} instances", Test_IDs.Count),
                UsageType.TestSetup => string.Format("Usage: TestSetup with {0} instances", TestSetup_IDs.Count),
                UsageType.Remediation => string.Format("Usage: Remediation with {0} instances", Remediation_IDs.Count),
                UsageType.Level => string.Format("Usage: Level with {0} instances", Level_IDs.Count),
                UsageType.Global => "Usage: Global",
                _ => "Usage: Unknown",
            };
        }

        public bool HasUsage(UsageStruct usage)
        {
            return HasUsage(usage.UsageType, usage.ID);
        }

        /// <summary>
        /// check for a list of usages
        /// Global/Diagnostic should be checked against .HasUsage()
        /// </summary>
        public bool HasUsage(UsageType usageType, int Usage_ID)
        {
            // None, Diagnostic and Global test bits of the stored UsageType and ignore Usage_ID.
            // The four list types check only their ID list, whatever the stored type is. Combined
            // types give false.
            return usageType switch
            {
                UsageType.None => UsageType.HasUsage(usageType),
                UsageType.Diagnostic => UsageType.HasUsage(usageType),
                UsageType.Test => Test_IDs.Contains(Usage_ID),
                UsageType.TestSetup => TestSetup_IDs.Contains(Usage_ID),
                UsageType.Remediation => Remediation_IDs.Contains(Usage_ID),
                UsageType.Level => Level_IDs.Contains(Usage_ID),
                UsageType.Diagnostic | UsageType.Test => false,
                UsageType.Diagnostic | UsageType.TestSetup => false,
                UsageType.Test | UsageType.TestSetup => false,
                UsageType.Diagnostic | UsageType.Test | UsageType.TestSetup => false,
                UsageType.Global => UsageType.HasUsage(usageType),
                _ => false,
            };
        }

        /// <summary>
        /// check a single usage
        /// </summary>
        public bool HasUsage(UsageType usageType)
        {
            // True when every bit of usageType is set in the stored type.
            return UsageType.HasUsage(usageType);
        }

        #region XML

        // read from XML
        bool IXmlReader.Import(MlReader reader, string NodeName)
        {
            // Returns false for any element name not listed here, and true after reading one that
            // is.
            switch (NodeName)
            {
                case "UsageType":
                    // An absent text value becomes an empty string, which ParseString turns into
                    // Global unless some enum value is tagged with an empty string.
                    // A combined flag value has no tag of its own and is stored as its number.
                    string usageText = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
                    // Text that starts with a digit is first tried as a number, which reads back a
                    // combined value that WriteXml wrote in numeric form.
                    UsageType = usageText.Length > 0 && char.IsDigit(usageText[0]) && Enum.TryParse(usageText, out UsageType combined)
                        ? combined
                        : OverlayUsageClass.ParseString(usageText); break;
                case "Test_ID":
                    // Each element adds one ID, so repeated elements build up the list.
                    Test_IDs.Add(reader.ReadIntNodeValue(NodeName)); break;
                case "TestSetup_ID":
                    TestSetup_IDs.Add(reader.ReadIntNodeValue(NodeName)); break;
                case "Remediation_ID":
                    Remediation_IDs.Add(reader.ReadIntNodeValue(NodeName)); break;
                case "Level_ID":
                    Level_IDs.Add(reader.ReadIntNodeValue(NodeName)); break;
                default: return false;
            }

            return true;
        }

        // write as XML
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Usage");
            string usageTag = UsageType.ToXmlString();
            // A value that has a tag is written as that tag, and None is written as its tag even
            // when that tag is empty. Any other value without a tag, such as a combination, is
            // written as its decimal number using the D format, so Import can parse it back.
            writer.WriteElementString("UsageType", usageTag.Length > 0 || UsageType == UsageType.None ? usageTag : UsageType.ToString("D"));
            // After UsageType, each list is written in index order, one element per ID.
            for (int i = 0, count = Test_IDs.Count; i < count; ++i)
            {
                writer.WriteElementString("Test_ID", Test_IDs[i].ToString());
            }
            for (int i = 0, count = TestSetup_IDs.Count; i < count; ++i)
            {
                writer.WriteElementString("TestSetup_ID", TestSetup_IDs[i].ToString());
            }
            for (int i = 0, count = Remediation_IDs.Count; i < count; ++i)
            {
                writer.WriteElementString("Remediation_ID", Remediation_IDs[i].ToString());
            }
            for (int i = 0, count = Level_IDs.Count; i < count; ++i)
            {
                writer.WriteElementString("Level_ID", Level_IDs[i].ToString());
            }
            writer.WriteEndElement();
        }

        #endregion //XML

        public Usage Clone()
        {
            var use = new Usage
            {
                UsageType = UsageType
            };

            // IDs are appended unsorted and each list is sorted once afterwards. The clone ends up
            // with its own lists, holding the same values.
            foreach (int p in Test_IDs) use.Test_IDs.AddNonSorted(p);
            foreach (int p in TestSetup_IDs) use.TestSetup_IDs.AddNonSorted(p);
            foreach (int p in Remediation_IDs) use.Remediation_IDs.AddNonSorted(p);
            foreach (int p in Level_IDs) use.Level_IDs.AddNonSorted(p);

            use.Test_IDs.Sort();
            use.TestSetup_IDs.Sort();
            use.Remediation_IDs.Sort();
            use.Level_IDs.Sort();
            return use;
        }
    }

    /// <summary>
    /// Pairs a usage type with an ID for the HasUsage overload that takes a UsageStruct.
    /// </summary>
    public struct UsageStruct
    {
        public UsageType UsageType;
        public int ID;

        public UsageStruct(UsageType usageType, int ID)
        {
            UsageType = usageType;
            this.ID = ID;
        }
    }

    /// <summary>
    /// Extensions to convert between OverlayOverlayUsage enum and test case strings
    /// </summary>
    public static class UsageTypeExtensions
    {
        /// <summary>
        /// used to access the tag attached to the OverlayUsageclass enum value
        /// </summary>
        public static string ToXmlString(this UsageType val)
        {
            // Looks up the enum field named by ToString. A combined or undefined value has no such
            // field and yields an empty string.
            FieldInfo? fi = val.GetType().GetField(val.ToString());
            if (fi == null)
                return string.Empty;

            var attributes = (StringValueAttribute[])fi.GetCustomAttributes(
               typeof(StringValueAttribute), false);
            // The first StringValueAttribute wins, and a field without one also yields an empty
            // string.
            return (attributes.Length > 0) ? attributes[0].StringValue : "";
        }

        /// <summary>
        /// check for a single usage
        /// </summary>
        public static bool HasUsage(this UsageType val, UsageType test)
        {
            // True only when every bit of test is also set in val. For example, Diagnostic|Test
            // contains Test but does not contain Diagnostic|TestSetup.
            return (val & test) == test;
        }
    }

    public class OverlayUsageClass
    {
        /// <summary>
        /// parse an XML string into an OverlayUsageClass enum value
        /// </summary>
        /// <param name="val"></param>
        public static UsageType ParseString(string val)
        {
            // Scans the values in the order Enum.GetValues returns them and returns the first
            // whose tag equals val exactly, case included. If several values share a tag, the
            // first one found is returned.
            foreach (UsageType currVal in Enum.GetValues(typeof(UsageType)))
            {
                if (currVal.ToXmlString().Equals(val))
                {
                    return currVal;
                }
            }
            // Text that matches no tag, including null, falls back to Global.
            return UsageType.Global;
        }
    }
}
