/*
 * Turns whatever object a selection holds into SelectedObjectType categories, kept in a sorted,
 * duplicate-free list, and maps a category to a grid title read from its GridTitleAttribute.
 * UpdateObjectTypes tests the value against a fixed chain of types and adds the category of the
 * first match. For items and item lists it goes through AddItemTypes and AddItemObjectTypes, which
 * also add the categories of the ports, functions, failure modes and objects they contain. Add and
 * Contains share a lower-bound binary search, so FirstType is the smallest category present.
 * Nothing is removed except by Clear, so calls accumulate until the caller clears.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using EVRALIX.Workbench.Reports;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.DataConverters.DASH;
using EVRALIX.Project.Scripting;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Maintenance;
using EVRALIX.Enums;

namespace EVRALIX.Collections.SelectedObjects
{

    public static class SelectedObjectTypeExtensions
    {
        /// <summary>
        /// Looks up, by reflection, the enum field named by val.ToString() and returns the
        /// GridTitle of its first GridTitleAttribute. A value with no named member (ToString gives
        /// a number and GetField returns null), or a member without the attribute, yields
        /// string.Empty.
        /// </summary>
        public static string ToGridTitle(this SelectedObjectType val)
        {
            FieldInfo fieldInfo = val.GetType().GetField(val.ToString());
            if (fieldInfo == null) return string.Empty;
            var attributes = (GridTitleAttribute[])fieldInfo.GetCustomAttributes(typeof(GridTitleAttribute), false);
            if (attributes.Length == 0) return string.Empty;
            return attributes[0].GridTitle;
        }
    }

    public class SelectedObjectTypeCollection : IEnumerable<SelectedObjectType>
    {
        public bool HasTypes => _list.Count > 0;

        private readonly List<SelectedObjectType> _list = new List<SelectedObjectType>();
        public SelectedObjectTypeCollection()
        {
        }

        /// <summary>
        /// Add keeps ascending order, so index 0 holds the lowest category present. Unknown is
        /// returned when the list is empty, so an empty collection and one holding only Unknown
        /// give the same result here; HasTypes tells them apart.
        /// </summary>
        public SelectedObjectType FirstType
        {
            get
            {
                if (_list.Count > 0)
                {
                    return _list[0];
                }

                return SelectedObjectType.Unknown;
            }
        }

        public void Clear() => _list.Clear();

        /// <summary>
        /// Lower-bound search: the loop ends with lo at the first index whose value is not less
        /// than the argument, which is both where a duplicate would sit and where the new value
        /// belongs.
        /// </summary>
        public bool Add(SelectedObjectType selectedObjectType)
        {
            int lo = 0;
            int hi = _list.Count;
            while (lo < hi)
            {
                int mid = lo + (hi - lo) / 2;
                if (_list[mid] < selectedObjectType)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }
            }

            // Example with [1, 4, 7] and 4: mid=1 gives 4, not less, so hi=1; mid=0 gives 1, less,
            // so lo=1; lo stops at 1 where 4 already sits, so false is returned.
            if (lo < _list.Count && _list[lo] == selectedObjectType)
            {
                return false;
            }

            // lo equals Count when the value is larger than every entry, including on an empty
            // list, so it is appended.
            if (lo >= _list.Count)
            {
                _list.Add(selectedObjectType);
            }
            else
            {
                _list.Insert(lo, selectedObjectType);
            }

            return true;
        }

        /// <summary>
        /// Uses the same lower-bound search as Add. This relies on the list being sorted, which
        /// holds because Add is the only path that inserts into it.
        /// </summary>
        public bool Contains(SelectedObjectType selectedObjectType)
        {
            int lo = 0;
            int hi = _list.Count;
            while (lo < hi)
            {
                int mid = lo + (hi - lo) / 2;
                if (_list[mid] < selectedObjectType)
                {
                    lo = mid + 1;
                }
                else
                {
                    hi = mid;
                }

            }
            if (lo < _list.Count && _list[lo] == selectedObjectType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds the categories of every item in the design, then TestGroup if the design has any
        /// test groups and TestDetails if it has any tests.
        /// </summary>
        private void AddDesign(EVRALIX.Project.ProjectData design)
        {
            foreach (EVRALIX.Project.Design.Item item in design.Items)
            {
                AddItemTypes(item);
            }

            if (design.TestGroups.Count > 0)
            {
                Add(SelectedObjectType.TestGroup);
            }

            if (design.Tests.Count > 0)
            {
                Add(SelectedObjectType.TestDetails);
            }
        }

        /// <summary>
        /// Adds Item unconditionally, plus Port, Function and FailureMode for each non-empty
        /// collection; repeats across many items are absorbed by Add returning false.
        /// </summary>
        private void AddItemTypes(EVRALIX.Project.Design.Item item)
        {
            Add(SelectedObjectType.Item);
            if (item.Ports.Count > 0)
            {
                Add(SelectedObjectType.Port);
            }

            if (item.Functions.Count > 0)
            {
                Add(SelectedObjectType.Function);
            }

            if (item.FailureModes.Count > 0)
            {
                Add(SelectedObjectType.FailureMode);
            }

            // Item objects are walked only when there are two or more; with a single object,
            // ItemObject and that object's categories are not added here.
            if (item.Objects.Count > 1)
            {

                foreach (EVRALIX.Project.Design.ItemObject itemObject in item.Objects)
                {
                    AddItemObjectTypes(itemObject);
                }
            }
        }

        /// <summary>
        /// Checks FunctionIDs and FailureModeIDs rather than object collections, so an item object
        /// counts as having functions or failure modes when it holds IDs for them.
        /// </summary>
        private void AddItemObjectTypes(EVRALIX.Project.Design.ItemObject itemObject)
        {
            Add(SelectedObjectType.ItemObject);
            if (itemObject.Ports.Count > 0)
            {
                Add(SelectedObjectType.Port);
            }

            if (itemObject.FunctionIDs.Count > 0)
            {
                Add(SelectedObjectType.Function);
            }

            if (itemObject.FailureModeIDs.Count > 0)
            {
                Add(SelectedObjectType.FailureMode);
            }
        }

        /// <summary>
        /// Adds categories for one selected value without clearing earlier ones, so a caller
        /// wanting the types of a new selection calls Clear first. A null value, or an object that
        /// matches none of the tests, adds nothing.
        /// </summary>
        public void UpdateObjectTypes(object value)
        {
            // The first two tests stand before the else-if chain and return, so an
            // AuthoringProject or ItemReference never reaches the checks below.
            if (value is EVRALIX.Authoring.AuthoringProject)
            {
                Add(SelectedObjectType.AuthoringProject);
                return;
            }
            if (value is EVRALIX.Project.Design.ItemReference)
            {
                Add(SelectedObjectType.ItemReference);
                return;
            }
            // From here the branches are tried top to bottom and only the first match counts. If
            // an object satisfies more than one test, its position in the chain decides its
            // category; for example, DocumentReferenceCollection is tested before
            // DocumentReference and ItemAspectCollection before ItemAspect.
            if (value is EVRALIX.Project.IDs.SortedIIDList<EVRALIX.Project.Design.Item>)
            {
                // An item list adds Item even when empty, then the full categories of each item it
                // contains.
                Add(SelectedObjectType.Item);
                if (value is EVRALIX.Project.IDs.SortedIIDList<EVRALIX.Project.Design.Item> data)
                {
                    foreach (EVRALIX.Project.Design.Item item in data)
                    {
                        AddItemTypes(item);
                    }                
                }
            }
            else if (value is EVRALIX.Project.ProjectItem)
            {
                Add(SelectedObjectType.ProjectItem);
                return;
            }
            else if (value is EVRALIX.Project.Design.IItemObject)
            {
                // Within the IItemObject branch, an Item gets its full category walk while an
                // ItemObject gets only ItemObject, not its ports or functions; an IItemObject that
                // is neither adds nothing.
                if (value is EVRALIX.Project.Design.Item item && item != null)
                {
                    AddItemTypes(item);
                    return;
                }
                
                if (value is EVRALIX.Project.Design.ItemObject itemObject && itemObject != null)
                {
                    Add(SelectedObjectType.ItemObject);
                    return;
                }
            }
            else if (value is EVRALIX.Project.Design.Port)
            {
                Add(SelectedObjectType.Port);
                return;
            }
            else if (value is EVRALIX.Project.Design.Function)
            {
                Add(SelectedObjectType.Function);
                return;
            }
            else if (value is EVRALIX.Project.Design.FailureMode)
            {
                Add(SelectedObjectType.FailureMode);
                return;
            }
            else if (value is EVRALIX.Project.Design.ItemAspectCollection)
            {
                Add(SelectedObjectType.ItemAspectCollection);
                return;
            }
            else if (value is EVRALIX.Project.Design.ItemAspect)
            {
                Add(SelectedObjectType.ItemAspect);
                return;
            }
            else if (value is EVRALIX.Project.Design.AspectReference)
            {
                Add(SelectedObjectType.AspectReference);
                return;
            }
            else if (value is EVRALIX.Project.Tests.TestGroup)
            {
                Add(SelectedObjectType.TestGroup);
                return;
            }
            else if (value is EVRALIX.Project.Tests.TestDetails)
            {
                Add(SelectedObjectType.TestDetails);
                return;
            }
            else if (value is EVRALIX.Project.Tests.TestDetailsCollection)
            {
                Add(SelectedObjectType.TestDetailsCollection);
                return;
            }
            else if (value is EVRALIX.Project.Design.Net)
            {
                Add(SelectedObjectType.Net);
                return;
            }
            else if (value is FaultGroup)
            {
                Add(SelectedObjectType.FaultGroup);
                return;
            }
            else if (value is Message)
            {
                Add(SelectedObjectType.Message);
                return;
            }
            else if (value is MessagesCollection)
            {
                Add(SelectedObjectType.MessagesCollection);
                return;
            }
            else if (value is MessageSet)
            {
                Add(SelectedObjectType.MessageSet);
                return;
            }
            else if (value is EVRALIX.Project.References.DocumentReferenceCollection)
            {
                Add(SelectedObjectType.DocumentReferenceCollection);
                return;
            }
            else if (value is EVRALIX.Project.References.DocumentReference)
            {
                Add(SelectedObjectType.DocumentReference);
                return;
            }
            else if (value is EVRALIX.Project.Tests.Results.TestResultsReference)
            {
                Add(SelectedObjectType.TestResultsReference);
                return;
            }
            else if (value is EVRALIX.DataConverters.ATEasyCDN.ATEasyCDNConverter)
            {
                Add(SelectedObjectType.ATEasyCDNConverter);
                return;
            }
            else if (value is EVRALIX.DataConverters.DependencyMatrix.DependencyMatrixConverter)
            {
                Add(SelectedObjectType.DependencyMatrixConverter);
                return;
            }
            else if (value is EVRALIX.DataConverters.DASH.DASHConverter2)
            {
                // The DASHConverter2 type maps to the DASHConverter category.
                Add(SelectedObjectType.DASHConverter);
            }
            else if (value is EVRALIX.Project.Views.ViewCategoryList)
            {
                Add(SelectedObjectType.ViewCategoryList);
            }
            else if (value is EVRALIX.Project.Views.ViewCategory)
            {
                Add(SelectedObjectType.ViewCategory);
            }
            else if (value is EVRALIX.Project.Views.ViewDetails)
            {
                Add(SelectedObjectType.ViewDetails);
            }
            else if (value is EVRALIX.Project.Overlays.OverlayReference)
            {
                Add(SelectedObjectType.OverlayReference);
            }
            else if (value is EVRALIX.Project.Info.InfoDesignCollection)
            {
                Add(SelectedObjectType.InfoDesignCollection);
            }
            else if (value is EVRALIX.Project.Info.InfoDesign)
            {
                Add(SelectedObjectType.InfoDesign);
            }
            else if (value is EVRALIX.Workbench.Reports.IReportConfiguration)
            {
                Add(SelectedObjectType.IReportConfiguration);
            }
            else if (value is EVRALIX.Workbench.Reports.ReportConfigurationCollection)
            {
                Add(SelectedObjectType.ReportConfigurationCollection);
            }
            else if (value is EVRALIX.Project.Scripting.LayoutList)
            {
                Add(SelectedObjectType.LayoutList);
            }
            else if (value is EVRALIX.Project.Scripting.ViewPanelLayout)
            {
                Add(SelectedObjectType.ViewPanelLayout);
            }
            else if (value is EVRALIX.Project.Views.ProjectView)
            {
                Add(SelectedObjectType.ProjectView);
            }
            else if (value is FolderObject)
            {
                Add(SelectedObjectType.FolderObject);
            }
            else if (value is FileObject)
            {
                Add(SelectedObjectType.FileObject);
            }
        }

        /// <summary>
        /// Yields categories in ascending enum order.
        /// </summary>
        public IEnumerator<SelectedObjectType> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
    }
}
