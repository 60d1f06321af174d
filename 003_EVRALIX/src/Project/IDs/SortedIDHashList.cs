using System;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Project.IDs
{
	/// <summary>Guarantees that every DiagMLID is unique in the project. DiagML objects
	/// have DiagML DiagMLID values which are arbitrary strings and are not necessarily unique across
	/// the project. This class allows the project to assign temporary integer ID's to these objects to
	/// ensure uniqueness and speed up navigation.</summary>
	public class SortedIDHashList : IEnumerable<ID>
	{
		/// <summary>This is the next Temporary ID value the project will assign.</summary>
		public int NextID { get; set; }
		/// <summary>
		/// Kept in ascending HashCode order so the binary searches below can find a bucket; each
		/// IDHashList holds every ID whose hash code matches.
		/// </summary>
		private readonly List<IDHashList> _list = new List<IDHashList>();

		/// <summary>This flag indicates whether all the DiagMLID values can be expressed as integers</summary>
		public bool CanParse {get; set;} = true;

        /// <summary>The number of DiagMLID values that have been checked</summary>
        public int Count { get; set; } = 0;

        /// <summary>Constructor that inits NextID to 0</summary>
        public SortedIDHashList() {}

		/// <summary>Constructor that inits NextID to the specified value</summary>
		public SortedIDHashList(int nextID)
		{
			// Set this past the highest ID already in use so newly assigned temporary IDs do not
			// collide with loaded ones.
			NextID = nextID;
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
            // Lower-bound search: on exit lo is the first bucket whose HashCode is not below
            // hashCode, or count if every bucket is smaller.
            int count = _list.Count;
			int hi = count;
			while (lo < hi)
			{
				// Written as lo + (hi - lo) / 2 rather than (lo + hi) / 2 so the sum cannot
				// overflow int on very large lists.
				cur = lo + (hi - lo) / 2;
				if (_list[cur].HashCode < hashCode)
					lo = cur+1;
				else
					hi = cur;
			}

			// if element has been found the return the id
			if(lo < count && _list[lo].HashCode == hashCode)
			{
				// Strings that share a hash code share one bucket, so a match here is only a
				// candidate until DiagML_ID is compared.
				_list[lo].IDs.Add(id);
			}
			else if(lo >= count)
				_list.Add(new IDHashList(id));
			else
				_list.Insert(lo, new IDHashList(id));
		}

		/// <summary>This method checks whether adding the specified value to
		/// the list will break the CanParse property</summary>
		public void CheckID(string value)
		{
			// A single non-numeric DiagMLID clears CanParse for good, which switches FindorAddID
			// and LocateID to the hash-list path.
			if (!int.TryParse(value, out int val))
				CanParse = false;
			// Counted whether or not the value parsed, so SetCapacity can size the list for every
			// checked ID.
			Count++;
		}

		/// <summary>This method will set the capacity of the _list array if CanParse is false</summary>
		public void SetCapacity()
		{
			// Pre-sizing is only worth it when the hash list will actually be used; with CanParse
			// true the IDs are parsed directly and the list stays empty.
			if(!CanParse)
				_list.Capacity = Count;
		}

		/// <summary>Finds the ID for the object with the specified DiagMLID. If DiagMLID does not yet
		/// exist in the list, this function adds it.</summary>
		public int FindorAddID(string diagMLID, object IDObject = null)
		{
			// return 0 for an empty string
			if (string.IsNullOrWhiteSpace(diagMLID))
				return 0;

			// circumvent the whole process if CanParse is true
			if (CanParse)
			{
				// try and parse the DiagMLID, return the result if successful
				if (int.TryParse(diagMLID, out int id))
					return id;
				// return -1 for invalid DiagMLIDs
				return -1;
			}
			// if not continue with this sorting algorithm

			// find the integer Hash Code for string
			int hashCode = diagMLID.GetHashCode();


			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0, cur;
            // Same lower-bound search as Add; the insertion point it finds keeps the list sorted
            // when a new bucket is added.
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
				// Several DiagMLIDs can share one hash code, so the whole bucket is scanned with
				// an exact string comparison.
				foreach(ID idn in idhl.IDs)
					if (idn.DiagML_ID.Equals(diagMLID))
						return idn.Int_ID;
				// if none was found then create a new ID and add it to the list
				// find the next ID to assign and increment NextID
				int currentID = NextID++;
				// A hash match with no string match is a collision; the new ID goes into the
				// existing bucket instead of a new one.
				ID id = new ID(diagMLID, currentID, hashCode, IDObject);
				idhl.IDs.Add(id);
				return currentID;
			}
			else
			{
				// find the next ID to assign and increment NextID
				int currentID = NextID++;
				// No bucket holds this hash, so one is inserted at lo, which keeps ascending
				// HashCode order. Example: hashes [3, 9] and new hash 5 give lo = 1, so the new
				// bucket lands between them.
				IDHashList newIDHasList = new IDHashList(new ID(diagMLID, currentID, hashCode, IDObject));
				if(lo >= count) _list.Add(newIDHasList);
				else _list.Insert(lo, newIDHasList);
				return currentID;
			}
		}

		/// <summary>Finds the ID for the object with the specified DiagMLID. Returns zero for an empty
		/// DiagMLID and -1 if it doesn't exist.</summary>
		public int LocateID(string diagMLID)
		{
			if(string.IsNullOrWhiteSpace(diagMLID))
				return 0;

			// Must agree with FindorAddID: while CanParse is true, IDs are the parsed integers and
			// the hash list is never consulted.
			if(CanParse)
			{
				if (int.TryParse(diagMLID, out int id))
					return id;
				return -1;
			}

			// find the integer Hash Code for string
			int hashCode = diagMLID.GetHashCode();

			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the C# List to find an element
			int lo = 0;
            int count = _list.Count;
			int hi = count;
			while (lo < hi)
			{
				int cur = lo + (hi - lo) / 2;
				if (_list[cur].HashCode < hashCode)
					lo = cur+1;
				else
					hi = cur;
			}

			// if element has been found the return the id
			if(lo < count && _list[lo].HashCode == hashCode)
			{
				// there could be more than one item in this list that has the same HashCode, so we
				// need to chack them all to find the match
				IDHashList idhl = _list[lo];
				foreach(ID idn in idhl.IDs)
					if (idn.DiagML_ID.Equals(diagMLID))
						return idn.Int_ID;
				// A hash hit with no matching string means the DiagMLID was never added, so this
				// is the same not-found result as a hash miss.
				return -1;
			}
			// return -1 if no HashCode exists
			return -1;
		}

		/// <summary>Finds the ID object for the matching DiagMLID.</summary>
		public ID GetID(string diagMLID)
		{
			// Unlike LocateID, there is no CanParse shortcut, so this only finds IDs that were
			// actually stored in the hash list.
			if(string.IsNullOrWhiteSpace(diagMLID))
				return null;

			// find the integer Hash Code for string
			int hashCode = diagMLID.GetHashCode();

			// binary search of the list array using the search following algorithm, which is a
			// slightly optimized version of the algorithm use in the c# List to find an element
			int lo = 0;
            int count = _list.Count;
            int hi = count;
			while (lo < hi)
			{
				int cur = lo + (hi - lo) / 2;
				if (_list[cur].HashCode < hashCode)
					lo = cur+1;
				else
					hi = cur;
			}

			// if element has been found the return the id
			if(lo < count && _list[lo].HashCode == hashCode)
			{
				// there could be more than one item in this list that has the same HashCode, so we
				// need to chack them all to find the match
				IDHashList idhl = _list[lo];
				foreach(ID idn in idhl.IDs)
					if (idn.DiagML_ID.Equals(diagMLID))
						return idn;
				return null;
			}
			// return null if no HashCode exists
			return null;
		}

		/// <summary>Overrides the base IEnumerable GetEnumerator method. This function iterates
		/// through all the elements of all the subenumerables.</summary>
		public IEnumerator<ID> GetEnumerator() 
		{					
			// Yields IDs in bucket order, which is hash-code order, not DiagMLID or Int_ID order.
			foreach (IDHashList idhl in _list)
				foreach (ID id in idhl.IDs) 
					yield return id; 			
		}
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}
}
