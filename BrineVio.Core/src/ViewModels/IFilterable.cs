/*
 * Lets an item answer whether it matches a text filter string.
 */
namespace BrineVio.Core.ViewModels
{
    public interface IFilterable
    {
        bool SatisfiesTextFilter(string filter);
    }
}
