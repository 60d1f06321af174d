/*
 * Ordered list of instruction steps with a dirty flag that Insert, Remove, RemoveAt and Add
 * (unless notify is false) raise, as does any held step reporting an edit. Each step is subscribed
 * to on entry and unsubscribed on removal, so step edits flow up to UpdateStateChanged, which
 * AbstractInstructions listens to. Binary and XML output delegate to each step in list order.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.Instructions
{
	public sealed class InstructionStepCollection : IDSISerializer, IEnumerable<InstructionStep>, IDisposable
	{
		private static readonly short FILEVER = 100;
		#region Update
		#region Event for child changed
		private void OnUpdateStateChanged( EventArgs e )
		{
			UpdateStateChanged?.Invoke( this, e );
		}
		#endregion
		#region Event for collection changed
		private void OnCollectionChanged( EventArgs e )
		{
			CollectionChanged?.Invoke( this, e );
		}
		#endregion
		bool updateRequired;
		public event EventHandler? UpdateStateChanged;
		public event EventHandler? CollectionChanged;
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
		/// Clears this flag and each step's flag, back to front, without raising any event.
		/// </summary>
		public void ResetUpdateRequired( )
		{
			updateRequired = false;
			int i = steps.Count;
			while( --i >= 0 ) {
				steps[i].ResetUpdateRequired( );
			}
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
				if( CollectionChanged != null )
					foreach( EventHandler eh in CollectionChanged.GetInvocationList( ).Cast<EventHandler>( ) )
						CollectionChanged -= eh;
				foreach( var item in steps ) {
					item.Dispose( );
				}
			}
		}
		#endregion
		#region Indices
		public InstructionStep this[ int index ]
		{
			get
			{
				return steps[index];
			}
		}
		#endregion
		#region XML
		/// <summary>
		/// Subscribes to the step and appends it directly, so unlike Add it raises neither
		/// CollectionChanged nor UpdateRequired.
		/// </summary>
		public void AddFromXml( MlReader reader, string NodeName )
		{
			InstructionStep item = reader.ReadClassData<InstructionStep>( NodeName );
			item.UpdateStateChanged += new EventHandler( this.InstructionStep_UpdateStateChanged );
			steps.Add( item );
		}
		#endregion
		#region Event Handlers

		/// <summary>
		/// Only a step whose flag is now true raises this flag; a step going back to false leaves
		/// the collection dirty.
		/// </summary>
		private void InstructionStep_UpdateStateChanged( object? sender, EventArgs e )
		{
			if( sender is InstructionStep step ) {
				if( step.UpdateRequired )
					UpdateRequired = true;
			}

		}
		#endregion
		#region Write Xml
		public void WriteXml( XmlWriter writer )
		{
			int count = steps.Count;
			for( int i = 0; i < count; i++ ) {
				steps[i].WriteXml( writer );
			}
		}
		#endregion
		#region File Reading/Writing
		/// <summary>
		/// Reads and ignores the version, then the list of steps. Each step is subscribed to before
		/// being appended after any steps already held; a null list adds nothing. No event is
		/// raised and the flag is left as it was.
		/// </summary>
		public void Read( ProjectReader reader )
		{
			reader.ReadInt16( );
			var tempsteps =reader.ReadList<InstructionStep>( );
			if( tempsteps is not null ) {
				foreach( var item in tempsteps ) {
					item.UpdateStateChanged += new EventHandler( this.InstructionStep_UpdateStateChanged );
				}
				steps.AddRange( tempsteps );
			}

		}

		/// <summary>
		/// Returns the version size plus the size WriteList reports for the steps; the order must
		/// match Read.
		/// </summary>
		public int Write( ProjectWriter writer )
		{
			int localSize = 0;
			writer.Write( FILEVER );
			localSize = writer.WriteList( steps );
			return FILEVER.GetSize( ) + localSize;
		}
		#endregion
		readonly List<InstructionStep> steps = new List<InstructionStep>( );
		#region List Methods
		public int Capacity
		{
			get
			{
				return steps.Capacity;
			}
			set
			{
				steps.Capacity = value;
			}
		}
		public int Count
		{
			get
			{
				return steps.Count;
			}
		}
		public void Add( InstructionStep InstructionStep ) => Add( InstructionStep, true );
		/// <summary>
		/// notify false still raises CollectionChanged but leaves the flag unchanged.
		/// </summary>
		public void Add( InstructionStep InstructionStep, bool notify )
		{
			steps.Add( InstructionStep );
			InstructionStep.UpdateStateChanged += new EventHandler( this.InstructionStep_UpdateStateChanged );
			OnCollectionChanged( System.EventArgs.Empty );
			if( notify )
				UpdateRequired = true;
		}
		/// <summary>
		/// Raises the events and sets the flag even when the step was not in the list and result is
		/// false.
		/// </summary>
		public bool Remove( InstructionStep InstructionStep )
		{
			bool result = steps.Remove( InstructionStep );
			InstructionStep.UpdateStateChanged -= new EventHandler( this.InstructionStep_UpdateStateChanged );
			OnCollectionChanged( System.EventArgs.Empty );
			UpdateRequired = true;
			return result;
		}
		public void RemoveAt( int index )
		{
			var item = steps[index];
			steps.RemoveAt( index );
			item.UpdateStateChanged -= new EventHandler( this.InstructionStep_UpdateStateChanged );
			OnCollectionChanged( System.EventArgs.Empty );
			UpdateRequired = true;
		}
		/// <summary>
		/// Searches from the end, so with duplicate Step_ID values the later step wins; null if
		/// none matches.
		/// </summary>
		public InstructionStep? FindInstructionStepByID( int ID )
		{
			int i = steps.Count;
			while( --i >= 0 ) {
				if( steps[i].Step_ID == ID ) return steps[i];
			}
			return null;
		}
		public int IndexOf( InstructionStep InstructionStep )
		{
			return steps.IndexOf( InstructionStep );
		}
		/// <summary>
		/// index may equal Count to append; a larger one throws, as with List.Insert.
		/// </summary>
		public void Insert( int index, InstructionStep InstructionStep )
		{
			steps.Insert( index, InstructionStep );
			InstructionStep.UpdateStateChanged += new EventHandler( this.InstructionStep_UpdateStateChanged );
			OnCollectionChanged( System.EventArgs.Empty );
			UpdateRequired = true;
		}
		public IEnumerator<InstructionStep> GetEnumerator( )
		{
			return steps.GetEnumerator( );
		}

		IEnumerator IEnumerable.GetEnumerator( )
		{
			return steps.GetEnumerator( );
		}
		#endregion
	}
}
