using System;
using System.Collections.Generic;
using EVRALIX.Collections;

namespace EVRALIX.Project.IDs
{
	/// <summary>Groups IIDListObjects by the hash code of their ID lists so that objects
	/// with equivalent ID lists can be found quickly.</summary>
	public class SortedIIDHashList
	{
		/// <summary>
		/// Sorted by the hash of each object's ID list; objects whose lists hash alike share one
		/// IIDHashList.
		/// </summary>
		List<IIDHashList> _list;

		/// <summary>Constructor</summary>
		public SortedIIDHashList()
		{
			_list = new List<IIDHashList>();
		}

		/// <summary>Must be called when project is closed</summary>
		public void Clear() { _list.Clear(); }

		/// <summary>Adds the object to the list.</summary>
		public void Add(IIDListObject iidObject)
		{
			// find the SortedIntList Hash Code
			if(iidObject.IDList.Count == 0) return;
			// Objects with an empty ID list are skipped, so FindEquivalents can never return them.
			int hashCode = iidObject.IDList.GetListHash();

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
				// A matching hash is not proof of equal lists; the bucket's own FindEquivalents
				// does the exact comparison.
				_list[lo].IDObjects.Add(iidObject);
			}
			else if(lo >= _list.Count)
				_list.Add(new IIDHashList(iidObject, hashCode));
			else
				_list.Insert(lo, new IIDHashList(iidObject, hashCode));
		}

		/// <summary>Returns a List of IID_ListObjects that have the same integer array as the
		/// SortedIntList sortedIntList</summary>
		public List<IIDListObject> FindEquivalents(SortedIntList sortedIntList)
		{
			// Hashes with the same GetListHash used by Add, so equal lists land in the same
			// bucket.
			int hashCode = sortedIntList.GetListHash();

			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0, cur;
			int hi = _list.Count;
			while (lo < hi)
			{
				cur = lo + (hi - lo) / 2;
				if (_list[cur].HashCode < hashCode)
					lo = cur+1;
				else
					hi = cur;
			}

			// if element has been found the return the id
			if(lo < _list.Count && _list[lo].HashCode == hashCode)
				return _list[lo].FindEquivalents(sortedIntList);
			// if none was found then return an empty list
			return new List<IIDListObject>();
		}
	}
}
