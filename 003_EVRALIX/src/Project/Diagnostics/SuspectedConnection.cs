using System;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Diagnostics
{
	/// <summary>
	/// Represents a suspected connection(s) to be scored during diagnostics
	/// </summary>
	public class SuspectedConnection : IDSISerializer, IXmlReader, IDSIEmbeddedSerializer
	{
		/// <summary>
		/// The database port of the connection
		/// </summary>
		public int PortID { get; set; }

		/// <summary>
		/// Functional graph item associated with this connection
		/// </summary>
		public int FG_Item_ID { get; set; }

		/// <summary>
		/// The type of input at the connection.  Determines whether the input is normally open (LogicInput) or normally closed (NCLogicInput)
		/// </summary>
		public InputType InputType { get; set; }

		/// <summary>
		/// The probability of failure (0-100) for this code at the specific location
		/// </summary>
		public double Probability { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public SuspectedConnection()
		{
			Initialize();
		}

		/// <summary>
		/// Initialize the SuspectedConnection
		/// </summary>
		public void Initialize()
		{
			PortID = 0;
			FG_Item_ID = 0;
			InputType = InputType.Unknown;
			Probability = 0.0;
		}

		/// <summary>
		/// Deserialize a SuspectedConnection
		/// </summary>
		public void Read(ProjectReader reader)
		{
			// Data written at version 100 or below has no Probability, so it keeps its prior value
			// (0.0 after construction).
			Int16 FileVersion = reader.ReadInt16();
			PortID = reader.ReadInt32();
			FG_Item_ID = reader.ReadInt32();
			InputType = (InputType) reader.ReadByte();
			if (FileVersion > 100)
			{
				Probability = reader.ReadDouble();
			}
		}

		/// <summary>
		/// Serialize a SuspectedConnection
		/// </summary>
		public int Write(ProjectWriter writer)
		{
			// Field order must match Read, because the reader takes fields by position.
			writer.Write( FILEVER);
			writer.Write( PortID);
			writer.Write( FG_Item_ID);
			writer.Write( (byte)InputType);
			writer.Write( Probability);
			// Bytes written: 2 + 4 + 4 + 1 + 8 = 19.
			return sizeof(Int16) + sizeof(Int32) + sizeof(Int32) + sizeof(byte) + sizeof(Double);
		}


		/// <summary>
		/// Import a SuspectedConnection from XML
		/// </summary>
		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("Port_ID"))
			{
				// With a main loader, the port comes as text and is mapped to an ID through
				// SortedPortIDs, which adds it if absent.
				if (ProjectLoader.MainLoader == null)
					PortID = reader.ReadIntNodeValue(NodeName);
				else
					PortID = ProjectLoader.MainLoader.SortedPortIDs.FindorAddID(reader.ReadTextNodeValue(NodeName) ?? string.Empty, null);
			}
			else if (NodeName.Equals("FG_Item_ID") || NodeName.Equals("Item_ID"))
			{
				FG_Item_ID = reader.ReadIntNodeValue(NodeName);
			}
			else if (NodeName.Equals("InputType"))
			{
				InputType = InputTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
			}
			else if (NodeName.Equals("RelativeFailProb"))
			{
				Probability = reader.ReadDoubleNodeValue(NodeName);
			}
			else
			{
				// Unrecognised nodes return false so the caller can handle them elsewhere.
				return false;
			}
			return true;
		}

		/// <summary>
		/// Deserialize a SuspectedConnection from embedded format
		/// </summary>
		public void ReadEmbeddedFormat(ProjectReader reader)
		{
			// The version is read only to advance the stream; embedded data always includes
			// Probability.
			Int16 FileVersion = reader.ReadInt16();
			PortID = reader.ReadInt32();
			FG_Item_ID = reader.ReadInt32();
			InputType = (InputType) reader.ReadByte();
			Probability = reader.ReadDouble();
		}

		/// <summary>
		/// Serialize a SuspectedConnection to embedded format
		/// </summary>
		public int WriteEmbeddedFormat(ProjectWriter writer)
		{
			writer.Write( EmbeddedFILEVER);
			writer.Write( PortID);
			writer.Write( FG_Item_ID);
			writer.Write((byte)InputType);
			writer.Write(Probability);
			// Same 19 bytes as Write; only the version stamp differs.
			return sizeof(Int16) + sizeof(Int32) + sizeof(Int32) + sizeof(byte) + sizeof(Double);
		}
		
		private static readonly Int16 FILEVER = 101;  // Added Probability
		private static readonly Int16 EmbeddedFILEVER = 100;  //  Can't change embedded version, or Scores containing this will be invalid
	}
}
