/*
 * Describes the hardware and operating system in objects that cannot change, and adds version
 * checks on the OS description. DeviceInfo requires all three strings, while OSInfo requires a
 * version name but accepts a null Version.
 */
using System;

namespace BrineVio.Core.Models.Device
{

  public sealed class DeviceInfo
  {
    public string CodeName { get; }
    public string Manufacturer { get; }
    public string Model { get; }

    public DeviceInfo(string manufacturer, string model, string codeName)
    {
      Manufacturer = manufacturer ?? throw new ArgumentNullException(nameof(manufacturer));
      Model = model ?? throw new ArgumentNullException(nameof(model));
      CodeName = codeName ?? throw new ArgumentNullException(nameof(codeName));
    }
  }

  public sealed class OSInfo
  {
    public OSType Type { get; }
    public string VersionName { get; }
    public Version Version { get; }

    public OSInfo(OSType osType, string versionName, Version version)
    {
      Type = osType;
      VersionName = versionName ?? throw new ArgumentNullException(nameof(versionName));
      Version = version;
    }
  }

  public static class OSInfoExtensions
  {
    /// <summary>
    /// True only for Android with Version.Major of 21 or more, so Major 20 gives false and any iOS
    /// value gives false whatever its number.
    /// </summary>
    public static bool IsAndroidLollipopOrNewer(this OSInfo info)
    {
      const int API_21 = 21;
      return info.Type == OSType.Android && info.Version.Major >= API_21;
    }

    /// <summary>
    /// Same pattern for iOS with a threshold of 11, so 11.0 and 12.4 pass and 10.3 does not.
    /// </summary>
    public static bool Is_iOS11_OrNewer(this OSInfo info)
    {
      const int VERSION_11 = 11;
      return info.Type == OSType.iOS && info.Version.Major >= VERSION_11;
    }
  }
}
