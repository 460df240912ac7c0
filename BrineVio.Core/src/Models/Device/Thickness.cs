namespace BrineVio.Core.Models.Device
{
    /// <summary>
    /// Essentially an extremely simple alternative to the Xamarin.Forms Thickness,
    /// which we can't use in the Core PCL because it would cause a dependency cycle.
    /// (Specifically, we can't have a dependency on Xamarin.Forms.Core, however not
    /// even the code in Xamarin.Forms repo is ready for separating this part out (see
    /// https://github.com/xamarin/Xamarin.Forms/issues/8647 for details)).
    /// </summary>
    public struct Thickness<T>
    {
        /// <summary>
        /// Public mutable fields on a struct. Assignment copies the whole struct, so changing a
        /// copy leaves the original unchanged.
        /// </summary>
        public T Left;
        public T Top;
        public T Right;
        public T Bottom;
    }
}
