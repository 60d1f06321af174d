/*
 * Ordered list of instruction sets of mixed subclasses, with a dirty flag that rises when an item
 * is added, removed or inserted, or when any held item reports an edit. Each item added is
 * subscribed to, and each removed one unsubscribed, so item edits flow up to UpdateStateChanged.
 * Binary records carry a type byte per item so Read can recreate the right subclass;
 * CollectionChanged fires on every add, insert or remove.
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
	public sealed class InstructionCollection : IEnumerable<AbstractInstructions>, IDSISerializer, IDisposable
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
		/// Clears this flag and each item's own flag, back to front, without raising
		/// UpdateStateChanged.
		/// </summary>
		public void ResetUpdateRequired( )
		{
			updateRequired = false;
			int i = _list.Count;
			while( --i >= 0 ) {
				_list[i].ResetUpdateRequired( );
			}
		}

		#endregion
		#region IDisposable: If any disposable instances are added to the class, they need to be added to the Dispose(bool) method.
		public void Dispose( )
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		/// <summary>
		/// Removes all subscribers from both events and disposes every held item; the list itself
		/// keeps its references.
		/// </summary>
		public void Dispose( bool disposing )
		{
			if( disposing ) {
				if( UpdateStateChanged != null )
					foreach( EventHandler eh in UpdateStateChanged.GetInvocationList( ).Cast<EventHandler>( ) )
						UpdateStateChanged -= eh;
				if( CollectionChanged != null )
					foreach( EventHandler eh in CollectionChanged.GetInvocationList( ).Cast<EventHandler>( ) )
						CollectionChanged -= eh;
				foreach( var Instruction in _list ) {
					Instruction.Dispose( );
				}
			}
		}
		#endregion
		#region Indices
		public AbstractInstructions this[ int index ]
		{
			get
			{
				return _list[index];
			}
		}
		#endregion
		#region XML
		/// <summary>
		/// Builds a T from the current XML node and adds it with notify false, so loading raises
		/// CollectionChanged but leaves UpdateRequired unchanged.
		/// </summary>
		public void AddFromXml<T>( MlReader reader, string NodeName ) where T : AbstractInstructions, IXmlReader, new()
		{
			AbstractInstructions item = reader.ReadClassData<T>( NodeName );
			Add( item, false );
		}
		#endregion
		#region Event Handlers

		/// <summary>
		/// Only an item whose flag is now true raises this collection's flag; an item switching to
		/// false is ignored, so clearing one child never clears the collection.
		/// </summary>
		private void AbstractInstructions_UpdateStateChanged( object? sender, EventArgs e )
		{
			if( ( sender == null ) || !( sender is AbstractInstructions ) ) return;
			else {
				if( ( sender as AbstractInstructions )?.UpdateRequired == true )
					UpdateRequired = true;
			}

		}
		#endregion
		#region Write Xml
		public void WriteXml( XmlWriter writer )
		{
			int count = _list.Count;
			for( int i = 0; i < count; i++ ) {
				_list[i].WriteXml( writer );
			}
		}
		#endregion
		#region File Reading/Writing
		/// <summary>
		/// Reads the version (ignored), the item count, then for each item a type byte selecting
		/// which subclass to construct and read. Items are appended with notify false, so the load
		/// leaves UpdateRequired as it was.
		/// </summary>
		public void Read( ProjectReader reader )
		{
			AbstractInstructions? instructions = null;
			_ = reader.ReadInt16( );
			int count = reader.ReadInt32( );
			_list.Capacity = count;
			for( int i = 0; i < count; i++ ) {
				switch( ( InstructionType )reader.ReadByte( ) ) {
					case InstructionType.Test:
						instructions = reader.ReadObject<TestInstructions>( );
						break;
					case InstructionType.TestSetup:
						instructions = reader.ReadObject<TestSetup>( );
						break;
					case InstructionType.Remediation:
						instructions = reader.ReadObject<RemediationInstructions>( );
						break;
					case InstructionType.Enclosure:
						instructions = reader.ReadObject<EnclosureInstructions>( );
						break;
				}
				if( instructions != null ) {
					Add( instructions, notify: false );
				}
			}
		}

		/// <summary>
		/// Each item is written as a type byte plus its record, and localSize counts both. Example:
		/// two items whose records report 20 and 30 bytes give localSize 1 + 20 + 1 + 30 = 52, so
		/// the result is the version size plus 4 for the count plus 52.
		/// </summary>
		public int Write( ProjectWriter writer )
		{
			int localSize = 0;
			writer.Write( FILEVER );
			int count = _list.Count;
			writer.Write( count );
			for( int i = 0; i < count; i++ ) {
				writer.Write( ( byte )_list[i].InstructionType );
				localSize++;
				localSize += writer.WriteObject( _list[i] ); 
			}
			return FILEVER.GetSize( ) + 4 /*count integer*/ + localSize;
		}
		#endregion
		private readonly List<AbstractInstructions> _list = new List<AbstractInstructions>( );
		#region List Methods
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
		public int Count
		{
			get
			{
				return _list.Count;
			}
		}
		public void Add( AbstractInstructions AbstractInstructions ) => Add( AbstractInstructions, notify: true );
		/// <summary>
		/// Subscribes to the item before raising CollectionChanged; notify false skips marking the
		/// collection edited, which Read and AddFromXml use.
		/// </summary>
		public void Add( AbstractInstructions AbstractInstructions, bool notify )
		{
			_list.Add( AbstractInstructions );
			AbstractInstructions.UpdateStateChanged += new EventHandler( this.AbstractInstructions_UpdateStateChanged );
			OnCollectionChanged( System.EventArgs.Empty );
			if( notify )
				UpdateRequired = true;
		}
		/// <summary>
		/// The handler is removed with a new delegate of the same target and method, which matches
		/// the one added. Events are raised and the flag set even when the item was not found and
		/// result is false.
		/// </summary>
		public bool Remove( AbstractInstructions AbstractInstructions )
		{
			bool result = _list.Remove( AbstractInstructions );
			AbstractInstructions.UpdateStateChanged -= new EventHandler( this.AbstractInstructions_UpdateStateChanged );
			OnCollectionChanged( System.EventArgs.Empty );
			UpdateRequired = true;
			return result;
		}
		public void RemoveAt( int index )
		{
			var item = _list[index];
			_list.RemoveAt( index );
			item.UpdateStateChanged -= new EventHandler( this.AbstractInstructions_UpdateStateChanged );
			OnCollectionChanged( System.EventArgs.Empty );
			UpdateRequired = true;
		}
		/// <summary>
		/// Searches from the end, so when two items share an ID the later one is returned; null if
		/// none matches.
		/// </summary>
		public AbstractInstructions? FindAbstractInstructionsByID( int ID )
		{
			int i = _list.Count;
			while( --i >= 0 ) {
				if( _list[i].ID == ID ) return _list[i];
			}
			return null;
		}
		public int IndexOf( AbstractInstructions AbstractInstructions )
		{
			return _list.IndexOf( AbstractInstructions );
		}
		public void Insert( int index, AbstractInstructions AbstractInstructions )
		{
			_list.Insert( index, AbstractInstructions );
			AbstractInstructions.UpdateStateChanged += new EventHandler( this.AbstractInstructions_UpdateStateChanged );
			OnCollectionChanged( System.EventArgs.Empty );
			UpdateRequired = true;
		}
		public IEnumerator<AbstractInstructions> GetEnumerator( )
		{
			return _list.GetEnumerator( );
		}

		IEnumerator IEnumerable.GetEnumerator( )
		{
			return _list.GetEnumerator( );
		}
		#endregion
	}
}
