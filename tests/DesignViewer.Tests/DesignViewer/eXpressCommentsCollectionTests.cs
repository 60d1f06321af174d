using DesignViewer.Commenting;
using Xunit;

namespace DesignViewer.Tests.DesignViewer;

/// <summary>
/// Redline files as the program loads them through File > Load Redline File.
/// </summary>
public sealed class eXpressCommentsCollectionTests : IDisposable
{
    private readonly string _file = Path.Combine(Path.GetTempPath(), "Redlines-" + Guid.NewGuid().ToString("N") + ".xml");

    public void Dispose()
    {
        File.Delete(_file);
    }

    [Fact]
    public void AStoredCommentsBucketIsFoundByItsModelIDAfterLoading()
    {
        // The HashCode was written by an earlier run of the program.
        File.WriteAllText(_file, "<EDVRedlines><CommentsHashList HashCode=\"12345\"><RedLines><ModelID>M1</ModelID></RedLines></CommentsHashList></EDVRedlines>");

        eXpressCommentsCollection redlines = eXpressCommentsCollection.LoadXML(_file, Path.GetTempPath())!;

        Assert.Same(Assert.Single(redlines), redlines.FindByModelID("M1"));
    }
}
