// Stand-in for MvvmCross (not served here): the binding-context holder the project's popup pages
// keep next to the Xamarin.Forms BindingContext. Bindings themselves are Xamarin.Forms bindings.
using System;

namespace MvvmCross.Binding.BindingContext
{
    public interface IMvxDataConsumer
    {
        object DataContext { get; set; }
    }

    public interface IMvxBindingContext : IMvxDataConsumer
    {
    }

    public interface IMvxBindingContextOwner
    {
        IMvxBindingContext BindingContext { get; set; }
    }

    public class MvxBindingContext : IMvxBindingContext
    {
        public MvxBindingContext()
        {
        }

        public MvxBindingContext(object dataContext)
        {
            DataContext = dataContext;
        }

        public object DataContext { get; set; }
    }

    public class MvxTaskBasedBindingContext : MvxBindingContext, IDisposable
    {
        public void Dispose()
        {
            DataContext = null;
        }
    }

    /// <summary>
    /// A binding set for a target and its source type; the app creates it but binds through XAML.
    /// </summary>
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource>
        where TOwningTarget : class, IMvxBindingContextOwner
    {
        public MvxFluentBindingDescriptionSet(TOwningTarget bindingContextOwner)
        {
            BindingContextOwner = bindingContextOwner;
        }

        public TOwningTarget BindingContextOwner { get; }
    }

    public static class MvxBindingContextOwnerExtensions
    {
        public static MvxFluentBindingDescriptionSet<TOwningTarget, TSource> CreateBindingSet<TOwningTarget, TSource>(this TOwningTarget self)
            where TOwningTarget : class, IMvxBindingContextOwner
        {
            return new MvxFluentBindingDescriptionSet<TOwningTarget, TSource>(self);
        }
    }
}
