/*
 * Tests that a FormattedTextField replaces each bracketed name in its Format with that sub-field's
 * value when it fills a DataFieldRange, and copies other text as it is.
 */
using EVRALIX.DataConverters.MSWordReports.DataFields;
using Xunit;

namespace DesignViewer.Tests.DataConverters;

public class MSWordReportsTests
{
    [Theory]
    [InlineData("Part [Part] of [Unit].", "Part Pump of Rig 2.")]
    [InlineData("[Part] of [Unit", "Pump of [Unit")]
    [InlineData("No fields here", "No fields here")]
    public void FormattedFieldFillsBookmarkWithTextAndSubFieldValues(string format, string expected)
    {
        var field = new FormattedTextField { Format = format };
        // Sub-fields exist only for names that appear in brackets, so the checks skip the value
        // assignment when Find returns nothing.
        if (field.Fields.Find("Part") is ExplicitDataField part)
            part.FieldValue = "Pump";
        if (field.Fields.Find("Unit") is ExplicitDataField unit)
            unit.FieldValue = "Rig 2";
        var bookmark = new DataFieldRange();

        field.FillValue(bookmark);

        Assert.Equal(expected, bookmark.Text);
    }
}
