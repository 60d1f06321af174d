/*
 * Tracks which kinds of grid content a selection holds by keeping a sorted, duplicate-free list of
 * GridContentsType values beside a set of boolean flags. Each list-backed flag setter calls Add
 * when the flag turns true and Remove when it turns false, so the list mirrors those flags as long
 * as callers go through the properties. The public Add and Remove change only the list and leave
 * the flags as they were. HasHierData, HasDASHConverter and HasRALNERELDiagnosticSpreadsheet are
 * plain flags with no list entry. Clear empties the list and resets every flag, and enumeration
 * walks the list in ascending enum order, whatever order the flags were set in.
 */
using System.Collections;
using System.Collections.Generic;
using EVRALIX.Controls.GridView;

namespace EVRALIX.Collections.SelectedObjects
{
    /// <summary>
    /// The only state is the flag fields and _list; a flag and its list entry change together only
    /// inside the property setter, and _list stays sorted so that both Add and Remove can
    /// binary-search it.
    /// </summary>
    public class SelectedObjectGridContextTypeCollection : IEnumerable<GridContentsType>
    {
        /// <summary>
        /// Backing fields for the Has* properties; each of the first twenty-three has a matching
        /// GridContentsType in _list while it is true, provided it was set through its property.
        /// </summary>
        private bool _hasObjects;
        private bool _hasIoObjects;
        private bool _hasFunctions;
        private bool _hasFailureModes;
        private bool _hasPorts;
        private bool _hasNets;
        private bool _hasObjectStates;
        private bool _hasTestGroups;
        private bool _hasTestDetails;
        private bool _hasTests;
        private bool _hasMaintenanceProcedures;
        private bool _hasViewCategories;
        private bool _hasViewDetails;
        private bool _hasOverlayReferences;
        private bool _hasViewPanelLayouts;
        private bool _hasRepairItemFaultGroups;
        private bool _hasRootFailureFaultGroups;
        private bool _hasDocumentReferences;
        private bool _hasTestResultReferences;
        private bool _hasReportConfigurations;
        private bool _hasInfoDesigns;
        private bool _hasDependencyMatrixConverters;
        private bool _hasMessages;
        /// <summary>
        /// These last three flags have no GridContentsType counterpart; their setters only store
        /// the value and touch nothing else.
        /// </summary>
        private bool _hasHierData;
        private bool _hasDASHConverter;
        private bool _hasRALNERELDiagnosticSpreadsheet;

        public bool HasObjects
        {
            get => _hasObjects;
            set
            {
                // Returning on an unchanged value stops a repeated true from calling Add again and
                // a repeated false from calling Remove; Add would reject the duplicate anyway, but
                // this also skips the search.
                if (_hasObjects == value)
                {
                    return;
                }

                // The field is written before the list is updated, so anything that reads
                // HasObjects during Add or Remove, such as an override of either, already sees the
                // new value.
                _hasObjects = value;

                // Example: setting true on an empty collection calls Add(Objects) and leaves one
                // entry; setting false later calls Remove and empties the list again.
                if (_hasObjects)
                {
                    Add(GridContentsType.Objects);
                }
                else
                {
                    Remove(GridContentsType.Objects);
                }
            }
        }

        /// <summary>
        /// Same pattern as HasObjects, tied to GridContentsType.IoObjects.
        /// </summary>
        public bool HasIoObjects
        {
            get => _hasIoObjects;
            set
            {
                if (_hasIoObjects == value)
                {
                    return;
                }

                _hasIoObjects = value;

                if (_hasIoObjects)
                {
                    Add(GridContentsType.IoObjects);
                }
                else
                {
                    Remove(GridContentsType.IoObjects);
                }
            }
        }

        public bool HasFunctions
        {
            get => _hasFunctions;
            set
            {
                if (_hasFunctions == value)
                {
                    return;
                }

                _hasFunctions = value;

                if (_hasFunctions)
                {
                    Add(GridContentsType.Functions);
                }
                else
                {
                    Remove(GridContentsType.Functions);
                }
            }
        }

        public bool HasFailureModes
        {
            get => _hasFailureModes;
            set
            {
                if (_hasFailureModes == value)
                {
                    return;
                }

                _hasFailureModes = value;

                if (_hasFailureModes)
                {
                    Add(GridContentsType.FailureModes);
                }
                else
                {
                    Remove(GridContentsType.FailureModes);
                }
            }
        }

        public bool HasPorts
        {
            get => _hasPorts;
            set
            {
                if (_hasPorts == value)
                {
                    return;
                }

                _hasPorts = value;

                if (_hasPorts)
                {
                    Add(GridContentsType.Ports);
                }
                else
                {
                    Remove(GridContentsType.Ports);
                }
            }
        }

        public bool HasNets
        {
            get => _hasNets;
            set
            {
                if (_hasNets == value)
                {
                    return;
                }

                _hasNets = value;

                if (_hasNets)
                {
                    Add(GridContentsType.Nets);
                }
                else
                {
                    Remove(GridContentsType.Nets);
                }
            }
        }

        public bool HasObjectStates
        {
            get => _hasObjectStates;
            set
            {
                if (_hasObjectStates == value)
                {
                    return;
                }

                _hasObjectStates = value;

                if (_hasObjectStates)
                {
                    Add(GridContentsType.ObjectStates);
                }
                else
                {
                    Remove(GridContentsType.ObjectStates);
                }
            }
        }

        public bool HasTestGroups
        {
            get => _hasTestGroups;
            set
            {
                if (_hasTestGroups == value)
                {
                    return;
                }

                _hasTestGroups = value;

                if (_hasTestGroups)
                {
                    Add(GridContentsType.TestGroups);
                }
                else
                {
                    Remove(GridContentsType.TestGroups);
                }
            }
        }

        /// <summary>
        /// Same pattern as HasObjects, but the enum member it adds and removes is
        /// GridContentsType.TestsDetails, whose name differs from the property's.
        /// </summary>
        public bool HasTestDetails
        {
            get => _hasTestDetails;
            set
            {
                if (_hasTestDetails == value)
                {
                    return;
                }

                _hasTestDetails = value;

                if (_hasTestDetails)
                {
                    Add(GridContentsType.TestsDetails);
                }
                else
                {
                    Remove(GridContentsType.TestsDetails);
                }
            }
        }

        /// <summary>
        /// Independent of HasTestDetails: each adds its own entry, so both can be in the list at
        /// once.
        /// </summary>
        public bool HasTests
        {
            get => _hasTests;
            set
            {
                if (_hasTests == value)
                {
                    return;
                }

                _hasTests = value;

                if (_hasTests)
                {
                    Add(GridContentsType.Tests);
                }
                else
                {
                    Remove(GridContentsType.Tests);
                }
            }
        }

        public bool HasMaintenanceProcedures
        {
            get => _hasMaintenanceProcedures;
            set
            {
                if (_hasMaintenanceProcedures == value)
                {
                    return;
                }

                _hasMaintenanceProcedures = value;

                if (_hasMaintenanceProcedures)
                {
                    Add(GridContentsType.MaintenanceProcedures);
                }
                else
                {
                    Remove(GridContentsType.MaintenanceProcedures);
                }
            }
        }

        public bool HasViewCategories
        {
            get => _hasViewCategories;
            set
            {
                if (_hasViewCategories == value)
                {
                    return;
                }

                _hasViewCategories = value;

                if (_hasViewCategories)
                {
                    Add(GridContentsType.ViewCategories);
                }
                else
                {
                    Remove(GridContentsType.ViewCategories);
                }
            }
        }

        public bool HasViewDetails
        {
            get => _hasViewDetails;
            set
            {
                if (_hasViewDetails == value)
                {
                    return;
                }

                _hasViewDetails = value;

                if (_hasViewDetails)
                {
                    Add(GridContentsType.ViewDetails);
                }
                else
                {
                    Remove(GridContentsType.ViewDetails);
                }
            }
        }

        public bool HasOverlayReferences
        {
            get => _hasOverlayReferences;
            set
            {
                if (_hasOverlayReferences == value)
                {
                    return;
                }

                _hasOverlayReferences = value;

                if (_hasOverlayReferences)
                {
                    Add(GridContentsType.OverlayReferences);
                }
                else
                {
                    Remove(GridContentsType.OverlayReferences);
                }
            }
        }

        public bool HasViewPanelLayouts
        {
            get => _hasViewPanelLayouts;
            set
            {
                if (_hasViewPanelLayouts == value)
                {
                    return;
                }

                _hasViewPanelLayouts = value;

                if (_hasViewPanelLayouts)
                {
                    Add(GridContentsType.ViewPanelLayouts);
                }
                else
                {
                    Remove(GridContentsType.ViewPanelLayouts);
                }
            }
        }

        public bool HasRepairItemFaultGroups
        {
            get => _hasRepairItemFaultGroups;
            set
            {
                if (_hasRepairItemFaultGroups == value)
                {
                    return;
                }

                _hasRepairItemFaultGroups = value;

                if (_hasRepairItemFaultGroups)
                {
                    Add(GridContentsType.RepairItemFaultGroups);
                }
                else
                {
                    Remove(GridContentsType.RepairItemFaultGroups);
                }
            }
        }

        public bool HasRootFailureFaultGroups
        {
            get => _hasRootFailureFaultGroups;
            set
            {
                if (_hasRootFailureFaultGroups == value)
                {
                    return;
                }

                _hasRootFailureFaultGroups = value;

                if (_hasRootFailureFaultGroups)
                {
                    Add(GridContentsType.RootFailureFaultGroups);
                }
                else
                {
                    Remove(GridContentsType.RootFailureFaultGroups);
                }
            }
        }

        public bool HasDocumentReferences
        {
            get => _hasDocumentReferences;
            set
            {
                if (_hasDocumentReferences == value)
                {
                    return;
                }

                _hasDocumentReferences = value;

                if (_hasDocumentReferences)
                {
                    Add(GridContentsType.DocumentReferences);
                }
                else
                {
                    Remove(GridContentsType.DocumentReferences);
                }
            }
        }

        public bool HasTestResultReferences
        {
            get => _hasTestResultReferences;
            set
            {
                if (_hasTestResultReferences == value)
                {
                    return;
                }

                _hasTestResultReferences = value;

                if (_hasTestResultReferences)
                {
                    Add(GridContentsType.TestResultReferences);
                }
                else
                {
                    Remove(GridContentsType.TestResultReferences);
                }
            }
        }

        public bool HasReportConfigurations
        {
            get => _hasReportConfigurations;
            set
            {
                if (_hasReportConfigurations == value)
                {
                    return;
                }

                _hasReportConfigurations = value;

                if (_hasReportConfigurations)
                {
                    Add(GridContentsType.ReportConfigurations);
                }
                else
                {
                    Remove(GridContentsType.ReportConfigurations);
                }
            }
        }

        public bool HasInfoDesigns
        {
            get => _hasInfoDesigns;
            set
            {
                if (_hasInfoDesigns == value)
                {
                    return;
                }

                _hasInfoDesigns = value;

                if (_hasInfoDesigns)
                {
                    Add(GridContentsType.InfoDesigns);
                }
                else
                {
                    Remove(GridContentsType.InfoDesigns);
                }
            }
        }

        public bool HasDependencyMatrixConverters
        {
            get => _hasDependencyMatrixConverters;
            set
            {
                if (_hasDependencyMatrixConverters == value)
                {
                    return;
                }

                _hasDependencyMatrixConverters = value;

                if (_hasDependencyMatrixConverters)
                {
                    Add(GridContentsType.DependencyMatrixConverters);
                }
                else
                {
                    Remove(GridContentsType.DependencyMatrixConverters);
                }
            }
        }

        /// <summary>
        /// Last of the list-backed flags; the three properties after it store only their field.
        /// </summary>
        public bool HasMessages
        { 
            get => _hasMessages;
            set
            {
                if (_hasMessages == value)
                {
                    return;
                }

                _hasMessages = value;

                if (_hasMessages)
                {
                    Add(GridContentsType.Messages);
                }
                else
                {
                    Remove(GridContentsType.Messages);
                }
            }
        }

        /// <summary>
        /// Unlike the properties above, this setter adds or removes nothing, so the flag never
        /// appears in enumeration or in HasTypes.
        /// </summary>
        public bool HasHierData 
        { 
            get => _hasHierData; 
            set
            {
                if (_hasHierData == value)
                {
                    return;
                }

                _hasHierData = value;
            }
        }

        /// <summary>
        /// Plain flag like HasHierData; no list entry.
        /// </summary>
        public bool HasDASHConverter
        {
            get => _hasDASHConverter;
            set
            {
                if (_hasDASHConverter == value)
                {
                    return;
                }

                _hasDASHConverter = value;
            }
        }

        /// <summary>
        /// Plain flag like HasHierData; no list entry.
        /// </summary>
        public bool HasRALNERELDiagnosticSpreadsheet
        {
            get => _hasRALNERELDiagnosticSpreadsheet;
            set
            {
                if (_hasRALNERELDiagnosticSpreadsheet == value)
                {
                    return;
                }

                _hasRALNERELDiagnosticSpreadsheet = value;
            }
        }
        
        /// <summary>
        /// This is true when at least one list-backed flag is set. HasHierData, HasDASHConverter
        /// and HasRALNERELDiagnosticSpreadsheet never count towards it.
        /// </summary>
        public bool HasTypes => _list.Count > 0;

        /// <summary>
        /// Kept in ascending order of the enum's underlying value with no duplicates; Add keeps
        /// this order, and HasTypes, enumeration, Add and Remove all read this list.
        /// </summary>
        private readonly List<GridContentsType> _list = new List<GridContentsType>();

        public SelectedObjectGridContextTypeCollection()
        {
        }

        /// <summary>
        /// Resets the collection to its empty state: the list is emptied first, then all twenty-six
        /// flags are set to false.
        /// </summary>
        public void Clear()
        {
            _list.Clear();
            // The chained assignment evaluates right to left, so every field receives false and
            // HasHierData's setter gets false last. Most flags are written directly rather than
            // through their setters, which skips a Remove call for each flag; this leaves flags
            // and list consistent only because _list was already cleared above.
            HasHierData = _hasDASHConverter = _hasRALNERELDiagnosticSpreadsheet = 
            _hasDependencyMatrixConverters = 
            _hasMaintenanceProcedures = 
            _hasMessages =
            _hasInfoDesigns =
            _hasReportConfigurations =
            _hasTestResultReferences =
            _hasDocumentReferences =
            _hasRootFailureFaultGroups =
            _hasRepairItemFaultGroups =
            _hasViewPanelLayouts =
            _hasTestGroups =
            _hasTestDetails =
            _hasOverlayReferences =
            _hasViewDetails =
            _hasViewCategories =
            _hasTests =
            _hasObjectStates =
            _hasNets =
            _hasPorts =
            _hasFailureModes =
            _hasFunctions =
            _hasIoObjects =
            _hasObjects = false;
        }

        /// <summary>
        /// Binary search over the sorted list: returns false with no change if the value is already
        /// present, otherwise inserts it where it keeps ascending order and returns true. No flag
        /// is changed.
        /// </summary>
        public virtual bool Add(GridContentsType contextType)
        {
            var min = 0;
            var max = _list.Count;
            var lo = min;
            var hi = max - 1;
            while (lo <= hi)
            {
                // Parsed as lo + ((hi - lo) >> 1) because subtraction binds tighter than shift;
                // this midpoint form avoids the int overflow that lo + hi could hit.
                var i = lo + (hi - lo >> 1);
                // Subtracting two enum values yields the difference of their underlying numbers,
                // so the sign of order tells which side of i the target lies on.
                var order = _list[i] - contextType;

                if (order == 0)
                {
                    return false;
                }                

                if (order < 0)
                {
                    lo = i + 1;
                }
                else
                {
                    hi = i - 1;
                }
            }

            // On an empty list hi starts at -1, the loop never runs and lo is 0, so appending is
            // the same as inserting at lo.
            if (max == 0)
            {
                _list.Add(contextType);
                return true;
            }

            // Example with underlying values [2, 5, 9] and a new 6: i=1 sees 5 (order < 0, lo=2),
            // i=2 sees 9 (order > 0, hi=1), the loop ends and 6 is inserted at index 2, giving [2,
            // 5, 6, 9].
            _list.Insert(lo, contextType);

            return true;
        }

        /// <summary>
        /// Uses the same search as Add. It removes the single matching entry and returns true, or
        /// returns false when the value is absent, including on an empty list where the loop never
        /// runs. Flags are not changed.
        /// </summary>
        public virtual bool Remove(GridContentsType contextType)
        {
            var min = 0;
            var max = _list.Count;
            var lo = min;
            var hi = max - 1;
            while (lo <= hi)
            {
                var i = lo + (hi - lo >> 1);
                var order = _list[i] - contextType;

                if (order == 0)
                {
                    // RemoveAt shifts later entries down by one, so the list stays sorted without
                    // re-sorting.
                    _list.RemoveAt(i);
                    return true;
                }

                if (order < 0)
                {
                    lo = i + 1;
                }
                else
                {
                    hi = i - 1;
                }
            }

            return false;
        }

        /// <summary>
        /// Enumerates _list directly in ascending enum order; changing the list through a setter,
        /// Add, Remove or Clear during enumeration makes the List enumerator throw
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<GridContentsType> GetEnumerator() => _list.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _list.GetEnumerator();
    }
}
