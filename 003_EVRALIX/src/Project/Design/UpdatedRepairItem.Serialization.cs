using EVRALIX.Serialization;

namespace EVRALIX.Project.Design
{
	/// <summary>
	/// The stored part of an UpdatedRepairItem: its ID and name. The repair item and the failure
	/// lists are links into the loaded design, built by the constructors, and are not stored.
	/// </summary>
	public partial class UpdatedRepairItem
	{
		private static readonly short FILEVER = 100;

		public void Read(ProjectReader reader)
		{
			reader.ReadInt16();
			ID = reader.ReadInt32();
			Name = reader.ReadString();
		}

		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			writer.Write(ID);
			return 2 + 4 + writer.WriteString(Name);
		}

		public void ReadEmbeddedFormat(ProjectReader reader) => Read(reader);

		public int WriteEmbeddedFormat(ProjectWriter writer) => Write(writer);
	}
}
