// Stand-in for Rg.Plugins.Popup (not served here). The platform part (Popup.Init for an Android activity)
// is added to this partial class by the Android stand-in.
namespace Rg.Plugins.Popup
{
    public static partial class Popup
    {
    }
}
