/*
 * A subset that holds a list of selection-set combinations and compiles them into a sorted list of
 * root failure IDs. Compile clears that ID list and lets each combination add its IDs for the
 * current root failure type. Contains answers from the compiled list, so it reflects the
 * combinations only as of the last Compile. AddCombination's binary search expects the list to be
 * sorted by each combination's Index. The state round-trips through an XML element and a versioned
 * binary record.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Serialization;
using EVRALIX.Workbench;
using EVRALIX.Xml;

namespace EVRALIX.Project.Subsets
{
	public class CombinationSubset : AbstractSubset, IXmlReaderPreProcess, IDSISerializer, IEnumerable<SelectionSetCombination>
	{
		/// <summary>
		/// Written first in every binary record; Read skips it without checking.
		/// </summary>
		private static readonly short FILEVER = 100;

		private SubsetRootFailureType _rootFailureType;
		/// <summary>
		/// Filled only by Compile. RootFailuresIDs hands out this same instance, so outside changes
		/// to it also change what Contains returns.
		/// </summary>
		private readonly EVRALIX.Collections.SortedIntList _rootFailureIDs = new EVRALIX.Collections.SortedIntList();

		private List<SelectionSetCombination> Combinations { get; set; } = new List<SelectionSetCombination>();

		#region Initialization

		public CombinationSubset()
			: base()
		{
		}

		public CombinationSubset(int id, string name, string description, SubsetRootFailureType rootFailureType)
			: base(id, name, description)
		{
			_rootFailureType = rootFailureType;
		}

		#endregion // Initialization

		#region Public Propertys
		public SubsetRootFailureType RootFailureType
		{
			get
			{
				return _rootFailureType;
			}
			set
			{
				// Assigning the current value returns early and leaves UpdateRequired untouched.
				if (_rootFailureType == value)
				{
					return;
				}

				_rootFailureType = value;
				UpdateRequired = true;
			}
		}

		public EVRALIX.Collections.SortedIntList RootFailuresIDs
		{
			get { return _rootFailureIDs; }
		}

		#endregion // Public Propertys

		#region Compiling

		public void Compile(WorkbenchDiagnostic diagnostic)
		{
			// Clearing first keeps IDs from combinations that have since been removed out of the
			// result.
			_rootFailureIDs.Clear();
			foreach (var combination in Combinations)
			{
				combination.CompileIntoSubset(diagnostic, _rootFailureIDs, _rootFailureType);
			}
		}

		#endregion // Compiling

		#region List Management

		public SelectionSetCombination this[int index]
		{
			get { return Combinations[index]; }
		}

		public void AddCombination(SelectionSetCombination combination, bool notify)
		{
			// Binary search to find the insertion point for the combination.
			// performance = O(log n) + O(cn)

			// Search for insert point
			int indexL = 0, indexM;
			// index keeps the original count, so the checks below can tell an append from an
			// insert.
			int indexR = Combinations.Count, index = indexR;
			int combinationIndex = combination.Index;
			while (indexL < indexR)		// O(log n)
			{
				indexM = indexL + (indexR - indexL) / 2;
				if (Combinations[indexM].Index < combinationIndex)
					indexL = indexM + 1;
				else
					indexR = indexM;
			}

			// indexL is the first position whose Index is not less than the new one. For Indices
			// 0,1,2 and a new Index 1, indexL is 1 and matches, so the new combination goes in at
			// 1 and renumbering gives 0,1,2,3. For a new Index 5, indexL is 3, so it is appended
			// and keeps Index 5, because only a collision triggers renumbering.
			if ((indexL < index) && (Combinations[indexL].Index == combinationIndex))
			{
				// found entry at indexL, insert before it
				Combinations.Insert(indexL, combination);

				// need to correct the index of all combinations
				for (int i = 0, imax = Combinations.Count; i < imax; i++)   // O(n)
				{
					Combinations[i].Index = i;
				}
			}
			else if (indexL >= index)
			{
				// Entry should be added at the end of the list
				Combinations.Add(combination);
			}
			else
			{
				// Must insert the entry
				Combinations.Insert(indexL, combination);
			}

			// With notify false, callers can make several changes without raising UpdateRequired
			// or the event each time.
			if (notify)
			{
				UpdateRequired = true;
				OnCollectionChanged(EventArgs.Empty);
			}
		}

		public void RemoveCombination(SelectionSetCombination combination, bool notify)
		{
			int index = Combinations.Count;
			// Scans from the end and compares references, so only one matching entry is removed.
			// If there is no match, nothing changes and no event is raised.
			while (--index >= 0)
			{
				if (Combinations[index] == combination)
				{
					Combinations.RemoveAt(index);

					// need to correct the index of all combinations
					for (int i = 0, imax = Combinations.Count; i < imax; i++)
					{
						Combinations[i].Index = i;
					}

					if (notify)
					{
						UpdateRequired = true;
						OnCollectionChanged(EventArgs.Empty);
					}

					break;
				}
			}
		}

		/// <summary>
		/// Looks only at the compiled IDs, so it returns false for every ID until Compile has run.
		/// </summary>
		public bool Contains(int rootFailureID)
		{
			return _rootFailureIDs.Contains(rootFailureID);
		}

		public int Count
		{
			get { return Combinations.Count; }
		}
		#endregion // List Management

		#region XML Serialization

		public override void InitializeReader(MlReader reader)
		{
			ID = reader.ReadAttributeIntValue("ID");
			Name = reader.ReadAttributeTextValue("Name");
		}

		public override bool Import(MlReader reader, string NodeName)
		{
			if (NodeName.Equals("Description"))
			{
				_description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("FailureType"))
			{
				// If the text does not parse, the type set earlier is kept.
				if (SubsetRootFailureTypeClass.TryParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty, out SubsetRootFailureType rootFailureType))
				{
					_rootFailureType = rootFailureType;
				}
			}
			else if (NodeName.Equals("Combination"))
			{
				SelectionSetCombination combination = reader.ReadClassData<SelectionSetCombination>(NodeName);
				if (combination != null)
				{
					// Appended in file order, without sorting or renumbering Index.
					Combinations.Add(combination);
				}
			}
			else
			{
				return false;
			}
			return true;
		}

		public override void WriteXml(System.Xml.XmlWriter writer)
		{
			writer.WriteStartElement("CombinationSubset");
			writer.WriteAttributeString("ID", _id.ToString());
			writer.WriteAttributeString("Name", _name);

			// A blank description is not written, so on import _description keeps whatever value
			// it already had.
			if (!string.IsNullOrWhiteSpace(_description))
			{
				writer.WriteElementString("Description", _description);
			}

			writer.WriteElementString("FailureType", _rootFailureType.ToXmlString());

			foreach (var combination in Combinations)
			{
				combination.WriteXml(writer);
			}

			writer.WriteEndElement();
		}
		#endregion // XML Serialization

		#region Binary Serialization

		public override void Read(ProjectReader reader)
		{
			// read version number but ignore it now
			reader.ReadInt16();
			_id = reader.ReadInt32();
			_name = reader.ReadString();
			_description = reader.ReadString();
			// Stored as a single byte and cast back without a range check.
			_rootFailureType = (SubsetRootFailureType)reader.ReadByte();
			int combinationCount = reader.ReadInt32();
			for (int i = 0; i < combinationCount; i++)
			{
				SelectionSetCombination combination = reader.ReadObject<SelectionSetCombination>();
				if (combination != null)
				{
					Combinations.Add(combination);
				}
			}
		}

		public override int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			writer.Write(_id);
			int byteCount = writer.WriteString(_name);
			byteCount += writer.WriteString(_description);
			writer.Write((byte)_rootFailureType);
			int combinationCount = Combinations.Count;
			writer.Write(combinationCount);
			for (int i = 0; i < combinationCount; i++)
			{
				byteCount += writer.WriteObject(Combinations[i]);
			}
			// Adds the fixed fields that are not counted above: 2 bytes for the version short, 4
			// for the ID, 1 for the type byte and 4 for the combination count.
			byteCount += 11;

			return byteCount;
		}
		#endregion // Binary Serialization

		#region IEnumerable Interface

		public IEnumerator<SelectionSetCombination> GetEnumerator()
		{
			return Combinations.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return Combinations.GetEnumerator();
		}
		#endregion
	}
}
