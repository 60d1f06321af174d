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
	public class SortedSecondaryIDObjectReference<T1, T2> : IEnumerable<SecondaryIDObjectReference<T1, T2>> where T1: class, IID, IDSISerializer, new() where T2 : class, new()
	{
		/// <summary>
		/// Contructor.
		/// </summary>
		public SortedSecondaryIDObjectReference()
		{
		}

		/// <summary>
		/// Add a reference to the list. This function will find the object if it already exists.
		/// It also requires the integer id's of the references for matching inverse references.
		/// </summary>
		public void AddReference(int ID, int id1, int id2, T1 reference1, T2 reference2)
		{
			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0, mid;
			// Kept sorted by ID with one entry per ID; later references for that ID are merged
			// into the existing entry.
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
				// id1 and id2 travel with the references so the entry can match inverse references
				// later.
				_list[lo].References.AddReference(id1, id2, reference1, reference2);
			}
			else if(lo >= _list.Count)
				_list.Add(new SecondaryIDObjectReference<T1, T2>(ID, id1, id2, reference1, reference2));
			else
				_list.Insert(lo, new SecondaryIDObjectReference<T1, T2>(ID, id1, id2, reference1, reference2));
		}

		/// <summary>
		/// Finds the IDObjectReferear object with the specified ID.
		/// </summary>
		public SecondaryIDObjectReference<T1, T2> Find(int ID)
		{
			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0, mid;
			// Lower-bound search by integer ID; the equality test below decides whether it is a
			// hit.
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
		public IEnumerator<SecondaryIDObjectReference<T1, T2>> GetEnumerator() {return _list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _list.GetEnumerator(); }
		#endregion
		/// <summary>
		/// Enumeration returns the entries in ascending ID order.
		/// </summary>
		readonly List<SecondaryIDObjectReference<T1, T2>> _list = new List<SecondaryIDObjectReference<T1, T2>>();
	}
}
