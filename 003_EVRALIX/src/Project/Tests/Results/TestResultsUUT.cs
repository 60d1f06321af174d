using System.Xml;
using System.Reflection;
using EVRALIX.Enums;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Tests.Results
{
	/// <summary>
	/// Class to represent Unit UnderTest Test Results
	/// </summary>
	/// 
	public class TestResultsUUT : IXmlReader, IDSISerializer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TestResultsUUT"/> class.
		/// </summary>
		public TestResultsUUT()
		{ }

		/// <summary>
		/// Gets or sets model ID.
		/// </summary>
		/// <value>The model ID.</value>
		public string Model_ID { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets version.
		/// </summary>
		/// <value>The version.</value>
		public string Version { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets Unit ID.
		/// </summary>
		/// <value>The Unit ID.</value>
		public string Unit_ID { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets comment.
		/// </summary>
		/// <value>The comment.</value>
		public string Comment { get; set; } = string.Empty;

		/// <summary>
		/// Import Method 
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="NodeName"></param>
		/// <returns></returns>
		public bool Import(MlReader reader, string NodeName)
		{
			// Node names are matched case-sensitively; returning false tells the caller the node
			// belongs to some other reader.
			if (NodeName.Equals("Model_ID"))
			{
				// A missing text value is stored as empty, so the properties are never null after
				// import.
				Model_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Version"))
			{
				Version = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Unit_ID"))
			{
				Unit_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Comment"))
			{
				Comment = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else
				return false;

			return true;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Element names written here must match the names accepted by Import or a saved file
			// will not read back.
			writer.WriteStartElement("UUT");
			writer.WriteElementString("Model_ID", Model_ID);
			writer.WriteElementString("Version", Version);
			writer.WriteElementString("Unit_ID", Unit_ID);
			writer.WriteElementString("Comment", Comment);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Version tag written first in the binary record; Read consumes it but does not branch on
		/// it.
		/// </summary>
		static readonly Int16 FILEVER = 100;

		/// <summary>
		/// Clone this object.
		/// </summary>
		/// <returns></returns>
		public TestResultsUUT Clone()
		{
			TestResultsUUT t = new TestResultsUUT();
			t.Model_ID = this.Model_ID;
			t.Version = this.Version;
			t.Unit_ID = this.Unit_ID;
			t.Comment = this.Comment;
			return t;
		}

		/// <summary>
		/// Read from binary stream.
		/// </summary>
		/// <param name="reader"></param>
		public void Read(ProjectReader reader)
		{
			// The field order here must match Write exactly, since the binary format carries no
			// field names.
			Int16 FileFormatVersion = reader.ReadInt16();
			Model_ID = reader.ReadString();
			Version = reader.ReadString();
			Unit_ID = reader.ReadString();
			Comment = reader.ReadString();
		}

		/// <summary>
		/// Write to binary stream.
		/// </summary>
		/// <param name="writer"></param>
		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			var l = writer.WriteString(Model_ID);
			l += writer.WriteString(Version);
			l += writer.WriteString(Unit_ID);
			l += writer.WriteString(Comment);
			// The 2 counts the Int16 version tag; the string lengths come from WriteString. For
			// example, four strings reported as 5 bytes each give 2 + 20 = 22.
			return 2 + l;
		}	
		
	}

	
	/// <summary>
	/// Extensions for the TestStatus Enum
	/// </summary>
	public static class TestStatusExtensions
	{
		/// <summary>
		///	Gets the XML string value from the stringValue attribute for the specified enum.
		/// </summary>
		/// <param name="val">The enum.</param>
		/// <returns>The string attribute or String.Empty</returns>
		public static string ToXmlString(this TestStatus val)
		{
			FieldInfo? fieldInfo = val.GetType().GetField(val.ToString());

			if (fieldInfo == null) return string.Empty;

			StringValueAttribute[] attributes = (StringValueAttribute[])fieldInfo.GetCustomAttributes(typeof(StringValueAttribute), false);

			if (attributes.Length == 0) return "";

			return attributes[0].StringValue;
		}
	}

	/// <summary>
	/// Static class of helper methods to parse TestStatus from strings  
	/// </summary>
	public class TestStatusClass
	{

		/// <summary>
		/// Test Status Parse XML string
		/// </summary>
		/// <param name="val"></param>
		/// <returns></returns>
		public static TestStatus ParseString(string val)
		{
			// Case-sensitive match on the StringValue attribute; the first match wins.
			foreach (TestStatus t in Enum.GetValues(typeof(TestStatus)))
			{
				if (t.ToXmlString().Equals(val))
					return t;
			}
			// Unrecognised status text reads as NotPerformed.
			return TestStatus.NotPerformed;
		}

	}
}
