using System;
using System.Collections.Generic;
using EVRALIX.Collections;

namespace EVRALIX.Project.IDs
{
	/// <summary>Indexes IID objects by the hash code of their names so that an
	/// object can be found quickly by its name.</summary>
	public class SortedIIDHashNameList<T> where T: IID
	{
		/// <summary>
		/// Sorted by the hash code of Name; objects whose names hash alike share one
		/// IIDHashCollection.
		/// </summary>
		readonly List<IIDHashCollection> _list = new List<IIDHashCollection>();

		/// <summary>Constructor</summary>
		public SortedIIDHashNameList() { }

		/// <summary>Must be called when project is closed</summary>
		public void Clear() { _list.Clear(); }

		/// <summary>Adds the object to the list.</summary>
		public void Add(IID iidObject)
		{
			// find the Hash Code of the name
			int hashCode = iidObject.Name.GetHashCode();

			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0, mid;
			int hi = _list.Count;
			while (lo < hi)
			{
				mid = lo + (hi - lo) / 2;
				if (_list[mid].HashCode < hashCode)
					lo = mid+1;
				else
					hi = mid;
			}

			// if element has been found the return the id
			if(lo < _list.Count && _list[lo].HashCode == hashCode)
			{
				// A shared bucket may hold different names with the same hash; GetIIDObjectByName
				// picks the exact one.
				_list[lo].Add(iidObject);
			}
			else if(lo >= _list.Count)
				_list.Add(new IIDHashCollection(iidObject, hashCode));
			else
				_list.Insert(lo, new IIDHashCollection(iidObject, hashCode));
		}

		/// <summary>Returns the object that has the matching string.</summary>
		public T FindByName(string name)
		{
			// name must not be null, since GetHashCode is called on it directly.
			int hashCode = name.GetHashCode();

			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0, mid;
			int hi = _list.Count;
			while (lo < hi)
			{
				mid = lo + (hi - lo) / 2;
				if (_list[mid].HashCode < hashCode)
					lo = mid+1;
				else
					hi = mid;
			}

			// if element has been found the return the id
			if(lo < _list.Count && _list[lo].HashCode == hashCode)
			{
				var iid = _list[lo].GetIIDObjectByName(name);
				// Casts to T, so the object found must have been added as a T even though Add
				// accepts any IID.
				return iid == null ? default(T) : (T)iid;
			}
			// if none was found then return null
			return default(T);
		}
	}
}
