// Stand-in for MvvmCross.Forms (not served here): the Xamarin.Forms application base the app's XAML
// root derives from.
using Xamarin.Forms;

namespace MvvmCross.Forms.Core
{
    public class MvxFormsApplication : Application
    {
    }
}
