/*
 * Gives a content page a bindable TakePhotoCommand so a view model can supply an ICommand through
 * data binding; this class only stores and returns it, never executing it.
 */
using System.Windows.Input;

using Xamarin.Forms;

namespace Seldenor.CameraView.Core
{
    public class CameraPage : ContentPage
    {
        public static readonly BindableProperty TakePhotoCommandProperty =
            BindableProperty.Create(
                nameof(TakePhotoCommand),
                typeof(ICommand),
                typeof(CameraPage));

        public ICommand TakePhotoCommand
        {
            get => (ICommand)this.GetValue(TakePhotoCommandProperty);
            set => this.SetValue(TakePhotoCommandProperty, value);
        }
    }
}
