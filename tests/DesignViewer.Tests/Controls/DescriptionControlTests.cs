/*
 * Shows a DescriptionControl in a headless window and checks its TextControlViewer text after
 * SetText and after SetSource. A rendered frame confirms that something is actually drawn.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using EVRALIX;
using EVRALIX.Views;
using Xunit;

namespace DesignViewer.Tests.Controls;

public class DescriptionControlTests
{
    /// <summary>
    /// The toolbar art is named in an assembly that is not part of the program
    /// (avares://RalneVel/...); the control must still open and show its text.
    /// </summary>
    [AvaloniaFact]
    public void Opens_without_its_toolbar_art_and_shows_plain_text()
    {
        DescriptionControl control = new DescriptionControl();
        Window window = new Window { Width = 400, Height = 200, Content = control };
        window.Show();

        // The text is set after the window is shown, so the control is already in a live visual
        // tree.
        control.SetText("Replace the pump fuse.");
        var frame = window.CaptureRenderedFrame()!;

        Assert.Equal("Replace the pump fuse.", control.FindControl<TextControlViewer>("textControlViewer")!.Text);
        // More than 50 non-white pixels in the top-left 300 by 40 area show that the text was
        // painted, not just stored.
        Assert.True(FrameProbe.CountNonWhite(frame, new PixelRect(0, 0, 300, 40)) > 50);
    }

    [AvaloniaFact]
    public void Without_a_description_source_the_default_text_replaces_the_old_one()
    {
        DescriptionControl control = new DescriptionControl();
        Window window = new Window { Width = 400, Height = 200, Content = control };
        window.Show();
        control.SetText("Old procedure text.");

        // With the first two arguments null, the third string is expected to replace the earlier
        // text.
        control.SetSource(null, null, "Check the valve seal.", false);

        Assert.Equal("Check the valve seal.", control.FindControl<TextControlViewer>("textControlViewer")!.Text);
    }
}
