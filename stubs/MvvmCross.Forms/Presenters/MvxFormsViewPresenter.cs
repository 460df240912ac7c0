// Stand-in for MvvmCross.Forms (not served here): the platform presenter of a Forms app. It owns
// the Forms application and hands show/close to the Forms page presenter. The platform presenter
// (Android) derives from MvxFormsViewPresenter.
using System;
using System.Threading.Tasks;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    public interface IMvxFormsViewPresenter : IMvxViewPresenter
    {
        Application FormsApplication { get; set; }

        /// <summary>
        /// Brings the platform view that hosts the Forms pages to the front.
        /// </summary>
        Task<bool> ShowPlatformHost(Type hostViewModel = null);

        /// <summary>
        /// Closes platform views shown over the Forms host.
        /// </summary>
        Task<bool> ClosePlatformViews();
    }

    public interface IMvxFormsPagePresenter : IMvxAttributeViewPresenter
    {
    }

    public class MvxFormsViewPresenter : IMvxFormsViewPresenter
    {
        private IMvxFormsPagePresenter _formsPagePresenter;

        public MvxFormsViewPresenter(Application formsApplication)
        {
            FormsApplication = formsApplication;
        }

        public Application FormsApplication { get; set; }

        /// <summary>
        /// Created on first use and registered as IMvxFormsPagePresenter.
        /// </summary>
        public virtual IMvxFormsPagePresenter FormsPagePresenter
        {
            get
            {
                if (_formsPagePresenter == null)
                {
                    _formsPagePresenter = new MvxFormsPagePresenter(this);
                    Mvx.IoCProvider.RegisterSingleton(_formsPagePresenter);
                }

                return _formsPagePresenter;
            }
            set => _formsPagePresenter = value;
        }

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            return FormsPagePresenter.Show(request);
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            return FormsPagePresenter.Close(viewModel);
        }

        /// <summary>
        /// Without platform views the Forms host is always shown.
        /// </summary>
        public virtual Task<bool> ShowPlatformHost(Type hostViewModel = null)
        {
            return Task.FromResult(true);
        }

        public virtual Task<bool> ClosePlatformViews()
        {
            return Task.FromResult(true);
        }
    }
}
