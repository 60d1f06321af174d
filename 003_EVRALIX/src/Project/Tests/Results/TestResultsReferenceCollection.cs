/*
 * Holds a diagnostic's test results references in insertion order and round-trips them through XML
 * and two binary formats. The concrete class cannot be known from a reference's own data, so each
 * one is written with its results type, as an XML Type attribute or as a leading byte.
 * NewReference turns that type back into an empty object of the right class before the reference's
 * own data is read into it. Lookups scan the list in order, so when entries share an ID or an
 * assignment, the earliest one is returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

using EVRALIX.Serialization;
using EVRALIX.Workbench;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// The test results references of a diagnostic. Each is stored with its results type so it is
    /// read back as the same class.
    /// </summary>
    public class TestResultsReferenceCollection : IEnumerable<TestResultsReference>, IDSISerializer, IDSIEmbeddedSerializer, IDisposable
    {
        /// <summary>
        /// Written before the count in both binary formats; ReadReferences reads it without
        /// checking its value.
        /// </summary>
        static readonly short FILEVER = 100;

        readonly List<TestResultsReference> references = new List<TestResultsReference>();

        public int Count => references.Count;
        public TestResultsReference this[int index] => references[index];

        public bool HasFaultCodes => references.Exists(r => r.ResultsType == TestResultsType.FaultCodes);

        /// <summary>
        /// True when a reference reads data packets, the results a monitored system sends.
        /// </summary>
        public bool HasMonitorResults => references.Exists(r => r.ResultsType == TestResultsType.DataPacket);

        public void Add(TestResultsReference reference)
        {
            // Null references are dropped, so enumeration never yields null; duplicates are not
            // checked.
            if (reference != null)
                references.Add(reference);
        }

        public TestResultsReference? FindReferenceByID(int id)
        {
            return references.Find(r => r.ID == id);
        }

        /// <summary>
        /// The entry reference assigned to the procedure: the one it names, else the first whose
        /// secondary assignment covers it.
        /// </summary>
        public ProcedureEntryReference? FindProcedureEntryReference(WorkbenchProcedure procedure)
        {
            if (procedure == null)
                return null;
            // A named reference of another results type is ignored here, and the secondary
            // assignments are searched instead.
            if (FindReferenceByID(procedure.ResultsReferenceID) is ProcedureEntryReference named)
                return named;
            foreach (TestResultsReference r in references)
            {
                // A reference covers the procedure when its secondary assignment applies to all
                // secondary procedures or names this procedure's ID.
                if (r is ProcedureEntryReference entry && entry.SecondaryAssignment != null
                    && (entry.SecondaryAssignment.AllSecondaryProcedures || entry.SecondaryAssignment.AssignedSecondaryProcedure == procedure.ID))
                    return entry;
            }
            return null;
        }

        /// <summary>
        /// A new, empty reference of the given results type; null for a type with no class.
        /// </summary>
        static TestResultsReference? NewReference(TestResultsType type)
        {
            switch (type)
            {
                case TestResultsType.EVRALIX: return new EvralixTestResultsReference();
                case TestResultsType.FaultCodes: return new FaultCodesReference();
                case TestResultsType.Atml: return new AtmlTestResultsReference();
                case TestResultsType.ProcedureEntry: return new ProcedureEntryReference();
                case TestResultsType.DataPacket: return new BinaryTestResultsReference();
                default: return null;
            }
        }

        public void AddFromXml(MlReader reader, string NodeName)
        {
            TestResultsReference? reference = NewReference(TestResultsTypeClass.ParseString(reader.ReadAttributeTextValue("Type")));
            if (reference == null)
            {
                // An unknown type adds nothing; the rest of its element is passed over through
                // ReadToEndElement so the following references can still be read.
                reader.ReadToEndElement(NodeName);
                return;
            }
            reader.ReadObjectData(reference, NodeName);
            references.Add(reference);
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (TestResultsReference r in references)
                r.WriteXml(writer);
        }

        #region Serialization
        public void Read(ProjectReader reader) => ReadReferences(reader, r => reader.ReadClassData(r));

        public int Write(ProjectWriter writer) => WriteReferences(writer, writer.WriteObject);

        public void ReadEmbeddedFormat(ProjectReader reader) => ReadReferences(reader, r => reader.ReadEmbeddedClassData(r));

        public int WriteEmbeddedFormat(ProjectWriter writer) => WriteReferences(writer, writer.WriteEmbeddedObject);

        /// <summary>
        /// Reads the version, the count and each reference's type byte and data, the data through readData.
        /// </summary>
        private void ReadReferences(ProjectReader reader, Action<TestResultsReference> readData)
        {
            reader.ReadInt16(); // file version
            int count = reader.ReadInt32();
            // Read appends to the existing list, and an unknown type byte throws only after the
            // references before it have been added.
            for (int i = 0; i < count; i++)
            {
                TestResultsReference? reference = NewReference((TestResultsType)reader.ReadByte());
                if (reference == null)
                    throw new InvalidDataException("Unknown test results reference type.");
                readData(reference);
                references.Add(reference);
            }
        }

        private int WriteReferences(ProjectWriter writer, Func<TestResultsReference, int> writeObject)
        {
            writer.Write(FILEVER);
            writer.Write(references.Count);
            // Six bytes cover the two-byte version and the four-byte count; each reference adds
            // its type byte plus its data, so two references of 20 and 30 bytes total 6 + 21 + 31
            // = 58.
            int size = 6;
            foreach (TestResultsReference r in references)
            {
                // The type byte must come before the data because ReadReferences reads it first to
                // pick the class.
                writer.Write((byte)r.ResultsType);
                size += 1 + writeObject(r);
            }
            return size;
        }
        #endregion

        public void Dispose()
        {
            // Only the list is cleared; the references themselves are left as they are.
            references.Clear();
        }

        public IEnumerator<TestResultsReference> GetEnumerator() => references.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => references.GetEnumerator();
    }
}
