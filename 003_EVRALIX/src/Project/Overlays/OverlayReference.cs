namespace EVRALIX.Project.Overlays
{
    public class OverlayReference
    {
    }
}
