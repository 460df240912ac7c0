/*
 * Gives a view a bindable TakePhotoCommand so a view model can bind an ICommand to it; this class
 * only stores and returns the command without executing it.
 */
using System.Windows.Input;

using Xamarin.Forms;

namespace Seldenor.CameraView.Core
{
    public class CameraView : View
    {
        public static readonly BindableProperty TakePhotoCommandProperty =
            BindableProperty.Create(
                nameof(TakePhotoCommand),
                typeof(ICommand),
                typeof(CameraView));

        public ICommand TakePhotoCommand
        {
            get => (ICommand)this.GetValue(TakePhotoCommandProperty);
            set => this.SetValue(TakePhotoCommandProperty, value);
        }
    }
}
