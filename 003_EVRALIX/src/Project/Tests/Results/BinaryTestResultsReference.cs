/*
 * Reads a packed block of raw bytes into a TestResults object by passing it through a list of
 * datum definitions, each of which reads its own part of the block. The stream loader copies its
 * input into memory and hands the bytes to the array loader. The array loader walks the
 * definitions in order, and they all share one read position. The definition list is stored in the
 * project file after the base data and a version number, in either the full or the embedded form.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.IO;

namespace EVRALIX.Project.Tests.Results
{
    public class BinaryTestResultsReference : TestResultsReference, IXmlReader, IDSISerializer, IDSIEmbeddedSerializer
    {
        #region Properties

        private string _hardwareIDAttribute = String.Empty;
        /// <summary>
        /// A change sets UpdateRequired. Assigning the value the property already holds leaves the
        /// flag as it was.
        /// </summary>
        public string HardwareIDAttribute
        {
            get { return _hardwareIDAttribute; }
            set 
            {
                if (_hardwareIDAttribute == value)
                    return;

                _hardwareIDAttribute = value;
                UpdateRequired = true;
            }
        }

        private MatchType _matchType;
        public MatchType MatchType
        {
            get { return _matchType; }
            set
            {
                if (_matchType == value)
                    return;

                _matchType = value;
                UpdateRequired = true;
            }
        }

        private ResultDatumDefinitionCollection _datumDefinitions = new ResultDatumDefinitionCollection();
        public ResultDatumDefinitionCollection DatumDefinitions
        {
            get { return _datumDefinitions; }
        }
        #endregion

        public override TestResultsType ResultsType
        {
            get { return TestResultsType.DataPacket; }
        }

        public BinaryTestResultsReference()
            : base()
        {
            _datumDefinitions = new ResultDatumDefinitionCollection();
        }
        /// <summary>
        /// Converts from another reference kind. The datum definitions start out empty, and none of
        /// oldreference's definitions are copied here.
        /// </summary>
        internal BinaryTestResultsReference(TestResultsReference oldreference)
            : base(oldreference)
        {
            _datumDefinitions = new ResultDatumDefinitionCollection();
        }

        #region Serialization Methods

        private static readonly short FILEVER = 100;
        static readonly short EmbeddedFILEVER = 100;
        public override void Read(ProjectReader reader)
        {
            base.Read(reader);
            // The version is read so the stream stays aligned with what Write puts out. Its value
            // is not checked.
            short ver = reader.ReadInt16();

            reader.ReadClassData<ResultDatumDefinitionCollection>(_datumDefinitions);
        }

        public override int Write(ProjectWriter writer)
        {
            int written = base.WriteEmbeddedFormat(writer);
            writer.Write(FILEVER);
            written += writer.WriteObject(_datumDefinitions);

            // The extra 2 counts the Int16 version, because writer.Write does not add its bytes to
            // written.
            return 2 + written;
        }

        public override void ReadEmbeddedFormat(ProjectReader reader)
        {
            base.Read(reader);
            short ver = reader.ReadInt16();

            reader.ReadEmbeddedClassData<ResultDatumDefinitionCollection>(_datumDefinitions);
        }

        public override int WriteEmbeddedFormat(ProjectWriter writer)
        {
            int written = base.WriteEmbeddedFormat(writer);
            writer.Write(EmbeddedFILEVER);
            written += writer.WriteEmbeddedObject(_datumDefinitions);

            // As in Write, the 2 stands for the version short written by writer.Write.
            return 2 + written;
        }

        #endregion

        #region Loaders

        /// <summary>
        /// A null stream yields an empty TestResults. Otherwise the rest of the stream is buffered
        /// into one array so the byte-array overload can index into it.
        /// </summary>
        public TestResults LoadTestResults(Stream stream)
        {
            if (stream == null)
                return new TestResults();

            Byte[] binary;
            using (MemoryStream sourcedata = new MemoryStream())
            {
                stream.CopyTo(sourcedata);
                binary = sourcedata.ToArray();
            }

            return LoadTestResults(binary);
        }

        public TestResults LoadTestResults(Byte[] data)
        {
            TestResults results = new TestResults();
            // The match name and type come from the base AttributeName and IDMatchType, not from
            // HardwareIDAttribute or MatchType above.
            results.MatchName = this.AttributeName;
            results.MatchType = this.IDMatchType.ToMatchType();

            // position is passed by ref through every definition, so each one starts where the one
            // before it stopped. For example, if the first consumes 4 bytes, the second begins at
            // offset 4. Null entries are skipped and do not move it.
            int position = 0;
            for (int i = 0, total = _datumDefinitions.Count; i < total; i++)
            {
                ResultDatumDefinition datum = _datumDefinitions[i];
                // DateTime.Now is taken again for each definition, so datums read in one call can
                // carry slightly different times.
                if (datum != null)
                    datum.ReadResultDatum(data, DateTime.Now, results, ref position);
            }

            return results;
        }

        #endregion
    }
}
