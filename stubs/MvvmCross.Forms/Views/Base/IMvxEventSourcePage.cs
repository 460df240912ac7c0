// Stand-in for MvvmCross.Forms (not served here): the lifecycle events a page raises so MvvmCross
// can follow it (the project's popup page implements them).
using System;

namespace MvvmCross.Forms.Views.Base
{
    public interface IMvxEventSourceElement
    {
        event EventHandler BindingContextChangedCalled;
    }

    public interface IMvxEventSourcePage : IMvxEventSourceElement
    {
    }
}
