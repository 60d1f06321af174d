/*
 * Stores view details in a list ordered by ascending ID and searched with a lower-bound binary
 * search. Contains and Find by ID depend on that order, and Add and Remove keep it by inserting or
 * removing at the position the search finds, matching objects by reference among equal IDs.
 * NonSortedAdd leaves the order broken until Sort is called, while AddRange sorts after appending.
 */
using EVRALIX.Project.Views;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Collections.SelectedObjects
{
	public class SelectedViewDetailsCollection : IEnumerable<ViewDetails>
	{
		/// <summary>
		/// The list stays ascending by ID, and duplicate IDs are allowed when they belong to
		/// distinct objects.
		/// </summary>
		private readonly List<ViewDetails> _list = new List<ViewDetails>();

		public SelectedViewDetailsCollection()
		{
		}

		public ViewDetails this[int index]
		{
			get
			{
				return _list[index];
			}
		}

		public bool Contains(int ID)
		{
			int index = 0;
			int resultIndex, max = _list.Count;
			int n = max;
			while (index < n)
			{
				resultIndex = index + (n - index) / 2;
				if (_list[resultIndex].ID < ID)
				{
					index = resultIndex + 1;
				}
				else
				{
					n = resultIndex;
				}
			}
			if (index < max && _list[index].ID == ID)
			{
				return true;
			}
			return false;
		}

		public bool Contains(ViewDetails item)
		{
			return Contains(item.ID);
		}

		/// <summary>
		/// Returns the first entry with the ID; with IDs 3, 7, 7 and target 7 the search narrows to
		/// index 1 and returns that entry, and it returns null when the ID is absent.
		/// </summary>
		public ViewDetails Find(int ID)
		{
			int index = 0;
			int resultIndex, max = _list.Count;
			int n = max;
			while (index < n)
			{
				resultIndex = index + (n - index) / 2;
				if (_list[resultIndex].ID < ID)
				{
					index = resultIndex + 1;
				}
				else
				{
					n = resultIndex;
				}
			}
			if (index < max && _list[index].ID == ID)
			{
				return _list[index];
			}
			return null;
		}

		/// <summary>
		/// Ignores the ID order, scanning from the start and returning the first exact Name match,
		/// or null.
		/// </summary>
		public ViewDetails Find(string name)
		{
			for (int i = _list.Count, index = 0; index < i; index++)
			{
				if (_list[index].Name.Equals(name))
				{
					return _list[index];
				}
			}

			return null;
		}

		public int Count
		{
			get
			{
				return _list.Count;
			}
		}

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

		/// <summary>
		/// Add item in sorted way.
		/// </summary>
		public virtual bool Add(ViewDetails item)
		{
			int itemID = item.ID;
			int index = 0;
			int resultIndex, max = _list.Count;
			int n = max;
			while (index < n)
			{
				resultIndex = index + (n - index) / 2;
				if (_list[resultIndex].ID < itemID)
				{
					index = resultIndex + 1;
				}
				else
				{
					n = resultIndex;
				}
			}
			// Every entry with this ID is compared, by reference. A different object
			// with the same ID is still inserted, ahead of the existing ones.
			for (int j = index; j < max && _list[j].ID == itemID; j++)
			{
				if (_list[j] == item)
				{
					return false;
				}
			}

			// An item whose ID is larger than every stored ID ends with index equal to Count and
			// is appended; otherwise it is inserted before the first entry whose ID is not below
			// its own.
			if (index >= max)
			{
				_list.Add(item);
			}
			else
			{
				_list.Insert(index, item);
			}
			return true;
		}

		public virtual void AddRange(IEnumerable<ViewDetails> collection)
		{
			_list.AddRange(collection);
			Sort();
		}

		/// <summary>
		/// There is no ordering step, so Find and Contains by ID may miss items until Sort runs.
		/// </summary>
		public virtual void NonSortedAdd(ViewDetails item)
		{
			_list.Add(item);
		}

		public void Sort()
		{
			_list.Sort((o1, o2) =>
				o1.ID.CompareTo(o2.ID)
			);
		}

		public virtual bool Remove(ViewDetails item)
		{
			int itemID = item.ID;
			int index = 0;
			int resultIndex, max = _list.Count;
			int n = max;
			while (index < n)
			{
				resultIndex = index + (n - index) / 2;
				if (_list[resultIndex].ID < itemID)
				{
					index = resultIndex + 1;
				}
				else
				{
					n = resultIndex;
				}
			}
			// Removes only the identical object among entries with equal IDs.
			for (int j = index; j < max && _list[j].ID == itemID; j++)
			{
				if (_list[j] == item)
				{
					_list.RemoveAt(j);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clears the _List.
		/// </summary>
		public virtual void Clear()
		{
			_list.Clear();
		}

		/// <summary>
		/// Enumerates in list order; changing the collection during enumeration makes the List
		/// enumerator throw.
		/// </summary>
		public IEnumerator<ViewDetails> GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		internal static int CompareIIDByID(ViewDetails obj1, ViewDetails obj2)
		{
			return obj1.ID.CompareTo(obj2.ID);
		}

	}
}
