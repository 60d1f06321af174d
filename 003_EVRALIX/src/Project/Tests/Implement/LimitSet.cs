using System;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Implement
{
    /// <summary>
    /// The Limit_Set basic project element identifes a Boolean expression of one or more Limit evaluation 
    /// operations whose result is used to choose the particular Process element to be executed for a given 
    /// Process element having multiple possible out comes when executed in a Concrete Test Case.
    /// <br/>
    /// The Limit_Set element contains a Limit_Set_ID value, a reference ID to an Outcome element for assigning 
    /// the result of the Limit_Set evaluation, and a list of one or more Limit elements 
    /// each having a Limit_ID elemnt, an optional Limit_Ext_Id element, an optional Label value, an optional 
    /// description value, a Measurement_ID element (which contains the identifier for the Measurement that 
    /// will be used to supply the value for the Left Hand Side of the comparison operation), an optional NOT 
    /// element (which, if present and equal to "::not::" will cause the evaluation of the Binary or String 
    /// compare operation to be inverted), and a Binary or String Compare child element.
    /// </summary>
    public class LimitSet : IDSISerializer, IXmlReader
    {
        /// <summary>
        /// An identifer for the LimitSet.  Each limit in the LimitSet only needs to be 
        /// unique within the LimitSet that defines it.  The LimitSetReferenceID element 
        /// nested in a Process Element is used to associate a given outcome of a process 
        /// element with a specific LimitSet to be evaluated
        /// </summary>
        public string LimitSet_ID { get; set; }
        /// <summary>
        /// To associate the evaluation of the Limit Set with a given outcome of a process
        /// element, the Limit Set is assigned to the persistent ID of the outcome into 
        /// which it should be assigned.
        /// </summary>
        public int OutcomeID { get; set; }
        /// <summary>
        /// This flag is only stored and serialized here.
        /// </summary>
        public bool Fail_on_True { get; set; }
        public LimitCombine Combine { get; set; }
        /// <summary>
        /// A boolean operation combining one or more comparison operations 
        /// whose computed results are combined into a single True (Passes limit) or 
        /// False (Fails limit) result.  Precedence is used to determine the order 
        /// of operation of combined logical operations.  Precedence to force the 
        /// way the logic combination is executed can be enforced 
        /// using combinations of limit_set encapsulation.
        /// <br/>
        /// The boolean operations can be referenced in any mathematical order provided the 
        /// equation "undefines" (forcing it to evaluate to unknown is not specifically restricted).
        /// <br/>
        /// Expressions that cannot evaluate due to undefined results should evaluate to unknown and fail.
        /// </summary>
        public LimitCollection Limits { get; private set; }

        /// <summary>
        /// A constructor that initializes the Limit_Set with no defining elements
        /// Elements (LimitSet_ID, Limits, OutcomeID, FailOnTrue) must be filled 
        /// into the Limit_Set to make the Limit_Set valid.
        /// </summary>
        public LimitSet()
        {
            LimitSet_ID = string.Empty;
            OutcomeID = 0;
            Fail_on_True = false;
            // Combine defaults to AND. An unrecognised CombineUsing value in XML leaves this
            // default in place.
            Combine = LimitCombine.AND;
            Limits = new LimitCollection();
        }
        #region --- XmlReader implementation ---
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("LimitSet_ID"))
                LimitSet_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("OutcomeID"))
                OutcomeID = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Fail_on_True"))
                Fail_on_True = reader.ReadBooleanNodeValue(NodeName);
            else if (NodeName.Equals("CombineUsing"))
            {
                // An unparseable combine string is ignored instead of overwriting Combine with
                // Unspecified.
                if (LimitCombineClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out LimitCombine val))
                    Combine = val;
            }
            else if (NodeName.Equals("Limit"))
            {
                // Each Limit element is appended in document order, so the XML order becomes the
                // collection order.
                Limit? limit = reader.ReadClassData<Limit>(NodeName);
                if (limit != null)
                    Limits.Add(limit);
            }
            else
                return false;
            return true;
        }

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("LimitSet");
            writer.WriteElementString("LimitSet_ID", LimitSet_ID);
            writer.WriteElementString("OutcomeID", OutcomeID.ToString());
            writer.WriteElementString("Fail_on_True", Fail_on_True.ToString());
            writer.WriteElementString("CombineUsing", Combine.ToXmlString());
            foreach (Limit cl in Limits)
                cl.WriteXml(writer); 
            writer.WriteEndElement();
        }
        #endregion
        private static readonly Int16 FILEVER = 100;
        public void Read(ProjectReader reader)
        {
            // The version is read but not checked, so there is a single binary layout.
            short ver = reader.ReadInt16(); // ignore for backwards compatibility
            LimitSet_ID = reader.ReadString();
            OutcomeID = reader.ReadInt32();
            Fail_on_True = reader.ReadBoolean();
            // The byte is cast without a range check. An out-of-range byte becomes an undefined
            // LimitCombine value.
            Combine = (LimitCombine)reader.ReadByte();
            // Reads into the existing Limits instance. The property setter is private, so the
            // reference is never replaced.
            reader.ReadClassData<LimitCollection>(Limits);
        }
        public Int32 Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            Int32 len = writer.WriteString(LimitSet_ID);
            writer.Write(OutcomeID);
            writer.Write(Fail_on_True);
            writer.Write((byte)Combine);
            len += writer.WriteObject(Limits);
            // 8 is 2 for the version, 4 for OutcomeID, 1 for Fail_on_True and 1 for Combine. The
            // string length and the Limits length are added on top.
            return (8 + len);
        }
    }
}
