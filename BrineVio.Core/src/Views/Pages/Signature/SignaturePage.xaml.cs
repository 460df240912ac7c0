/*
 * Popup page for drawing a signature: once the view model is set it receives a delegate that reads
 * the drawing as a JPEG stream, and each layout pass resizes the frame and drawing area to the
 * popup width.
 */
using MvvmCross.Forms.Views;

using Rg.Plugins.Popup.Pages;

using BrineVio.Core.ViewModels.Signature;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.Signature
{
	public partial class SignaturePage : MvxPopupPage<SignatureViewModel>
	{
		public SignaturePage()
		{
			InitializeComponent();
		}

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();

			// The lambda reads the drawing only when invoked, so it captures whatever is drawn at
			// that time.
			ViewModel.SingatureJpegProvider = () => signatureView.OpenJpegStreamAsync();
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			if (width > 0 && height > 0)
			{
				// Above 450 the sizes are fixed; at width 400 the frame gets 320 and the drawing
				// area 240.
				if (width > 450)
				{
					frameContent.WidthRequest = 400;
					signatureView.HeightRequest = 300;
				}
				else
				{
					frameContent.WidthRequest = width * 0.8;
					signatureView.HeightRequest = width * 0.6;
				}
			}

			base.OnSizeAllocated(width, height);
		}
	}
}
