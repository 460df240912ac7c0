/*
 * Android view presenter whose Forms page presenter is built on first read as an
 * ExtendedMvxFormsPagePresenter that wraps this presenter.
 */
using System.Collections.Generic;
using System.Reflection;
using MvvmCross.Forms.Platforms.Android.Presenters;
using BrineVio.Core.Views;
using MvvmCross;
using MvvmCross.Forms.Presenters;
using Xamarin.Forms;

namespace BrineVio.Droid
{
    [Preserve(AllMembers = true)]
	public class ExtendedMvxFormsAndroidViewPresenter : MvxFormsAndroidViewPresenter
	{
		private IMvxFormsPagePresenter _formsPagePresenter;

		public ExtendedMvxFormsAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies, Application formsApplication) : base(androidViewAssemblies, formsApplication)
		{
		}

		public override IMvxFormsPagePresenter FormsPagePresenter
		{
			get
			{
				if (_formsPagePresenter is null)
				{
					_formsPagePresenter = new ExtendedMvxFormsPagePresenter(this);
					// Runs whenever the field is null, so after the first read, IoC resolves of
					// the page presenter return the same object this getter returns until the
					// setter replaces it.
					Mvx.IoCProvider.RegisterSingleton(_formsPagePresenter);
				}

				return _formsPagePresenter;
			}
			set => _formsPagePresenter = value;
		}
	}
}
