/*
 * Defines a Xamarin.Forms view that describes a drawing surface through bindable properties (tint
 * color, file path, busy flag and a read-only empty flag) together with save and close actions.
 * InvokeSave and InvokeClose first run the bound command when it can execute and then raise the
 * matching event. JPEG output is delegated to whatever function is assigned to JpegSaveInvoker.
 * IsEmpty can be changed from outside only through SetIsEmpty, because its setter is private and
 * goes through a read-only key.
 */
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Seldenor.DrawingView.Core
{
    public class DrawingView : View
    {
        public Color TintColor
        {
            get => (Color)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }

        
        public event EventHandler<EventArgs> SaveClicked;

        public ICommand SaveCommand
        {
            get => (ICommand)GetValue(SaveCommandProperty);
            set => SetValue(SaveCommandProperty, value);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void InvokeSave()
        {
            var command = SaveCommand;
            // CanExecute is asked with a null parameter; if it returns false, the command is
            // skipped.
            if(command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
            
            // Raised whether or not a command was bound or executed, and always after the command
            // has run.
            SaveClicked?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stays null until something assigns it, which makes SaveJpegIntoStreamAsync throw.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Func<Stream, float, Task> JpegSaveInvoker { get; set; }

        public Task SaveJpegIntoStreamAsync(Stream stream, float compressionQuality)
        {
            // Copying to a local means a reassignment to null between the check and the call
            // cannot cause a NullReferenceException.
            var jpegIntoStreamInvoker = JpegSaveInvoker;
            if(jpegIntoStreamInvoker == null)
            {
                throw new InvalidOperationException("You cannot request a new JPEG stream, JpegStreamSource is null");
            }

            // The invoker's task is returned without awaiting, so failures inside it surface where
            // the caller awaits.
            return jpegIntoStreamInvoker(stream, compressionQuality);
        }

        public event EventHandler<EventArgs> CloseClicked;

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void InvokeClose()
        {
            var command = CloseCommand;
            // Same order as InvokeSave: the command runs first, then CloseClicked fires
            // regardless.
            if(command != null && command.CanExecute(null))
            {
                command.Execute(null);
            }
            
            CloseClicked?.Invoke(this, EventArgs.Empty);
        }

        public String FilePath 
        {
            get => (String)GetValue(FilePathProperty); 
            set => SetValue(FilePathProperty, value); 
        }


        public bool IsEmpty 
        { 
            get => (bool)GetValue(IsEmptyProperty); 
            // A read-only bindable property can only be written through its key, not through the
            // public IsEmptyProperty.
            private set => SetValue(IsEmptyPropertyKey, value); 
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetIsEmpty(bool value)
        {
            IsEmpty = value;
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }
    
        public static readonly BindableProperty TintColorProperty = BindableProperty.Create(
            propertyName: nameof(TintColor),
            returnType: typeof(Color),
            declaringType: typeof(DrawingView),
            defaultValue: Color.LightGray);

        public static readonly BindableProperty SaveCommandProperty = BindableProperty.Create(
            propertyName: nameof(SaveCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(DrawingView));

        public static readonly BindableProperty CloseCommandProperty = BindableProperty.Create(
            propertyName: nameof(CloseCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(DrawingView));

        public static readonly BindableProperty FilePathProperty = BindableProperty.Create(
            propertyName: nameof(FilePath),
            returnType: typeof(String),
            declaringType: typeof(DrawingView));

        /// <summary>
        /// Defaults to true, so the view reports empty until SetIsEmpty(false) is called.
        /// </summary>
        private static readonly BindablePropertyKey IsEmptyPropertyKey = BindableProperty.CreateReadOnly(
            propertyName: nameof(IsEmpty),
            returnType: typeof(bool),
            declaringType: typeof(DrawingView),
            defaultValue: true);

        /// <summary>
        /// Exposed so IsEmpty can be read and bound; writes to it still require the private key.
        /// </summary>
        public static readonly BindableProperty IsEmptyProperty = IsEmptyPropertyKey.BindableProperty;

        /// <summary>
        /// Defaults to false and is publicly settable.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(
           propertyName: nameof(IsBusy),
           returnType: typeof(bool),
           declaringType: typeof(DrawingView),
           defaultValue: false);
    }
}
