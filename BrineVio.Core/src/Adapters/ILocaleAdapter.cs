/*
 * Declares a contract that exposes the current culture as a CultureInfo.
 */
using System.Globalization;

namespace BrineVio.Core.Adapters
{
    public interface ILocaleAdapter
    {
        CultureInfo CurrentCultureInfo { get; }
    }
}
