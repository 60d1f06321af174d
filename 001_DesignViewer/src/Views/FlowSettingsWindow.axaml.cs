/*
 * Avalonia window that edits a NodeLayoutPaintSettings object in place. The two-argument
 * constructor copies the current values into the controls and fills the test and fault-group
 * selectors, each with its selected items plus the node kinds not yet chosen. After that it
 * attaches change handlers that write each edit straight back to the settings. Closing the window
 * needs no save step because changes are already applied.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using EVRALIX.Controls.DiagnosticFlow;
using EVRALIX.Project;
using EVRALIX.Project.Types;

namespace DesignViewer.Views;

public partial class FlowSettingsWindow : Window
{
    private readonly NodeLayoutPaintSettings _settings;
    private readonly ProjectData _design;
    private bool _settingValues;

    /// <summary>
    /// Leaves _settings as null! and _design null, and never calls BindValues, so no values are
    /// loaded and no change handlers are attached.
    /// </summary>
    public FlowSettingsWindow()
    {
        InitializeComponent();

        _settings = null!;
    }

    public FlowSettingsWindow( NodeLayoutPaintSettings settings, ProjectData design )
        : this()
    {
        _settings = settings;
        _design = design;

        BindValues();
    }

    private void BindValues()
    {
        // While this flag is set, every change handler returns early, so filling the controls is
        // not taken as a user edit.
        _settingValues = true;

        // General
        TextBox_NodeWidth.Text = _settings.NodeWidth.ToString();

        // Tests selector
        var notSelectedTests = new NodeLayoutItemsNotSelected();
        var selectedTests = _settings.TestSettings.TestItems;

        // A fixed node kind is offered as unselected only if the selected list has none of that
        // type. These kinds pass null as the name, while attribute nodes below pass the attribute
        // name so each attribute is checked on its own.
        if( !selectedTests.ContainsType( typeof( TestNodeNameNode ), null ) )
        {
            notSelectedTests.Add( new TestNodeNameNode( 0 ) );
        }

        if( !selectedTests.ContainsType( typeof( TestNameNode ), null ) )
        {
            notSelectedTests.Add( new TestNameNode( 0 ) );
        }

        if( !selectedTests.ContainsType( typeof( TestDescriptonNode ), null ) )
        {
            notSelectedTests.Add( new TestDescriptonNode( 0 ) );
        }

        if( !selectedTests.ContainsType( typeof( TestOutcomeNode ), null ) )
        {
            notSelectedTests.Add( new TestOutcomeNode( 0 ) );
        }

        if( !selectedTests.ContainsType( typeof( TestOutcomeDescription ), null ) )
        {
            notSelectedTests.Add( new TestOutcomeDescription( 0 ) );
        }

        // With no design, only the fixed node kinds are offered and attribute nodes are left out.
        if( _design != null )
        {
            foreach( ValueTemplate attr in _design.Attributes )
            {
                // Only test attributes are offered, one node per attribute name. A name that
                // already has a TestAttributeNode in the selected list is skipped.
                if( attr.Entity.IsTestAttribute() && !selectedTests.ContainsType( typeof( TestAttributeNode ), attr.Name ) )
                {
                    notSelectedTests.Add( new TestAttributeNode( 0, attr.Name ) );
                }
            }
        }

        Selector_Tests.SetItems( selectedTests, notSelectedTests );

        // Fault groups selector
        var notSelectedGroups = new NodeLayoutItemsNotSelected();
        var selectedGroups = _settings.FaultGroupSettings.FaultGroupItems;

        if( !selectedGroups.ContainsType( typeof( FaultGroupNameNode ), null ) )
        {
            notSelectedGroups.Add( new FaultGroupNameNode( 0 ) );
        }

        if( !selectedGroups.ContainsType( typeof( FaultGroupSizeNode ), null ) )
        {
            notSelectedGroups.Add( new FaultGroupSizeNode( 0 ) );
        }

        if( !selectedGroups.ContainsType( typeof( FaultGroupDescriptionNode ), null ) )
        {
            notSelectedGroups.Add( new FaultGroupDescriptionNode( 0 ) );
        }

        if( _design != null )
        {
            foreach( ValueTemplate attr in _design.Attributes )
            {
                // Same as for tests, but it filters on maintenance attributes and builds
                // FaultGroupAttributeNode items.
                if( attr.Entity.IsMaintenanceAttribute() && !selectedGroups.ContainsType( typeof( FaultGroupAttributeNode ), attr.Name ) )
                {
                    notSelectedGroups.Add( new FaultGroupAttributeNode( 0, attr.Name ) );
                }
            }
        }

        Selector_FaultGroups.SetItems( selectedGroups, notSelectedGroups );

        // Fault group display options
        CheckBox_DisplayMaintenanceType.IsChecked  = _settings.FaultGroupSettings.DisplayMaintenanceTypeWithSize;
        // The list is rebuilt so the four entries sit at indices 0 to 3. The code casts between
        // these indices and FaultGroupDescriptionType both here and in OnDescriptionTypeChanged,
        // so a stored value of 2 selects the third entry.
        ComboBox_FGDescriptionType.Items.Clear();
        ComboBox_FGDescriptionType.Items.Add( "Display as a vertical list of components." );
        ComboBox_FGDescriptionType.Items.Add( "Display as a comma delimited list of components." );
        ComboBox_FGDescriptionType.Items.Add( "Display the failure outcome description from the prior test." );
        ComboBox_FGDescriptionType.Items.Add( "Display the maintenance procedure description." );
        ComboBox_FGDescriptionType.SelectedIndex  = (int)_settings.FaultGroupSettings.FaultGroupDescriptionType;
        TextBox_RepairItemFormat.Text  = _settings.FaultGroupSettings.RepairItemDisplayFormat;

        _settingValues = false;

        // Wire up change handlers after initial binding
        TextBox_NodeWidth.TextChanged  += OnNodeWidthChanged;
        CheckBox_DisplayMaintenanceType.IsCheckedChanged += OnDisplayMaintenanceTypeChanged;
        ComboBox_FGDescriptionType.SelectionChanged += OnDescriptionTypeChanged;
        TextBox_RepairItemFormat.TextChanged += OnRepairItemFormatChanged;
    }

    private void OnNodeWidthChanged( object? sender, TextChangedEventArgs e )
    {
        if( _settingValues )
        {
            return;
        }

        // Text that is not a number, or a width of zero or less, leaves NodeWidth unchanged. For
        // example, "abc" and "0" are ignored, while "250" is stored.
        if( int.TryParse( TextBox_NodeWidth.Text, out int width ) && width > 0 )
        {
            _settings.NodeWidth  = width;
        }
    }

    private void OnDisplayMaintenanceTypeChanged( object? sender, RoutedEventArgs e )
    {
        if( _settingValues )
        {
            return;
        }

        // An indeterminate (null) check state is stored as false.
        _settings.FaultGroupSettings.DisplayMaintenanceTypeWithSize  = CheckBox_DisplayMaintenanceType.IsChecked ?? false;
    }

    private void OnDescriptionTypeChanged( object? sender, SelectionChangedEventArgs e )
    {
        if( _settingValues )
        {
            return;
        }

        int index  = ComboBox_FGDescriptionType.SelectedIndex;

        // SelectedIndex is -1 when nothing is selected, and that case is skipped so no
        // out-of-range enum value is stored.
        if( index >= 0 )
        {
            _settings.FaultGroupSettings.FaultGroupDescriptionType  = (FaultGroupDescriptionType)index;
        }
    }

    private void OnRepairItemFormatChanged( object? sender, TextChangedEventArgs e )
    {
        if( _settingValues )
        {
            return;
        }

        // If the text is null, this default format is stored instead.
        _settings.FaultGroupSettings.RepairItemDisplayFormat  = TextBox_RepairItemFormat.Text ?? "{Context:}{ItemName}";
    }

    private void CloseButton_Click( object? sender, RoutedEventArgs e )
    {
        // Only closes the window, because each handler has already written its value into the
        // settings.
        Close();
    }
}
