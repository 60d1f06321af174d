/*
 * Base for instruction sets: an ID, name, description, instruction file path, ordered steps and
 * requirement IDs, with a dirty flag and binary and XML conversion. Setters raise UpdateRequired
 * only on a real change, and the flag raises UpdateStateChanged only when it flips, so
 * InstructionCollection hears one event per transition. Edits inside Steps reach the flag through
 * the handler wired in the constructor.
 */
using EVRALIX.Project.Requirements;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.Instructions
{
	public abstract class AbstractInstructions : IDSISerializer, IXmlReader, IDisposable
	{
		#region Update
		#region Event for child changed
		protected void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}
		#endregion
		protected int id;
		public int ID
		{
			get { return id; }
			set
			{
				// Comparing first keeps re-assigning the same value from marking the object as
				// edited.
				if( id != value ) {
					id = value;
					UpdateRequired = true;
				}
			}
		}
		protected string name = string.Empty;
		public string Name
		{
			get { return name; }
			set
			{
				if( name != value ) {
					name = value;
					UpdateRequired = true;
				}
			}
		}
		protected string description = string.Empty;
		public string Description
		{
			get { return description; }
			set
			{
				if( description != value ) {
					description = value;
					UpdateRequired = true;
				}
			}
		}
		protected string instructionFile = string.Empty;
		public string InstructionFile
		{
			get { return instructionFile; }
			set
			{
				if( instructionFile != value ) {
					instructionFile = value;
					UpdateRequired = true;
				}
			}
		}

		/// <summary>
		/// Created once and never replaced, so the handlers attached in the constructor stay
		/// attached and Read fills this same instance.
		/// </summary>
		public InstructionStepCollection Steps { get; private set; } = new InstructionStepCollection( );

		protected bool updateRequired;
		public event EventHandler? UpdateStateChanged;
		public bool UpdateRequired
		{
			get
			{
				return updateRequired;
			}
			set
			{
				if( updateRequired != value ) {
					updateRequired = value;
					OnUpdateStateChanged( System.EventArgs.Empty );
				}
			}
		}

		/// <summary>
		/// Clears the flag through the field, so no UpdateStateChanged is raised; Steps and their
		/// steps keep their own flags.
		/// </summary>
		public void ResetUpdateRequired( )
		{
			updateRequired = false;
		}
		#endregion
		#region Requirements
		/// <summary>
		/// Used when reading or writing a file. The ID numbers will be the same whether looking at a project or a Dashboard list file
		/// </summary>
		public List<int> RequirementIDs { get; private set; } = new List<int>( );
		/// <summary>
		/// Used during run-time to decouple the implementation of the class from the actual Requirement classes.
		/// </summary>
		public List<Requirement> Requirements { get; private set; } = new List<Requirement>( );
		#endregion
		#region Constructors
		public AbstractInstructions( )
		{
			Steps.CollectionChanged += new EventHandler( this.Steps_CollectionChanged );
			Steps.UpdateStateChanged += new EventHandler( this.Steps_UpdateStateChanged );
		}

		/// <summary>
		/// Any update notice from the step collection marks this object as edited too.
		/// </summary>
		private void Steps_UpdateStateChanged( object? sender, EventArgs e )
		{
			UpdateRequired = true;
		}

		private void Steps_CollectionChanged( object? sender, EventArgs e )
		{

		}
		#endregion
		#region IDisposable: If any disposable instances are added to the class, they need to be added to the Dispose(bool) method.
		public void Dispose( )
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		/// <summary>
		/// Detaches every UpdateStateChanged subscriber so parents stop holding callbacks into this
		/// object, then disposes the steps and each linked Requirement.
		/// </summary>
		public void Dispose( bool disposing )
		{
			if( disposing ) {
				if( UpdateStateChanged != null )
					foreach( EventHandler eh in UpdateStateChanged.GetInvocationList( ).Cast<EventHandler>( ) )
						UpdateStateChanged -= eh;
				Steps.Dispose( );
				foreach( Requirement req in Requirements )
					req.Dispose( );
			}
		}
		#endregion
		#region File Reading/Writing
		private static readonly short FILEVER = 100;
		/// <summary>
		/// Written by InstructionCollection.Write as a tag byte before each record so its Read can
		/// create the matching subclass.
		/// </summary>
		public abstract InstructionType InstructionType { get; }
		/// <summary>
		/// Fills fields directly, not through the setters, so reading leaves UpdateRequired unset.
		/// Order must match Write: version (read and ignored), ID, name, description, instruction
		/// file, steps, requirement count, then that many IDs, which are appended to
		/// RequirementIDs.
		/// </summary>
		public virtual void Read( ProjectReader reader )
		{
			_ = reader.ReadInt16( );//fileVer
			id = reader.ReadInt32( );
			name = reader.ReadString( );
			description = reader.ReadString( );
			instructionFile = reader.ReadString( );
			reader.ReadClassData<InstructionStepCollection>( Steps );
			int count = reader.ReadInt32( );
			RequirementIDs.Capacity = count;
			for( int i = 0; i < count; i++ ) {
				RequirementIDs.Add( reader.ReadInt32( ) );
			}
		}

		/// <summary>
		/// Returns the record's byte count. The count and each requirement ID add four bytes
		/// apiece, so three IDs add 4 + 3 * 4 = 16 bytes to the version, ID, string and step sizes.
		/// </summary>
		public virtual int Write( ProjectWriter writer )
		{
			int localSize = 0;
			writer.Write( FILEVER );
			writer.Write( id );
			localSize += writer.WriteString( name );
			localSize += writer.WriteString( description );
			localSize += writer.WriteString( instructionFile );
			localSize += writer.WriteObject( Steps );
			int count = RequirementIDs.Count;
			writer.Write( count );
			for( int i = 0; i < count; i++ ) {
				writer.Write( RequirementIDs[i] );
			}
			return FILEVER.GetSize( ) + id.GetSize( ) + 4 + ( count * 4 ) + localSize;
		}
		#endregion
		#region ToString
		public override string ToString( )
		{
			return Name;
		}
		#endregion
		#region IXmlReader
		/// <summary>
		/// Handles one child element by name, returning false for names it does not know so the
		/// caller can try them. Values go through the setters, so an import marks the object as
		/// edited; a missing text value becomes an empty string.
		/// </summary>
		public virtual bool Import( MlReader reader, string NodeName )
		{
			if( NodeName.Equals( nameof( Name ) ) ) {
				this.Name = reader.ReadTextNodeValue( NodeName ) ?? string.Empty;
			}else if( NodeName.Equals( nameof( Description ) ) ) {
				this.Description = reader.ReadTextNodeValue( NodeName ) ?? string.Empty;
			} else if( NodeName.Equals( nameof( InstructionFile ) ) ) {
				this.InstructionFile = reader.ReadTextNodeValue( NodeName ) ?? string.Empty;
			} else if( NodeName.Equals( "Step" ) ) {
				Steps.Add( reader.ReadClassData<InstructionStep>( NodeName ) );
			} else if( NodeName.Equals( "Requirement_ID" ) || NodeName.Equals( "RequirementID" ) ) {
				RequirementIDs.Add( reader.ReadIntNodeValue( NodeName ) );
			} else {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Writes child elements only, inside an element the caller opens; no ID element is
		/// written, and requirements use the RequirementID spelling.
		/// </summary>
		public virtual void WriteXml( XmlWriter writer )
		{
			writer.WriteElementString( nameof( Name ), name );
			writer.WriteElementString( nameof( Description ), description );
			writer.WriteElementString( nameof( InstructionFile ), instructionFile );
			Steps.WriteXml( writer );
			int count = RequirementIDs.Count;
			for( int i = 0; i < count; i++ ) {
				writer.WriteElementString( "RequirementID", RequirementIDs[i].ToString( ) );
			}
		}
		#endregion
	}
}
