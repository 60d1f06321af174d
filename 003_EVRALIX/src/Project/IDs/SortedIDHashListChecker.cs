using System;
using System.Collections.Generic;
using EVRALIX.Serialization;

namespace EVRALIX.Project.IDs
{
	/// <summary>This utility class is used to check for
	/// unresolved external ID refences</summary>
	public class SortedIDHashListChecker
	{
		/// <summary>
		/// Kept sorted by HashCode, with colliding IDs sharing one IDHashList, in the same way as
		/// SortedIDHashList.
		/// </summary>
		List<IDHashList> _list;

		public SortedIDHashListChecker()
		{
			_list = new List<IDHashList>();
		}

		/// <summary>Adds the object to the list.</summary>
		public void Add(ID id)
		{
			// find the integer Hash Code for string
			int hashCode = id.HashCode;

			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0;
			int cur;
			// Lower-bound search: lo ends at the first bucket whose HashCode is not below
			// hashCode, or at count.
			int count = _list.Count;
			int hi = count;
			while (lo < hi)
			{
				cur = lo + (hi - lo) / 2;
				if (_list[cur].HashCode < hashCode)
					lo = cur+1;
				else
					hi = cur;
			}

			// if element has been found the return the id
			if(lo < count && _list[lo].HashCode == hashCode)
			{
				// An equal hash code does not mean an equal string, so FindID compares DiagML_ID
				// within the bucket.
				_list[lo].IDs.Add(id);
			}
			else if(lo >= count)
				_list.Add(new IDHashList(id));
			else
				_list.Insert(lo, new IDHashList(id));
		}

		/// <summary>Finds the ID for the object with the specified DiagMLID.</summary>
		public ID FindID(string ext_ID)
		{
			// return null for an empty string
			if(string.IsNullOrWhiteSpace(ext_ID))
				return null;


			// find the integer Hash Code for string
			int hashCode = ext_ID.GetHashCode();


			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0;
			// Unlike SortedIDHashList, no integer shortcut applies here; every lookup goes through
			// the hash buckets.
			int cur;
			int count = _list.Count;
			int hi = count;
			while (lo < hi)
			{
				cur = lo + (hi - lo) / 2;
				if (_list[cur].HashCode < hashCode)
					lo = cur+1;
				else
					hi = cur;
			}

			// if element has been found the return the id
			if(lo < count && _list[lo].HashCode == hashCode)
			{
				// there could be more than one item in this list that has the same HashCode, so we
				// need to check them all to find the match
				IDHashList idhl = _list[lo];
				// Scans the whole collision bucket for an exact external ID match.
				foreach(ID idn in idhl.IDs)
					if (idn.DiagML_ID.Equals(ext_ID))
						return idn;
				return null;
			}
			// if none was found then return null
			return null;
		}
	}
}
