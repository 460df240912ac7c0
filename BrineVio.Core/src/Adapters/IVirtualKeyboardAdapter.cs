/*
 * Declares a virtual keyboard contract: an appearing event carrying a bool, plus animation
 * duration and height.
 */
using System;

namespace BrineVio.Core.Adapters
{
    public interface IVirtualKeyboardAdapter
    {
        event EventHandler<bool> Appearing;

        float AnimationDuration { get; }

        float Height { get; }
    }
}
