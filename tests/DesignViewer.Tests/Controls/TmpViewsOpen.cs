using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using EVRALIX.Views;
using Xunit;

namespace DesignViewer.Tests.Controls;

public class TmpViewsOpen
{
    [AvaloniaFact] public void InfoPanel() { var w = new Window { Content = new InfoPanelView() }; w.Show(); w.CaptureRenderedFrame(); }
    [AvaloniaFact] public void PropView() { var w = new Window { Content = new InfoPanelPropertyView() }; w.Show(); w.CaptureRenderedFrame(); }
    [AvaloniaFact] public void Load() { var w = new LoadDialog(); w.Show(); w.CaptureRenderedFrame(); }
    [AvaloniaFact] public void Over() { var w = new OverwritePrompt(); w.Show(); w.CaptureRenderedFrame(); }
    [AvaloniaFact] public void OverYN() { var w = new OverwritePromptYesNo("x"); w.Show(); w.CaptureRenderedFrame(); }
    [AvaloniaFact] public void Pdf() { var w = new Window { Content = new PDFViewBox2() }; w.Show(); w.CaptureRenderedFrame(); }
    [AvaloniaFact] public void Status() { var c = new DiagMLLoadStatusControl(); var w = new Window { Content = c }; w.Show(); c.RefreshItems(); w.CaptureRenderedFrame(); Assert.Equal(18, c.DatumItems.Count); }
    [AvaloniaFact] public void FgGrid() { var w = new Window { Content = new FaultGroupTreeGrid() }; w.Show(); w.CaptureRenderedFrame(); }
    [AvaloniaFact] public void Table() { var w = new Window { Content = new InfoTableView() }; w.Show(); w.CaptureRenderedFrame(); }
}
