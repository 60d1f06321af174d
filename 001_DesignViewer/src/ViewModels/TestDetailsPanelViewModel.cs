/*
 * Shows a list of tests and the details of the one selected: its name, description, procedure
 * name, attribute rows and coverage groups. SetTests stores the project and resets the selection.
 * OnTestNodeSelected then fills the details and builds one coverage node per coverage, with child
 * nodes for the failure modes and functions whose IDs it can resolve in the stored project.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EVRALIX.Project;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;

namespace DesignViewer.ViewModels
{
    public partial class TestDetailsPanelViewModel : ViewModelBase
    {
        // ==================== SELECTED TEST: Details ====================
        [ObservableProperty] 
        private string testDetailsLabel = "Select a test";

        [ObservableProperty] 
        private string testDescription = string.Empty;

        [ObservableProperty] 
        private string testFunctionName = string.Empty;

        public ObservableCollection<AttributeTestViewModel> TestAttributes { get; } = [];

        public ObservableCollection<TestTreesViewModel> TestCoverages { get; } = [];
        public ObservableCollection<TestTreesViewModel> TestTree { get; } = [];

        /// <summary>
        /// Tabs of the panel that a view follows by header; nothing is added to it here.
        /// </summary>
        public ObservableCollection<TabViewModel> ContentTabs { get; } = [];

        /// <summary>
        /// Needed to resolve coverage IDs; set by SetTests and read on each selection.
        /// </summary>
        private ProjectData? _design;

        /// <summary>
        /// Lists the tests, one node each, and clears the selected test's details.
        /// </summary>
        public void SetTests(List<Test> tests, ProjectData? design)
        {
            _design = design;
            TestTree.Clear();
            foreach (Test test in tests)
            {
                // Each node keeps the test in Tag, and OnTestNodeSelected reads it back from
                // there.
                TestTree.Add(new TestTreesViewModel
                {
                    Name = test.Name,
                    IconPath = new DesignViewerTreeNode(null, test.Name, test).IconPath,
                    Tag = test,
                });
            }
            // Resets the details so a test from the previous list is no longer shown.
            OnTestNodeSelected(null);
        }

        /// <summary>
        /// Shows the details, attributes and coverage of the test at the node; null clears them.
        /// </summary>
        public void OnTestNodeSelected(TestTreesViewModel? node)
        {
            TestAttributes.Clear();
            TestCoverages.Clear();
            // A null node, or a node whose Tag is not a test, such as a failure mode or function
            // child, clears the details.
            if (node?.Tag is not Test test)
            {
                TestDetailsLabel = "Select a test";
                TestDescription = string.Empty;
                TestFunctionName = string.Empty;
                return;
            }

            TestDetailsLabel = test.Name;
            TestDescription = test.Description;
            // A test without a procedure shows an empty function name.
            TestFunctionName = test.Procedure?.Name ?? string.Empty;
            foreach (Attr attr in test.Attributes)
                TestAttributes.Add(new AttributeTestViewModel { Name = attr.Template?.Name ?? string.Empty, Value = attr.Value?.ToString() ?? string.Empty });

            // Without a project the attributes still show, but no coverage is listed because IDs
            // cannot be resolved.
            if (_design is null) return;
            // Each coverage lists the failure modes and functions it covers.
            foreach (Coverage coverage in test.Coverages)
            {
                // The coverage type's name becomes the group label.
                var coverageNode = new TestTreesViewModel { Name = coverage.CoverageType.ToString(), IconPath = "avares://DesignViewer/SvgImages/FolderOpen16.svg" };
                foreach (int id in coverage.TestFailureMode_IDs)
                {
                    // IDs that are not found are skipped, so a group can end up with no children.
                    var fm = _design.FailureModes.Find(id);
                    if (fm is not null)
                        coverageNode.Children.Add(new TestTreesViewModel { Name = fm.ToString() ?? string.Empty, IconPath = "avares://DesignViewer/SvgImages/FailureMode.svg", Tag = fm });
                }
                foreach (int id in coverage.TestFunction_IDs)
                {
                    var fn = _design.Functions.Find(id);
                    if (fn is not null)
                        coverageNode.Children.Add(new TestTreesViewModel { Name = fn.ToString() ?? string.Empty, IconPath = "avares://DesignViewer/SvgImages/Function.svg", Tag = fn });
                }
                TestCoverages.Add(coverageNode);
            }
        }

    }
}
