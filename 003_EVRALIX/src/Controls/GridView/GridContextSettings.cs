namespace EVRALIX.Controls.GridView;

/// <summary>
/// Contex settings for a particular grid
/// Determines what colum are displayed and how
/// </summary>
public class GridContextSettings
{
    /// <summary>
    /// Gets the type of the context.
    /// </summary>
    /// <value>The type of the context.</value>
    public GridContentsType ContextType { get; private set; }

    /// <summary>
    /// Gets or sets the name of the column.
    /// </summary>
    /// <value>The name of the column.</value>
    public string Name { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether if to show the column in the grid.
    /// </summary>
    /// <value><c>true</c> if to show the column in the grid; otherwise, <c>false</c>.</value>
    public bool ShowInGrid { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextSettings" /> class. Not to be shown in the grid, perhaps used to get
    /// additional values from a row for some internal use.
    /// </summary>
    /// <param name="contextType">Type of the context.</param>
    /// <param name="name">The name.</param>
    public GridContextSettings(GridContentsType contextType, string name)
    {
        // Settings made this way are hidden by default and are meant for reading row values rather
        // than display.
        ContextType = contextType;
        Name = name;
        ShowInGrid = false;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="GridContextSettings" /> class.
    /// </summary>
    /// <param name="contextType">Type of the context.</param>
    /// <param name="name">The name.</param>
    /// <param name="showInGrid">if set to <c>true</c> [show in grid].</param>
    public GridContextSettings(GridContentsType contextType, string name, bool showInGrid)
    {
        // ContextType can only be set here because its setter is private; Name and ShowInGrid may
        // change later.
        ContextType = contextType;
        Name = name;
        ShowInGrid = showInGrid;
    }
}
