using System;
using EVRALIX.Serialization;

namespace EVRALIX.Project.Tests.Results
{
    /// <summary>
    /// One field of a results data packet: Length bytes, read as an unsigned little-endian value,
    /// giving the result of the test whose results key is Test_ID. The test passes when the value
    /// equals PassValue.
    /// </summary>
    public class ResultDatumDefinition : IDSISerializer, IDSIEmbeddedSerializer
    {
        static readonly short FILEVER = 100;

        public string Test_ID { get; set; } = string.Empty;

        /// <summary>
        /// Bytes in the packet, 1 to 8.
        /// </summary>
        public int Length { get; set; } = 1;

        public ulong PassValue { get; set; }

        /// <summary>
        /// Reads this field at position, adds its result to results and moves position past it. A
        /// packet too short for the field adds nothing and leaves position at the end.
        /// </summary>
        public void ReadResultDatum(byte[] data, DateTime timeStamp, TestResults results, ref int position)
        {
            int length = Math.Clamp(Length, 1, 8);
            if (data == null || position + length > data.Length)
            {
                position = data?.Length ?? position;
                return;
            }
            ulong value = 0;
            for (int i = length - 1; i >= 0; i--)
                value = (value << 8) | data[position + i];
            position += length;

            var result = new TestResult(Test_ID) { ResultValue = value.ToString() };
            result.SetResult(value == PassValue ? Result.Pass : Result.Fail, OutcomeType.Sequence, false);
            result.SetStartDateTime(timeStamp, false);
            result.SetEndDateTime(timeStamp, false);
            results.AddTestResult(result);
        }

        public void Read(ProjectReader reader)
        {
            reader.ReadInt16(); // file version
            Test_ID = reader.ReadString();
            Length = reader.ReadInt32();
            PassValue = reader.ReadUInt64();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            int size = writer.WriteString(Test_ID);
            writer.Write(Length);
            writer.Write(PassValue);
            return 14 + size;
        }

        public void ReadEmbeddedFormat(ProjectReader reader) => Read(reader);

        public int WriteEmbeddedFormat(ProjectWriter writer) => Write(writer);
    }
}
