using System;
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Serialization;

namespace EVRALIX.Project.IDs
{
	/// <summary>
	/// Class to provide sorting for the IDObjectReference class. This class is useful
	/// for storing unresolved references.
	/// </summary>
	public class SortedIDObjectReference<T> : IEnumerable<IDObjectReference<T>> where T: class, IID, IDSISerializer, IDSIEmbeddedSerializer, new()
	{
		/// <summary>
		/// Contructor.
		/// </summary>
		public SortedIDObjectReference()
		{
		}

		/// <summary>
		/// Add a reference to the list. This function will find the object if it already exists.
		/// </summary>
		public void AddReference(int ID, T reference)
		{
			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0, mid;
			// _list is kept sorted by ID with at most one entry per ID; every reference to the
			// same ID is collected in that entry.
			int hi = _list.Count;
			while (lo < hi)
			{
				mid = lo + (hi - lo) / 2;
				if (_list[mid].ID < ID)
					lo = mid+1;
				else
					hi = mid;
			}

			// if element has been found the return the ref
			if(lo < _list.Count && _list[lo].ID == ID)
			{
				// An existing ID gets the reference appended, so duplicate IDs never create a
				// second entry.
				_list[lo].References.Add(reference);
			}
			else if(lo >= _list.Count)
				_list.Add(new IDObjectReference<T>(ID, reference));
			else
				_list.Insert(lo, new IDObjectReference<T>(ID, reference));
		}

		/// <summary>
		/// Finds the IDObjectReferear object with the specified ID.
		/// </summary>
		public IDObjectReference<T> Find(int ID)
		{
			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0, mid;
			// Lower-bound search by integer ID; the equality check below separates a real hit from
			// an insertion point.
			int hi = _list.Count;
			while (lo < hi)
			{
				mid = lo + (hi - lo) / 2;
				if (_list[mid].ID < ID)
					lo = mid+1;
				else
					hi = mid;
			}

			// if element has been found the return the id
			if(lo < _list.Count && _list[lo].ID == ID)
				return _list[lo];
			// return null if no ID exists
			return null;
		}

		#region IEnumerable Implementation
		/// <summary>
		/// Overrides the base IEnumerable GetEnumerator method.  This function iterates through all
		/// the elements of all the subenumerables.
		/// </summary>
		public IEnumerator<IDObjectReference<T>> GetEnumerator() {return _list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
		#endregion
		/// <summary>
		/// Enumeration returns the entries in ascending ID order.
		/// </summary>
		readonly List<IDObjectReference<T>> _list = new List<IDObjectReference<T>>();
	}
}
