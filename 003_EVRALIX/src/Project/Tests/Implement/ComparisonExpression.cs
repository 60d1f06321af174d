using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests.Implement
{
	/// <summary>
	/// Class used to compare using an expression.
	/// </summary>
	public class ComparisonExpression : LimitComparison, IDSISerializer, IXmlReader
	{
		/// <summary>
		/// Version tag only; the Compare delegate is not saved in either format and has to be set
		/// again after loading.
		/// </summary>
		static readonly Int16 FILEVER = 100;

		/// <summary>
		/// The definition of a compare method.
		/// </summary>
		/// <param name="value">The value to be evaluated.</param>
		/// <param name="unknown">Returns whether the result is unknown.</param>
		/// <returns></returns>
		public delegate bool ToolCompare(string value, out bool unknown);

		/// <summary>
		/// Gets the Type.
		/// </summary>
		public override ComparisonType Type { get { return ComparisonType.Expression; } }

		/// <summary>
		/// The compare method function for the comparison object.
		/// </summary>
		public ToolCompare? Compare {get; set;}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ComparisonExpression() 
		{
			Compare = null;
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
			return false;
		}

		/// <summary>
		/// Write comparison object to XML file
		/// </summary>
		/// <param name="writer"></param>
		public override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("Expression");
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
			// With no delegate set, the result is false and unknown stays true.
			unknown = true;
			if (Compare == null)
				return false;
			// The delegate sets unknown itself, which replaces the default true.
			return Compare(value, out unknown);
		}
	}
}
