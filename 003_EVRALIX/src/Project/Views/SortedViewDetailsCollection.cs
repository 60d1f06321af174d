using System;
using System.Collections.Generic;

namespace EVRALIX.Project.Views {
	/// <summary>
	/// Event data that carries the object currently selected; the selection is set only by the
	/// constructor.
	/// </summary>
	public class ObjectSelectionArgs : EventArgs {
		public ObjectSelectionArgs(object selection) {
			Selection = selection;
		}

		public object Selection {
			get;
			private set;
		}
	}

	/*
	 * Implements a sorted list (in a SortedSet<ViewDetails> sort of way) ordered
	 * by ID.  Binary search is used both to place new values and to find them by
	 * their IDs, so lookups are O(log n).
	 */
	public class SortedViewDetailsCollection : IEnumerable<ViewDetails> {
		private readonly List<ViewDetails> _list;

		public SortedViewDetailsCollection(int capacity) {
			_list = new List<ViewDetails>(capacity);
		}

		public int Capacity {
			get => _list.Capacity;
			set => _list.Capacity = value;
		}

		public void Add(ViewDetails details) {
			var value = details.ID;
			var lo = 0;
			// Lower-bound search: afterward lo is the first index whose ID is not below value, or
			// count if none is.
			int index, count = _list.Count, hi = count;
			while (lo < hi) {
				index = lo + (hi - lo) / 2;

				if (_list[index].ID < value) {
					lo = index + 1;
				} else {
					hi = index;
				}
			}

			// An equal ID at lo means a duplicate; the new details are dropped and the first entry
			// is kept.
			if (lo < count && _list[lo].ID == value) {
				/* Already in list. */
			} else if (lo == count) {
				_list.Add(details);
			} else {
				_list.Insert(lo, details);
			}
		}

		public ViewDetails Find(int ID) {
			var lo = 0;
			int index, count = _list.Count, hi = count;
			while (lo < hi) {
				index = lo + (hi - lo) / 2;
				var cmp = _list[index].ID;

				if (cmp < ID) {
					lo = index + 1;
				} else {
					hi = index;
				}
			}

			// Null when the list is empty or no entry has this ID.
			return (lo < count && _list[lo].ID == ID
				? _list[lo]
				: null);
		}

		public IEnumerator<ViewDetails> GetEnumerator() => _list.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _list.GetEnumerator();
	}
}
