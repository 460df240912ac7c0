/*
 * Hosts a PDF view for its view model, wiring the view model's reload request so that each request
 * reloads the page's pdfView control.
 */
using System;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using BrineVio.Core.ViewModels.PDF;
using Xamarin.Forms.Xaml;

namespace BrineVio.Core.Views.Pages.PDF
{
    [MvxMasterDetailPagePresentation(MasterDetailPosition.Detail, WrapInNavigationPage = true)]
    public partial class PdfViewerPage : MvxContentPage<PdfViewerViewModel>
    {
        public PdfViewerPage()
        {
            InitializeComponent();
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // ViewModel is assigned by this point, so subscribing here makes every
            // ReloadPdfRequsted raised afterwards trigger a reload.
            ViewModel.ReloadPdfRequsted += Handle_ReloadPdfRequsted;
        }

        void Handle_ReloadPdfRequsted(object sender, EventArgs e)
        {
            pdfView.Reload();
        }
    }
}
