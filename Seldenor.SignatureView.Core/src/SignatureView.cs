/*
 * A Xamarin.Forms view with a bindable Color property, which hands JPEG export to whatever
 * delegate is assigned to JpegStreamSource.
 */
using System;
using System.Threading.Tasks;
using System.IO;
using Xamarin.Forms;

namespace Seldenor.SignatureView.Core
{
    public class SignatureView : ContentView
    {
        public SignatureView()
        {}
        
        /// <summary>
        /// Registered with Color.Default as its default value.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(
				nameof(Color),
				typeof(Color),
				typeof(SignatureView),
				Color.Default);

		public Color Color 
        {
			get => (Color) GetValue(ColorProperty);
			set => SetValue(ColorProperty, value);
		}

		public Func<Task<Stream>> JpegStreamSource { get; set; }

		/// <summary>
		/// Throws synchronously if no source is set; otherwise returns the delegate's task without
		/// awaiting it.
		/// </summary>
		public Task<Stream> OpenJpegStreamAsync()
		{
		    if(JpegStreamSource == null) 
            {
				throw new InvalidOperationException($"You cannot request a new JPEG stream, {nameof(JpegStreamSource)} is null");
			}
			return JpegStreamSource();
		}
    }
}
