/*
 * One instruction step: an ID, a step number string, detail text, attached media files and
 * redlines. Edits to its fields or to either child collection raise UpdateRequired, and the flag
 * raises UpdateStateChanged when it flips, which the owning step collection listens to. The step
 * converts to and from the binary project format and an InstructionStep XML element.
 */
using EVRALIX.Project.Media;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.Instructions
{
	public sealed class InstructionStep : IDSISerializer, IXmlReader, IDisposable
	{
		static readonly short FILEVER = 100;
		#region Update
		#region Event for child changed
		private void OnUpdateStateChanged( EventArgs e )
		{
			UpdateStateChanged?.Invoke( this, e );
		}
		#endregion
		private int stepID;
		public int Step_ID
		{
			get
			{
				return stepID;
			}
			set
			{
				if( stepID != value ) {
					stepID = value;
					UpdateRequired = true;
				}
			}
		}
		private string stepNumber = string.Empty;
		public string Step_Number
		{
			get
			{
				return stepNumber;
			}
			set
			{
				if( stepNumber != value ) {
					stepNumber = value;
					UpdateRequired = true;
				}
			}
		}
		private string stepDetail = string.Empty;
		public string Step_Detail
		{
			get
			{
				return stepDetail;
			}
			set
			{
				if( stepDetail != value ) {
					stepDetail = value;
					UpdateRequired = true;
				}
			}
		}

		/// <summary>
		/// Both child collections are created once; the constructor and Read attach handlers to
		/// these same instances.
		/// </summary>
		public MediumCollection MediaFiles { get; private set; } = new MediumCollection( );

		public RedlineCollection Redlines { get; private set; } = new RedlineCollection( );

		bool updateRequired;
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
		/// Clears only this step's flag, through the field, so no event is raised.
		/// </summary>
		public void ResetUpdateRequired( )
		{
			updateRequired = false;
		}
		#endregion
		#region Constructors
		public InstructionStep( )
		{
			// Wired at construction so edits in either child collection mark the step as edited.
			MediaFiles.UpdateStateChanged += new EventHandler( this.List_UpdateStateChanged );
			MediaFiles.CollectionChanged += new EventHandler( this.MediaFiles_CollectionChanged );
			Redlines.UpdateStateChanged += new EventHandler( this.List_UpdateStateChanged );
		}
		#endregion
		#region IDisposable: If any disposable instances are added to the class, they need to be added to the Dispose(bool) method.
		public void Dispose( )
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		public void Dispose( bool disposing )
		{
			if( disposing ) {
				if( UpdateStateChanged != null )
					foreach( EventHandler eh in UpdateStateChanged.GetInvocationList( ).Cast<EventHandler>( ) )
						UpdateStateChanged -= eh;
				MediaFiles.Dispose( );
				Redlines.Dispose( );
			}
		}
		#endregion
		#region File Reading/Writing
		/// <summary>
		/// Field order must match Write: version (read and ignored), ID, number, detail, media,
		/// redlines. Fields are set directly and the flag is cleared at the end through the field,
		/// so a freshly read step is not dirty and no event is raised.
		/// </summary>
		public void Read( ProjectReader reader )
		{
			_ = reader.ReadInt16( );
			stepID = reader.ReadInt32( );
			stepNumber = reader.ReadString( );
			stepDetail = reader.ReadString( );
			reader.ReadClassData<MediumCollection>( MediaFiles );
			MediaFiles.UpdateStateChanged += new EventHandler( this.List_UpdateStateChanged );
			MediaFiles.CollectionChanged += new EventHandler( this.MediaFiles_CollectionChanged );
			reader.ReadClassData<RedlineCollection>( Redlines );
			Redlines.UpdateStateChanged += new EventHandler( this.List_UpdateStateChanged );
			updateRequired = false;
		}
		/// <summary>
		/// Shared by both child collections; it marks the step edited on any notice, without
		/// checking the sender's own flag.
		/// </summary>
		private void List_UpdateStateChanged( object? sender, EventArgs e )
		{
			this.UpdateRequired = true;
		}
		private void MediaFiles_CollectionChanged( object? sender, EventArgs e )
		{

		}
		/// <summary>
		/// Returns the record's byte count: version and ID sizes plus what each string and
		/// collection reports.
		/// </summary>
		public int Write( ProjectWriter writer )
		{
			int localSize = 0;
			writer.Write( FILEVER );
			writer.Write( stepID );
			localSize += writer.WriteString( stepNumber );
			localSize += writer.WriteString( stepDetail );
			localSize += writer.WriteObject( MediaFiles );
			localSize += writer.WriteObject( Redlines );
			return stepID.GetSize( ) + FILEVER.GetSize( ) + localSize;
		}
		#endregion
		/// <summary>
		/// For example, a Step_Number of 3a gives Step 3a.
		/// </summary>
		public override string ToString()
		{
			return "Step " + Step_Number;
		}
		#region XML IO
		/// <summary>
		/// Explicit implementation, so it is reached only through IXmlReader. Returns false for
		/// unknown element names so the caller can handle them; values go through the setters, so
		/// importing marks the step edited, and missing text becomes an empty string.
		/// </summary>
		bool IXmlReader.Import( MlReader reader, string NodeName )
		{
			if( NodeName.Equals( "Step_ID" ) ) {
				this.Step_ID = reader.ReadIntNodeValue( NodeName );
			} else if( NodeName.Equals( "Step_Number" ) ) {
				this.Step_Number = reader.ReadTextNodeValue( NodeName ) ?? string.Empty;
			} else if( NodeName.Equals( "Step_Detail" ) ) {
				this.Step_Detail = reader.ReadTextNodeValue( NodeName ) ?? string.Empty;
			} else if( NodeName.Equals( "Media" ) ) {
				MediaFiles.AddFromXml( reader, NodeName );
			} else if( NodeName.Equals( "Redline" ) ) {
				Redlines.Add( reader.ReadClassData<Redline>( NodeName ) );
			} else {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Unlike the instruction sets, a step writes its own enclosing element, with media and
		/// redlines nested inside.
		/// </summary>
		public void WriteXml( XmlWriter writer )
		{
			writer.WriteStartElement( "InstructionStep" );
			writer.WriteElementString( "Step_ID", this.stepID.ToString( ) );
			writer.WriteElementString( "Step_Number", this.stepNumber );
			writer.WriteElementString( "Step_Detail", this.stepDetail );
			MediaFiles.WriteXml( writer );
			Redlines.WriteXml( writer );
			writer.WriteEndElement( );
		}
		#endregion
	}
}
