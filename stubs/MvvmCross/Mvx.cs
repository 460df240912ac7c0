// Stand-in for MvvmCross (not served here): the static entry to the IoC container and the
// linker attribute the Droid code puts on its classes. Only the members the code uses.
using System;
using MvvmCross.IoC;

namespace MvvmCross
{
    /// <summary>
    /// Holds the container the setup created (see MvxIoCProvider.Initialize).
    /// </summary>
    public static class Mvx
    {
        public static IMvxIoCProvider IoCProvider { get; internal set; }
    }

    /// <summary>
    /// Marks a type for the linker; nothing reads it here.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }
}
