// Stand-in for MvvmCross (not served here): builds view models through the container and runs the
// start of their lifecycle.
using MvvmCross.Exceptions;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);

        IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null);
    }

    /// <summary>
    /// Named by the linker file; this loader builds view models through Mvx.IoCProvider.
    /// </summary>
    public interface IMvxViewModelLocatorCollection
    {
    }

    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public MvxViewModelLoader(IMvxViewModelLocatorCollection locatorCollection = null)
        {
        }

        /// <summary>
        /// An instance request gives back its instance; otherwise the view model is constructed,
        /// Prepare() runs, and Initialize() is started without waiting (see InitializeTask).
        /// </summary>
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest)
            {
                return instanceRequest.ViewModelInstance;
            }

            var viewModel = Construct(request);
            viewModel.Prepare();
            Start(viewModel);
            return viewModel;
        }

        /// <summary>
        /// As above, with Prepare(param) after Prepare().
        /// </summary>
        public IMvxViewModel LoadViewModel<TParameter>(MvxViewModelRequest request, TParameter param, IMvxBundle savedState, IMvxNavigateEventArgs navigationArgs = null)
        {
            if (request is MvxViewModelInstanceRequest instanceRequest)
            {
                return instanceRequest.ViewModelInstance;
            }

            var viewModel = Construct(request);
            if (!(viewModel is IMvxViewModel<TParameter> withParameter))
            {
                throw new MvxException($"{request.ViewModelType.FullName} does not take a {typeof(TParameter).Name} parameter");
            }

            viewModel.Prepare();
            withParameter.Prepare(param);
            Start(viewModel);
            return viewModel;
        }

        private static IMvxViewModel Construct(MvxViewModelRequest request)
        {
            return (IMvxViewModel)Mvx.IoCProvider.IoCConstruct(request.ViewModelType);
        }

        private static void Start(IMvxViewModel viewModel)
        {
            viewModel.InitializeTask = MvxNotifyTask.Create(viewModel.Initialize);
        }
    }
}
