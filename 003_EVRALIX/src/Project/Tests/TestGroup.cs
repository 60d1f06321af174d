using EVRALIX.Project;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace EVRALIX.Project.Tests
{
	/// <summary>
	/// A test group is an organized collection of tests
	/// </summary>
	public class TestGroup : IDSISerializer, IID, IXmlReader, IDSIEmbeddedSerializer
	{
		/// <summary>
		/// The file version for this serializable object
		/// </summary>
		private static readonly short FILEVER = 103;

		private static readonly short EmbeddedFILEVER = 100;

		/// <summary>
		/// The test group's unique ID (unique within the test group)
		/// </summary>
		public int ID { get; set; }

		/// <summary>
		/// The group's string ID reference (or an empty string if group has no string ID).
		/// </summary>
		public string String_ID { get; set; } = string.Empty;

		/// <summary>
		/// The group's external ID (unique within its project)
		/// </summary>
		public string Ext_ID { get; set; } = string.Empty;

		/// <summary>
		/// The test group's name
		/// </summary>
		public string Name { get; set; } = string.Empty;

		/// <summary>
		/// The group's context.
		/// </summary>
		public string Context { get; set; } = string.Empty;

		/// <summary>
		/// A description of what the test group contains
		/// </summary>
		public string Description { get; set; } = string.Empty;

		/// <summary>
		/// The test group's User defined attributes
		/// </summary>
		public AttributeCollection Attributes { get; set; } = new AttributeCollection();

		/// <summary>
		/// The details for the tests that belong to the test group
		/// </summary>
		public List<TestDetails> TestDetails { get; private set; } = new List<TestDetails>();

		/// <summary>
		/// The test group's usage
		/// </summary>
		public TestGroupUsage Usage { get; set; }

		/// <summary>
		/// Gets the parent ID for this <see cref="TestGroup"/>.
		/// </summary>
		public int Parent_ID { get; set; }

		/// <summary>
		/// Gets or sets the prerequisites.
		/// </summary>
		/// <value>The prerequisites.</value>
		public PrerequisiteType Prerequisites { get; set; } = new PrerequisiteType();


		/// <summary>
		/// Initializes a new instance of the <see cref="TestGroup"/> class.
		/// </summary>
		public TestGroup()
		{
		}

		/// <summary>
		/// Reads data from the <see cref="ProjectReader"/>
		/// </summary>
		/// <param name="reader">The <see cref="BinaryReader"/> to read from</param>
		public void Read(ProjectReader reader)
		{
			// The version read here selects which later blocks exist; blocks are gated by version
			// so files written at 100, 101 or 102 still load, with missing fields left at their
			// defaults.
			short DataFileVersion = reader.ReadInt16();
			ID = reader.ReadInt32();        // --- read the test group ID
			this.Name = reader.ReadString();               				// --- read the test group name
			Parent_ID = reader.ReadInt32();                         // --- read Parent test group ID
																	// --- Read the Attributes
			reader.ReadList(this.Attributes);

			// Version 101 added context, description and usage; these must be read in exactly the
			// order Write emits them.
			if (DataFileVersion >= 101)
			{
				this.Context = reader.ReadString();
				this.Description = reader.ReadString();
				this.Usage = (TestGroupUsage)reader.ReadByte();
			}

			// Version 102 added the external and string IDs, external ID first.
			if (DataFileVersion >= 102)
			{
				this.Ext_ID = reader.ReadString();
				this.String_ID = reader.ReadString();
			}

			// Version 103 added prerequisites; older files keep the new empty PrerequisiteType.
			if (DataFileVersion >= 103)
			{
				reader.ReadClassData<PrerequisiteType>(this.Prerequisites);
			}

		}

		/// <summary>
		/// Writes the test group to the <see cref="BinaryWriter"/>
		/// </summary>
		/// <param name="writer">The <see cref="BinaryWriter"/> to write to</param>
		public int Write(ProjectWriter writer)
		{
			// Write always emits the newest layout, so FILEVER must be raised whenever a field is
			// appended here and Read gains a matching version check.
			writer.Write(FILEVER);

			writer.Write(ID);                                   // --- write the test group ID
			int AttrBytes = writer.WriteString(this.Name);              // --- the test group name
			writer.Write(Parent_ID);                            // --- Write Parent test group ID
																// --- Write the Attributes
			AttrBytes += writer.WriteList(Attributes);

			// The order from here down must match the version blocks in Read; reordering silently
			// shifts every later field on load.
			AttrBytes += writer.WriteString(Context);					// --- the context (Can Bus info, boxId)
			AttrBytes += writer.WriteString(Description);				// --- the description of what the test group contains
			writer.Write((byte)Usage);									// --- the test file's usage
			AttrBytes += writer.WriteString(this.Ext_ID);				// -- the test group's external ID
			AttrBytes += writer.WriteString(this.String_ID);			// -- the test group's string ID

			AttrBytes += writer.WriteObject(this.Prerequisites);

			// The returned size adds fixed-width fields by hand and string, list and object sizes
			// from the writer, e.g. 2 + 4 + 4 + 1 = 11 bytes plus AttrBytes.
			return sizeof(short) + sizeof(int) + AttrBytes               // --- FILEVER + ID + Attributes (name, context, Description, Ext_ID, String_ID & prerequisites)
				+ sizeof(int)                        // --- PARENT_ID
				+ sizeof(byte);                      // --- Usage

		}
		/// <summary>
		/// The embedded layout has its own version and a shorter field set: no parent ID, usage,
		/// string ID or prerequisites.
		/// </summary>
		public void ReadEmbeddedFormat(ProjectReader reader)
		{
			// The embedded version is read but no field depends on it yet, so any change to the
			// embedded layout needs a version check added here.
			short DataFileVersion = reader.ReadInt16();
			ID = reader.ReadInt32();        // --- read the test group ID
			Ext_ID = reader.ReadString();
			Name = reader.ReadString();               				// --- read the test group name
			Context = reader.ReadString();
			Description = reader.ReadString();

			// --- Read the Attributes
			reader.ReadEmbeddedClassData(this.Attributes);
		}

		/// <summary>
		/// Field order must match ReadEmbeddedFormat: ID, external ID, name, context, description,
		/// then attributes.
		/// </summary>
		public int WriteEmbeddedFormat(ProjectWriter writer)
		{
			writer.Write(EmbeddedFILEVER);

			writer.Write(ID);                                   // --- write the test group ID
			int AttrBytes = writer.WriteString(this.Ext_ID);
			AttrBytes += writer.WriteString(this.Name);              // --- the test group name
			AttrBytes += writer.WriteString(Context);					// --- the context (Can Bus info, boxId)
			AttrBytes += writer.WriteString(Description);				// --- the description of what the test group contains

			// --- Write the Attributes
			AttrBytes += writer.WriteEmbeddedObject(Attributes);

			// 2 bytes of version plus 4 of ID, with all variable-length parts counted in
			// AttrBytes.
			return sizeof(short) + sizeof(int) +	  // --- FILEVER + ID + 
				AttrBytes;       // --- the Size of the Ext_ID + Name + Context + Description + Attributes

		}

		/// <summary>
		/// Returns a string containing the data contained in this instance
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return Name;
		}

		#region IXmlReader Members

		/// <summary>
		/// Imports XML data read by a DiagML reader (MlReader) into this class.
		/// </summary>
		/// <param name="reader">The DiagML reader (MlReader) to read from</param>
		/// <param name="NodeName">The XML tag being processed</param>
		/// <returns>True if the 'NodeName' was handled directly, 
		/// or False if 'NodeName' was not handled and should be handled generically.</returns>
		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			// The numeric ID comes from the loader's mapping of the string ID; with no main loader
			// it becomes 0.
			if (NodeName.Equals("TestGroup_ID"))
			{
				String_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				ID = ProjectLoader.MainLoader?.GetTestGroupID(String_ID) ?? 0;
			}
			else if (NodeName.Equals("TestGroup_Ext_ID"))
			{
				Ext_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Context"))
			{
				Context = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Name"))
			{
				Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Usage"))
			{
				TestGroupUsage usage;
				// An unrecognised usage text leaves Usage unchanged rather than resetting it.
				if (TestGroupUsageClass.TryParseDiagMLString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out usage))
					Usage = usage;
			}
			else if (NodeName.Equals("Parent_TestGroup_ID"))
			{
				// The parent is stored only as its numeric ID, resolved through the main loader,
				// or 0 without one.
				Parent_ID = ProjectLoader.MainLoader?.GetTestGroupID(reader.ReadTextNodeValue(NodeName) ?? string.Empty) ?? 0;
			}
			else if (NodeName.Equals("Description"))
			{
				Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("TestGroup_Attribute"))
			{
				Attributes.Add(reader.ReadClassData<Attr>(NodeName));
			}
			else if (NodeName.Equals("Prerequisites"))
			{
				// Replaces the whole prerequisites object instead of filling the existing one.
				Prerequisites = reader.ReadClassData<PrerequisiteType>(NodeName)!;
			}
			else
			{
				// Returning false hands unknown tags back to the caller's generic handling.
				return false;
			}

			return true;
		}

		#endregion
	}

	/// <summary>
	/// A collection of test groups
	/// </summary>
	public class TestGroupCollection : IEnumerable<TestGroup>, IDSISerializer, IDSIEmbeddedSerializer
	{
		/// <summary>
		/// The file version for this serializable object
		/// </summary>
		private static readonly short FILEVER = 100;

		private static readonly short EmbeddedFILEVER = 100;

		/// <summary>
		/// Gets or sets the
		/// number of elements that the <see cref="T:TestGroupCollection"/>
		/// can contain.
		/// </summary>
		/// <value></value>
		/// <returns>The number of elements that the <see cref="T:TestGroupCollection"/>
		/// can contain.</returns>
		public int Capacity
		{
			get
			{
				return _list.Capacity;
			}
			set
			{
				_list.Capacity = value;
			}
		}

		/// <summary>
		/// Gets the number of test groups in the collection
		/// </summary>
		public int Count
		{
			get
			{
				return _list.Count;
			}
		}

		private readonly List<TestGroup> _list = new List<TestGroup>();


		/// <summary>
		/// Initializes a new instance of the
		/// TestGroupCollection
		/// </summary>
		public TestGroupCollection()
		{
		}

		/// <summary>
		/// Adds a <see cref="TestGroup"/> object to the collection
		/// </summary>
		/// <param name="testGroup">The <see cref="TestGroup"/> object to add</param>
		public void Add(TestGroup testGroup)
		{
			// Keeps the list sorted by ID so FindByID can binary-search; a group whose ID is
			// already present is dropped without notice.
			int count = this._list.Count;
			if (count == 0)
			{
				this._list.Add(testGroup);
			}
			else
			{
				int lo = 0;
				int hi = count;
				while (lo < hi)
				{
					// Lower-bound search: lo ends at the first element whose ID is not less than
					// the new one.
					int i = lo + (hi - lo) / 2;
					if (this._list[i].ID < testGroup.ID)
					{
						lo = i + 1;
					}
					else
					{
						hi = i;
					}
				}
				// lo equal to count means every ID is smaller, so the group goes at the end.
				if (lo >= count || this._list[lo].ID != testGroup.ID)
				{
					if (lo >= count)
					{
						this._list.Add(testGroup);
					}
					else
					{
						this._list.Insert(lo, testGroup);
					}
				}
			}
		}


		/// <summary>
		/// Returns the TestGroup with the specified ID.
		/// If a TestGroup with such an ID doesn't exist, this method returns null
		/// </summary>
		/// <param name="ID">The test group's ID</param>
		/// <returns><see cref="TestGroup"/></returns>
		public TestGroup? FindByID(int ID)
		{
			// Correct only while the list is sorted by ID; after SortByName this lookup may miss
			// groups that exist.
			int lo = 0;
			int mid;
			int count = this._list.Count;
			int hi = count;
			while (lo < hi)
			{
				mid = lo + (hi - lo) / 2;
				if (this._list[mid].ID < ID)
				{
					lo = mid + 1;
				}
				else
				{
					hi = mid;
				}
			}
			if (lo < count && this._list[lo].ID == ID)
			{
				return this._list[lo];
			}
			return null;
		}


		/// <summary>
		/// Returns the TestGroup within the specified index within the collection
		/// </summary>
		/// <value>The test group with the specified index</value>
		/// <returns><see cref="TestGroup"/></returns>
		public TestGroup this[int index]
		{
			get
			{
				return this._list[index];
			}
		}


		/// <summary>
		/// Returns the generic IEnumerator
		/// </summary>
		public IEnumerator<TestGroup> GetEnumerator()
		{
			return ((IEnumerable<TestGroup>)this._list).GetEnumerator();
		}

		/// <summary>
		/// Returns the generic IEnumerator
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<TestGroup>)this._list).GetEnumerator();
		}

		/// <summary>
		/// Reads data from the <see cref="ProjectReader"/>
		/// </summary>
		/// <param name="reader">The <see cref="ProjectReader"/> to read from</param>
		internal void ReadData(ProjectReader reader)
		{
			reader.ReadList<TestGroup>(this._list);
		}

		/// <summary>
		/// Writes data to the <see cref="ProjectWriter"/>
		/// </summary>
		/// <param name="writer">The <see cref="ProjectWriter"/> to write to</param>
		internal int WriteData(ProjectWriter writer)
		{
			return writer.WriteList(_list);
		}


		/// <summary>
		/// Sorts the test group collection by the test group ID
		/// </summary>
		public void Sort()
		{
			// Restores the ID order that Add and FindByID depend on.
			this._list.Sort(new Comparison<TestGroup>(CompareByID));
		}

		/// <summary>
		/// Sorts the test group collection by the test group name
		/// </summary>
		public void SortByName()
		{
			// Breaks the ID order; call Sort before using Add or FindByID again.
			this._list.Sort(new Comparison<TestGroup>(CompareGroupsByName));
		}

		/// <summary>
		/// Returns an integer indicating whether one <see cref="TestGroup"/>
		/// has a lower ID than another <see cref="TestGroup"/>
		/// </summary>
		/// <param name="g1">The first test group</param>
		/// <param name="g2">The second test group</param>
		/// <returns>An 32-bit signed integer...</returns>
		private int CompareByID(TestGroup g1, TestGroup g2)
		{
			return g1.ID.CompareTo(g2.ID);
		}

		/// <summary>
		/// Partially compares the names of the two test groups
		/// </summary>
		/// <param name="g1">The first test group</param>
		/// <param name="g2">The second test group</param>
		/// <returns>An 32-bit signed integer...</returns>
		private int CompareGroupsByName(TestGroup g1, TestGroup g2)
		{
			return EVRALIX.Utility.StringUtil.PartialCompare(g1.Name, g2.Name);
		}


		/// <summary>
		/// Reads data from the <see cref="BinaryReader"/>
		/// </summary>
		/// <param name="reader">The <see cref="BinaryReader"/> to read from</param>
		public void Read(ProjectReader reader)
		{
			short DataFileVersion = reader.ReadInt16();
			// Each group is read as a full object; null results are skipped, so Count can end
			// below GroupCount.
			int GroupCount = reader.ReadInt32();
			for (int i = 0; i < GroupCount; i++)
			{
				TestGroup? group = reader.ReadObject<TestGroup>();
				if (group != null)
					this._list.Add(group);
			}
			// Plain Add is used while reading, so duplicate IDs are kept; the final sort restores
			// ID order for lookups.
			this._list.Sort(new Comparison<TestGroup>((TestGroup to1, TestGroup to2)
				=> to1.ID.CompareTo(to2.ID)));
		}

		/// <summary>
		/// Writes data to the <see cref="BinaryWriter"/>
		/// </summary>
		/// <param name="writer">The <see cref="BinaryWriter"/> to write to</param>
		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			int count = this._list.Count;
			writer.Write(count);
			// Header is 2 bytes of version plus 4 of count before the groups.
			int nBytes = sizeof(short) + sizeof(int);
			int i = 0;
			while (i < count)
			{
				nBytes += writer.WriteObject(_list[i]);
				i++;
			}
			return nBytes;
		}

		public void ReadEmbeddedFormat(ProjectReader reader)
		{
			short DataFileVersion = reader.ReadInt16();
			int GroupCount = reader.ReadInt32();
			for (int i = 0; i < GroupCount; i++)
			{
				// Same pattern as Read but with the embedded group layout; nulls are skipped and
				// the list is sorted afterwards.
				TestGroup? group = reader.ReadEmbeddedObject<TestGroup>();
				if (group != null)
					this._list.Add(group);
			}
			this._list.Sort(new Comparison<TestGroup>((TestGroup to1, TestGroup to2)
				=> to1.ID.CompareTo(to2.ID)));
		}

		public int WriteEmbeddedFormat(ProjectWriter writer)
		{
			writer.Write(EmbeddedFILEVER);
			int count = this._list.Count;
			writer.Write(count);
			int nBytes = sizeof(short) + sizeof(int);
			for (int i = 0; i < count; i++)
				nBytes += writer.WriteEmbeddedObject(_list[i]);

			return nBytes;
		}


	}
}
