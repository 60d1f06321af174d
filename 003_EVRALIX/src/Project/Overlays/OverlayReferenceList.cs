namespace EVRALIX.Project.Overlays
{
    public class OverlayReferenceList
    {
    }
}
