/*
 * Checks that the collection keeps one entry per original item: adding a second alternate for
 * original 4 replaces alternate 10 with 11 instead of adding a row.
 */
using EVRALIX.Project.Design;
using Xunit;

namespace DesignViewer.Tests.Project;

public class AlternateRepairItemTests
{
    [Fact]
    public void AddingAnItemWhoseOriginalIsListedUpdatesThatEntry()
    {
        var alternates = new AlternateRepairItemCollection();
        alternates.Add(new AlternateRepairItem { OriginalItemID = 4, AlternateItemID = 10 });
        alternates.Add(new AlternateRepairItem { OriginalItemID = 4, AlternateItemID = 11 });

        AlternateRepairItem entry = Assert.Single(alternates);
        Assert.Equal(11, entry.AlternateItemID);
    }
}
