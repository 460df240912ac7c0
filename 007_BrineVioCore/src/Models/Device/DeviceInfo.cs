namespace BrineVio.Core.Models.Device
{
    public enum DeviceOrientation
    {
        Portrait,
        Landscape
    }

    /// <summary>
    /// The two platforms the app distinguishes.
    /// </summary>
    public enum OSType
    {
        iOS,
        Android
    }
}
