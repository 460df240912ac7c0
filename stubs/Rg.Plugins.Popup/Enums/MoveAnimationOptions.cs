// Stand-in for Rg.Plugins.Popup (not served here): where a popup moves in from and out to.
namespace Rg.Plugins.Popup.Enums
{
    public enum MoveAnimationOptions
    {
        Center,
        Left,
        Right,
        Top,
        Bottom
    }
}
