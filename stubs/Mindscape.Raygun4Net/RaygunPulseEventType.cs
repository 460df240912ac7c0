// Stand-in for Mindscape.Raygun4Net (not served here): the kinds of timing the app reports.
namespace Mindscape.Raygun4Net
{
    public enum RaygunPulseEventType
    {
        ViewLoaded,
        NetworkCall
    }
}
