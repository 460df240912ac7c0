/*
 * Declares a read-only device information contract: screen, status bar and soft button bar sizes
 * in points, orientation, nullable safe area insets, device and OS details, and the device
 * language.
 */
using BrineVio.Core.Models.Device;

namespace BrineVio.Core.Adapters
{
    public interface IDeviceInfoAdapter
    {
        float ScreenWidthInPoints { get; }

        float ScreenHeightInPoints { get; }

        float StatusBarHeightInPoints { get; }

        float SoftButtonsBarHeightInPoints { get; }

        float SoftButtonsBarWidthInPoints { get; }

        DeviceOrientation Orientation { get; }

        Thickness<float>? SafeAreaInsets { get; }

        DeviceInfo DeviceInfo { get; }

        OSInfo OSInfo { get; }

        string DeviceLanguage { get; }
    }
}
