using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests.Implement
{
	/// <summary>
	/// Class used to compare using an exists comparison.
	/// </summary>
	public class ComparisonExists : LimitComparison, IDSISerializer, IXmlReader
	{
		/// <summary>
		/// Version tag only; this comparison has no other state to store.
		/// </summary>
		static readonly Int16 FILEVER = 100;

		/// <summary>
		/// Gets the Type.
		/// </summary>
		public override ComparisonType Type { get { return ComparisonType.Exists; } }

		/// <summary>
		/// Constructor.
		/// </summary>
		public ComparisonExists() 
		{ 
		}

		/// <summary>
		/// Read comparison object from binary file
		/// </summary>
		/// <param name="reader"></param>
		public override void Read(ProjectReader reader)
		{
			Int16 FileFormatVersion = reader.ReadInt16();
		}

		/// <summary>
		/// Write comparison object to binary file
		/// </summary>
		/// <param name="writer"></param>
		public override int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			return 2;
		}

		/// <summary>
		/// Import Method 
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="NodeName"></param>
		/// <returns></returns>
		public bool Import(MlReader reader, string NodeName)
		{
			// No child nodes belong to this comparison, so every node is reported as not handled.
			return false;
		}

		/// <summary>
		/// Write comparison object to XML file
		/// </summary>
		/// <param name="writer"></param>
		public override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Exists");
			writer.WriteEndElement();
		}

		/// <summary>
		/// Evaluate value based on criteria defined in the comparison object
		/// </summary>
		/// <param name="value">Value to be evaluated</param>
		/// <param name="unknown">Set to false</param>
		/// <returns></returns>
		public override bool Evaluate(string value, out bool unknown)
		{
			// The result is always known; any non-empty value counts as present, including
			// whitespace.
			unknown = false;
			return !string.IsNullOrEmpty(value);
		}

	}
}
