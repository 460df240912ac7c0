// Stand-in for MvvmCross (not served here): a presenter that picks how to show a view from the
// presentation attribute on the view type, through a table of show/close actions per attribute type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Exceptions;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Presenters
{
    public interface IMvxViewPresenter
    {
        Task<bool> Show(MvxViewModelRequest request);

        Task<bool> Close(IMvxViewModel viewModel);
    }

    public class MvxPresentationAttributeAction
    {
        public Func<Type, IMvxPresentationAttribute, MvxViewModelRequest, Task<bool>> ShowAction { get; set; }

        public Func<IMvxViewModel, IMvxPresentationAttribute, Task<bool>> CloseAction { get; set; }
    }

    public interface IMvxAttributeViewPresenter : IMvxViewPresenter
    {
    }

    public abstract class MvxAttributeViewPresenter : IMvxAttributeViewPresenter
    {
        private IDictionary<Type, MvxPresentationAttributeAction> _attributeTypesToActionsDictionary;
        private IMvxViewsContainer _viewsContainer;

        /// <summary>
        /// Filled by RegisterAttributeTypes on first use.
        /// </summary>
        public IDictionary<Type, MvxPresentationAttributeAction> AttributeTypesToActionsDictionary
        {
            get
            {
                if (_attributeTypesToActionsDictionary == null)
                {
                    _attributeTypesToActionsDictionary = new Dictionary<Type, MvxPresentationAttributeAction>();
                    RegisterAttributeTypes();
                }

                return _attributeTypesToActionsDictionary;
            }
        }

        protected IMvxViewsContainer ViewsContainer
        {
            get => _viewsContainer ??= Mvx.IoCProvider.Resolve<IMvxViewsContainer>();
            set => _viewsContainer = value;
        }

        public abstract void RegisterAttributeTypes();

        /// <summary>
        /// The attribute for a view type that carries none.
        /// </summary>
        public abstract MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType);

        public virtual Task<bool> Show(MvxViewModelRequest request)
        {
            var viewType = ViewsContainer.GetViewType(request.ViewModelType);
            var attribute = GetPresentationAttribute(request.ViewModelType, viewType);
            return GetAction(attribute).ShowAction(viewType, attribute, request);
        }

        public virtual Task<bool> Close(IMvxViewModel viewModel)
        {
            var viewModelType = viewModel.GetType();
            var attribute = GetPresentationAttribute(viewModelType, ViewsContainer.GetViewType(viewModelType));
            return GetAction(attribute).CloseAction(viewModel, attribute);
        }

        /// <summary>
        /// The attribute on the view type, else the one CreatePresentationAttribute makes; it is told
        /// its view and view-model types.
        /// </summary>
        public virtual MvxBasePresentationAttribute GetPresentationAttribute(Type viewModelType, Type viewType)
        {
            var attribute = viewType.GetCustomAttributes<MvxBasePresentationAttribute>(true).FirstOrDefault();
            if (attribute == null)
            {
                return CreatePresentationAttribute(viewModelType, viewType);
            }

            attribute.ViewType = viewType;
            attribute.ViewModelType = viewModelType;
            return attribute;
        }

        private MvxPresentationAttributeAction GetAction(MvxBasePresentationAttribute attribute)
        {
            // An attribute subclass without its own entry uses its nearest registered base type.
            for (var type = attribute.GetType(); type != null; type = type.BaseType)
            {
                if (AttributeTypesToActionsDictionary.TryGetValue(type, out var action))
                {
                    return action;
                }
            }

            throw new MvxException($"No presentation action is registered for {attribute.GetType().Name}");
        }
    }
}

namespace MvvmCross.Presenters.Attributes
{
    public interface IMvxPresentationAttribute
    {
    }

    public abstract class MvxBasePresentationAttribute : Attribute, IMvxPresentationAttribute
    {
        public Type ViewType { get; set; }

        public Type ViewModelType { get; set; }
    }
}
