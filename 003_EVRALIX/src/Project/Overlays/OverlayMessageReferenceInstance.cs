namespace EVRALIX.Project.Overlays
{
    public class OverlayMessageReferenceInstance
    {
    }
}
