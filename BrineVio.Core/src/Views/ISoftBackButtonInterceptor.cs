/*
 * Lets a view supply the soft back button's title and handle its press.
 */
namespace BrineVio.Core.Views
{
    public interface ISoftBackButtonInterceptor
    {
        string SoftBackButtonTitle { get; }

        void OnSoftBackButtonPressed();
    }
}
