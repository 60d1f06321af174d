using System;
using System.Collections.Generic;
using System.Xml;

using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// Where a kind of test results comes from and how its entries are matched to the tests of
    /// the design.
    /// </summary>
    public abstract class TestResultsReference : UpdatableObject, IXmlReader, IDSISerializer, IDSIEmbeddedSerializer
    {
        static readonly short FILEVER = 100;

        public abstract TestResultsType ResultsType { get; }

        int id;
        public int ID
        {
            get => id;
            set { if (id != value) { id = value; UpdateRequired = true; } }
        }

        string name = string.Empty;
        public string Name
        {
            get => name;
            set { if (name != value) { name = value; UpdateRequired = true; } }
        }

        IDMatchType idMatchType = IDMatchType.TestName;
        public IDMatchType IDMatchType
        {
            get => idMatchType;
            set { if (idMatchType != value) { idMatchType = value; UpdateRequired = true; } }
        }

        /// <summary>
        /// The test attribute whose value identifies a test when IDMatchType is TestAttribute.
        /// </summary>
        string attributeName = string.Empty;
        public string AttributeName
        {
            get => attributeName;
            set { if (attributeName != value) { attributeName = value; UpdateRequired = true; } }
        }

        protected TestResultsReference()
        {
        }

        /// <summary>
        /// Copies the shared settings of a reference being converted to another results type.
        /// </summary>
        protected TestResultsReference(TestResultsReference oldreference)
        {
            if (oldreference != null)
            {
                id = oldreference.id;
                name = oldreference.name;
                idMatchType = oldreference.idMatchType;
                attributeName = oldreference.attributeName;
            }
        }

        #region test matching
        readonly Dictionary<int, TestMatches> testsByKey = new Dictionary<int, TestMatches>();

        /// <summary>
        /// The key a test is found by under IDMatchType; null when the test has none.
        /// </summary>
        string? MatchKey(Test test)
        {
            switch (IDMatchType)
            {
                case IDMatchType.TestName:
                    return test.Name;
                case IDMatchType.TestAttribute:
                    return test.Attributes.FindAttibuteByName(AttributeName)?.Value?.ToString();
                default:
                    return test.ID.ToString();
            }
        }

        /// <summary>
        /// Indexes the tests of the design by the hash of their match key.
        /// </summary>
        public void BuildTestListByMatchType(ProjectData design)
        {
            testsByKey.Clear();
            if (design == null)
                return;
            foreach (Test test in design.Tests)
            {
                string? key = MatchKey(test);
                if (string.IsNullOrEmpty(key))
                    continue;
                int hash = key.GetHashCode();
                if (!testsByKey.TryGetValue(hash, out TestMatches matches))
                    testsByKey[hash] = matches = new TestMatches();
                matches.Add(test);
            }
        }

        /// <summary>
        /// The tests whose match key has the given hash, as indexed by BuildTestListByMatchType.
        /// </summary>
        public TestMatches? FindLimitTestsByMatchType(int keyHash)
        {
            return testsByKey.TryGetValue(keyHash, out TestMatches matches) ? matches : null;
        }
        #endregion

        #region Xml
        public virtual bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("ID"))
                id = reader.ReadIntNodeValue(NodeName);
            else if (NodeName.Equals("Name"))
                name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else if (NodeName.Equals("IDMatchType"))
                idMatchType = IDMatchTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            else if (NodeName.Equals("AttributeName"))
                attributeName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            else
                return false;
            return true;
        }

        /// <summary>
        /// Writes the reference; the Type attribute tells the collection which class reads it back.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("TestResultsReference");
            writer.WriteAttributeString("Type", ResultsType.ToXmlString());
            WriteXmlValues(writer);
            writer.WriteEndElement();
        }

        protected virtual void WriteXmlValues(XmlWriter writer)
        {
            writer.WriteElementString("ID", id.ToString());
            writer.WriteElementString("Name", name);
            writer.WriteElementString("IDMatchType", idMatchType.ToXmlString());
            writer.WriteElementString("AttributeName", attributeName);
        }
        #endregion

        #region Serialization
        // The plain and embedded formats of this part are the same, so a derived class may write
        // it with either and read it with Read.
        public virtual void Read(ProjectReader reader)
        {
            ReadBase(reader);
        }

        void ReadBase(ProjectReader reader)
        {
            reader.ReadInt16(); // file version
            id = reader.ReadInt32();
            name = reader.ReadString();
            idMatchType = (IDMatchType)reader.ReadByte();
            attributeName = reader.ReadString();
        }

        public virtual int Write(ProjectWriter writer)
        {
            return WriteBase(writer);
        }

        public virtual void ReadEmbeddedFormat(ProjectReader reader)
        {
            ReadBase(reader);
        }

        public virtual int WriteEmbeddedFormat(ProjectWriter writer)
        {
            return WriteBase(writer);
        }

        int WriteBase(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            writer.Write(id);
            int size = writer.WriteString(name);
            writer.Write((byte)idMatchType);
            size += writer.WriteString(attributeName);
            return 7 + size;
        }
        #endregion
    }
}
