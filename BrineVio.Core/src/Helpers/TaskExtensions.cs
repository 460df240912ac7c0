/*
 * Lets callers mark a task as deliberately not awaited; the method body does nothing.
 */
using System.Threading.Tasks;

namespace BrineVio.Core.Helpers
{
    public static class TaskExtensions
    {
        public static void DiscardTask(this Task ignored)
        {
        }
    }
}
