// Stand-in for Mindscape.Raygun4Net (not served here). The Android app imports the namespace
// Mindscape.Raygun4Net.Xamarin and uses nothing from it; a namespace needs a type before it can be imported.
namespace Mindscape.Raygun4Net.Xamarin
{
    internal static class NamespacePlaceholder
    {
    }
}
