using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    /// <summary>
    /// Extended list view.
    /// </summary>
    public class ExtendedListView : ListView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:BrineVio.Core.Views.ExtendedListView"/> class.
        /// </summary>
        /// <remarks>
        /// Sorry for <see cref="ListViewCachingStrategy.RecycleElement"/>.
        /// It helps us to avoid wrong binding.
        /// </remarks>
        public ExtendedListView() : base(ListViewCachingStrategy.RecycleElement)
        {
        }
    }
}
