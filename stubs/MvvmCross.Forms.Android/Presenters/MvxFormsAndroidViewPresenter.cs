// Stand-in for MvvmCross.Forms (not served here): the Android presenter of a Forms app. The Forms pages are
// shown by the Forms page presenter inside the one Forms activity, so this adds nothing to the Forms presenter
// but the Android view assemblies.
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Forms.Presenters;
using MvvmCross.Platforms.Android.Presenters;
using Xamarin.Forms;

namespace MvvmCross.Forms.Platforms.Android.Presenters
{
    public class MvxFormsAndroidViewPresenter : MvxFormsViewPresenter, IMvxAndroidViewPresenter
    {
        public MvxFormsAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies, Application formsApplication)
            : base(formsApplication)
        {
            AndroidViewAssemblies = androidViewAssemblies;
        }

        /// <summary>The assemblies the setup names as holding the views.</summary>
        public IEnumerable<Assembly> AndroidViewAssemblies { get; }
    }
}
