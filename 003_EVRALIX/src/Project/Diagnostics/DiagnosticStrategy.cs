/*
 * Holds a diagnostic strategy and its procedures, which can be loaded from a binary project stream
 * through Read or from XML through the MlReader callbacks, and written back to binary with Write.
 * Both load paths end in PostRead, which sorts procedures into primary and secondary lists and
 * links each procedure-execution step to its target procedure by ID. The XML path depends on the
 * shared DiagStratIDs.StratIDs table, which is set when the Name node is read and cleared after
 * post-processing, so Name must come before StartDiagnosticProcedure_ID and DiagnosticProcedure
 * nodes.
 */
using EVRALIX.Project.Exceptions;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Types;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project.Diagnostics
{
	public class DiagnosticStrategy : IDSISerializer, IXmlReader, IXmlReaderPreProcess, IXmlReaderPostProcessing, IDisposable
	{
		private readonly DiagnosticProcedureCollection procedures = new DiagnosticProcedureCollection();

		/// <summary>
		/// Filled only by PostRead from procedures according to each procedure's Level; Write does
		/// not store it.
		/// </summary>
		private readonly DiagnosticProcedureCollection primaryProcedures = new DiagnosticProcedureCollection();

		private readonly DiagnosticProcedureCollection secondaryProcedures = new DiagnosticProcedureCollection();

		private ProjectData? design;

		/// <summary>
		/// Represents the file version code of a <see cref="T:EVRALIX.Project.Diagnostics.DiagnosticStrategy"/>
		/// </summary>
		private static readonly short FILEVER = 101;

		public int ID { get; set; }

		public string Name { get; set; } = string.Empty;


		public string Description { get; set; } = string.Empty;


		public DiagMLVersion Version { get; set; }

		public int StartDiagnosticProcedure_ID { get; set; }

		/// <summary>
		/// Retrieves the collection of diagnostic procedures of the strategy.
		/// </summary>
		public DiagnosticProcedureCollection DiagnosticProcedures => procedures;

		public DiagnosticProcedureCollection PrimaryProcedures => primaryProcedures;

		public DiagnosticProcedureCollection SecondaryProcedures => secondaryProcedures;

		public ProjectData? Design => design;

		public DiagnosticProcedure? StartDiagnosticProcedure => FindProcedureByID(StartDiagnosticProcedure_ID);

		public bool IsMultipleProcedures => primaryProcedures.Count > 1;

		public bool IsMultilevel { get; private set; }

		public DiagnosticStrategy()
		{
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				procedures.Dispose();
			}
		}

		public void Read(ProjectReader reader)
		{
			// Streams below version 101 hold procedures as a plain list. Write always emits
			// FILEVER, so saved data uses the newer collection format.
			short version = reader.ReadInt16();
			design = reader.PrimeContext as ProjectData;
			Name = reader.ReadString();
			Description = reader.ReadString();
			Version = reader.ReadObject<DiagMLVersion>();
			StartDiagnosticProcedure_ID = reader.ReadInt32();
			if (version >= 101)
			{
				procedures.Read(reader);
			}
			else
			{
				foreach (DiagnosticProcedure item in reader.ReadList<DiagnosticProcedure>() ?? new List<DiagnosticProcedure>())
				{
					procedures.Add(item);
				}
			}
			if (procedures != null)
			{
				int i = 0;
				for (int count = procedures.Count; i < count; i++)
				{
					// Gives each procedure a back-reference to this strategy.
					procedures[i].ParentStrategy = this;
				}
			}
			PostRead();
		}

		public int Write(ProjectWriter writer)
		{
			writer.Write(FILEVER);
			int byteCount = writer.WriteString(Name);
			byteCount += writer.WriteString(Description);
			byteCount += writer.WriteObject(Version);
			writer.Write(StartDiagnosticProcedure_ID);
			byteCount += procedures.Write(writer);
			// The 6 covers the 2-byte version short and the 4-byte start ID, whose writes return
			// no count; with 20 bytes from strings and version plus 30 from procedures, this
			// returns 56.
			return 6 + byteCount;
		}

		private void PostRead()
		{
			foreach (DiagnosticProcedure procedure in procedures)
			{
				if (procedure.Level == ProcedureLevel.Primary)
				{
					primaryProcedures.Add(procedure);
				}
				else
				{
					secondaryProcedures.Add(procedure);
					// Set when any procedure is not Primary and never reset.
					IsMultilevel = true;
				}
				foreach (AbstractStep procedureStep in procedure.ProcedureSteps)
				{
					if (procedureStep.Execution is DiagnosticProcedureExecution diagnosticProcedureExecution)
					{
						// Searches the full collection, so a step may target a primary or
						// secondary procedure; running this after all procedures are loaded lets
						// steps refer to procedures that come later.
						diagnosticProcedureExecution.Procedure = procedures.Find(diagnosticProcedureExecution.ID);
					}
				}
			}
		}

		public DiagnosticProcedure? FindProcedureByID(int ID)
		{
			// Scans from the end, so with duplicate IDs the last match is returned; an empty
			// collection or no match gives null.
			int index = DiagnosticProcedures.Count;
			while (--index >= 0)
			{
				if (DiagnosticProcedures[index].ID.Equals(ID))
				{
					return DiagnosticProcedures[index];
				}
			}
			return null;
		}

		public override string ToString()
		{
			// A Name of only whitespace falls back to Description.
			if (Name.Trim().Length > 0)
			{
				return Name;
			}
			return Description;
		}

		void IXmlReaderPreProcess.InitializeReader(MlReader reader)
		{
			// Keeps the enclosing ProjectData, then makes this strategy the parent that child
			// nodes see.
			design = reader.Parent as ProjectData;
			reader.Parent = this;
		}

		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			// The passed NodeName is replaced by the reader's current local name.
			NodeName = reader.LocalName;
			if (NodeName.Equals("Name"))
			{
				Name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				// Looks up the ID table by strategy name; with no main loader it is null, and
				// later ID or procedure nodes throw.
				DiagStratIDs.StratIDs = ProjectLoader.MainLoader?.GetDiagStratIDs(Name);
			}
			else if (NodeName.Equals("Description"))
			{
				Description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if (NodeName.Equals("Version"))
			{
				Version = reader.ReadClassData<DiagMLVersion>(NodeName);
			}
			else if (NodeName.Equals("StartDiagnosticProcedure_ID"))
			{
				if (DiagStratIDs.StratIDs != null)
				{
					StartDiagnosticProcedure_ID = DiagStratIDs.StratIDs.GetDiagProcID(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
				}
				else
				{
					throw new InvalidDiagMLStructureException("DiagnosticStrategy");
				}
			}
			else
			{
				if (!NodeName.Equals("DiagnosticProcedure"))
				{
					return false;
				}
				if (DiagStratIDs.StratIDs != null)
				{
					DiagnosticProcedures.Add(reader.ReadClassData<DiagnosticProcedure>(NodeName));
				}
				else
				{
					throw new InvalidDiagMLStructureException("DiagnosticStrategy");
				}
			}
			return true;
		}

		void IXmlReaderPostProcessing.ReaderPostProcessing(MlReader reader)
		{
			// Parent is cleared before PostProcessing releases the ID table and runs PostRead.
			reader.Parent = null;
			PostProcessing();
		}

		private void PostProcessing()
		{
			DiagStratIDs.StratIDs = null;
			PostRead();
		}
	}
}
