/*
 * Keeps one view-settings object per grid contents type in a list sorted by ContentsType, so that
 * Find can locate settings with a binary search. The constructor creates the full set and sorts it
 * once. Add inserts each new entry at its sorted position and refuses a second entry for a type
 * already present, so the order that Find relies on is kept.
 */
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Controls.GridView.ViewSettings
{
    public class ViewSettingsCollection : IEnumerable<AbstractViewSettings>
    {
        private readonly List<AbstractViewSettings> _list = new List<AbstractViewSettings>();

        public ViewSettingsCollection()
        {
            _list.Add(new FailureModeViewSettings());
            _list.Add(new FunctionViewSettings());
            _list.Add(new NetViewSettings());
            _list.Add(new IoObjectViewSettings());
            _list.Add(new ObjectStatesViewSettings());
            _list.Add(new OverlayViewSettings());
            _list.Add(new PortViewSettings());
            _list.Add(new ReportConfigurationViewSettings());
            _list.Add(new TestGroupViewSettings());
            _list.Add(new TestDetailsViewSettings());
            _list.Add(new TestViewSettings());

            _list.Add(new RepairItemGroupViewSettings()); 
            _list.Add(new RootFailureFaultGroupViewSettings());
            _list.Add(new ViewCategoryViewSettings());
            _list.Add(new ViewDetailsViewSettings());
            _list.Add(new ViewPanelLayoutViewSettings());
            _list.Add(new MessageViewSettings());
            _list.Add(new MaintenanceProcedureViewSettings());
            // The sort is what Find relies on.
            _list.Sort((a1, a2) => a1.ContentsType.CompareTo(a2.ContentsType));
        }

        /// <summary>
        /// Returns false for null or for a contents type already in the list, and true once the
        /// entry is inserted.
        /// </summary>
        private bool Add(AbstractViewSettings viewSettings)
        {
             if (viewSettings == null)
                return false;

            var contentsType = viewSettings.ContentsType;

            // Binary search to find insertion point
            var left = 0;
            var right = _list.Count;

            while (left < right)
            {
                // Computes the midpoint without adding left and right together, so the sum cannot
                // overflow.
                var mid = left + (right - left) / 2;

                // Finds the first index whose type is not less than the new one; with types
                // [1,3,5], inserting 4 ends with left at 2.
                if (_list[mid].ContentsType < contentsType)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid;
                }
            }

            // Check for duplicate
            if (left < _list.Count && _list[left].ContentsType == contentsType)
                return false;

            // Insert at found position
            if (left >= _list.Count)
            {
                // A type greater than every existing one is appended at the end.
                _list.Add(viewSettings);
            }
            else
            {
                _list.Insert(left, viewSettings);
            }

            return true;

            
        }

        /// <summary>
        /// Returns the settings for the given type, or null when none is held.
        /// </summary>
        public AbstractViewSettings Find(GridContentsType contentsType)
        {
            // Binary search to find if item exists in list by comparing ContentsType
            var left = 0;
            var right = _list.Count;

            while (left < right)
            {
                // Uses the same lower-bound search as Add: with types [1,3,5], searching for 3
                // narrows to index 1 and matches, while 4 stops at index 2, finds 5 there and
                // returns null.
                var mid = left + (right - left) / 2;

                if (_list[mid].ContentsType < contentsType)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid;
                }
            }

            // Check if item found
            if (left < _list.Count && _list[left].ContentsType == contentsType)
            {
                return _list[left];
            }
            return null;
        }
        /// <summary>
        /// Enumerates the settings in ContentsType order.
        /// </summary>
        public IEnumerator<AbstractViewSettings> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
