// Stand-in for Rg.Plugins.Popup (not served here): the animation settings a popup page carries. The stand-in
// screen draws no frames, so these hold the settings the pages give and nothing plays them.
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations
{
    public interface IPopupAnimation
    {
    }

    public class MoveAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 300;
        public uint DurationOut { get; set; } = 300;
        public Easing EasingIn { get; set; } = Easing.Linear;
        public Easing EasingOut { get; set; } = Easing.Linear;
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Bottom;
        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Bottom;
        public bool HasBackgroundAnimation { get; set; } = true;
    }

    public class ScaleAnimation : MoveAnimation
    {
        public ScaleAnimation()
        {
            PositionIn = MoveAnimationOptions.Center;
            PositionOut = MoveAnimationOptions.Center;
        }

        public double ScaleIn { get; set; } = 0.8;
        public double ScaleOut { get; set; } = 0.8;
    }
}
