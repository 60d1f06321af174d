using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Diagnostics
{
    /// <summary>
    /// A label and value pair subsetted from a diagnosis.
    /// </summary>
	public class DiagnosticStatistic : IDSISerializer
	{
        /// <summary>
        /// The label identifying the value
        /// </summary>
		public string Label { get; set; } = string.Empty;

        /// <summary>
        /// The value derived from a diagnosis.
        /// </summary>
		public string Value { get; set; } = string.Empty;

        /// <summary>
        /// Read skips this version value without checking it, so any format change needs Read
        /// updated too.
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// Constructor
        /// </summary>
        public DiagnosticStatistic()
		{
			this.Initialize();
		}

        /// <summary>
        /// Initializes the label and value properties to empty strings.
        /// </summary>
		public void Initialize()
		{
			this.Label = string.Empty;
			this.Value = string.Empty;
		}

        /// <summary>
        /// Reads the instance from the reader, generally during project load.
        /// </summary>
        /// <param name="reader"></param>
		public void Read(ProjectReader reader)
		{
			reader.ReadInt16();
			this.Label = reader.ReadString();
			this.Value = reader.ReadString();
		}

        /// <summary>
        /// Writes the instance to the writer, generally during project save.
        /// </summary>
        /// <param name="writer"></param>
        /// <returns></returns>
		public int Write(ProjectWriter writer)
		{
			writer.Write(DiagnosticStatistic.FILEVER);
			int bytesWritten = writer.WriteString(this.Label);
			bytesWritten += writer.WriteString(this.Value);
			// The 2 is the size of the short version value written first.
			return 2 + bytesWritten;
		}

        /// <summary>
        /// Reports the output string for this instance, generally during a Logging session.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Statistic: " + this.Label;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="reader">The XML reader to get the label and value strings from.</param>
        public DiagnosticStatistic(MlReader reader)
        {
            // A missing or unreadable attribute leaves the remaining fields at their empty
            // defaults, and reading still advances to the end of the element.
            try
            {
                this.Label = reader.GetAttribute("label");
                this.Value = reader.GetAttribute("value");
            }
            catch
            {
            }
            reader.ReadToEndElement("Statistic");
        }
    }
}
