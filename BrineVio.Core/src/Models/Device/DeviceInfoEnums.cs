namespace BrineVio.Core.Models.Device
{
    public enum DeviceOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// The two platforms the app distinguishes, and Unknown for any other.
    /// </summary>
    public enum OSType
    {
        iOS,
        Android,
        Unknown
    }
}
