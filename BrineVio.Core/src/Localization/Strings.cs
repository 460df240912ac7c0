/*
 * Constants that name string resources, grouped in regions by page. Because nameof makes each
 * value equal to the constant's own name, renaming a constant also changes the key that is looked
 * up, so the matching AppStrings entry has to be renamed with it.
 */
namespace BrineVio.Core
{
    /// <summary>
    /// Keys of the AppStrings resources that view models read through Resources[...]. Each value
    /// is the key's own name. It sits in the root namespace so every view model sees it.
    /// </summary>
    public static class Strings
    {
        #region Drawing

        /// <summary>
        /// The Drawing keys cover the page's loading and error dialogs, plus the save prompt's
        /// title, message and its three choices: ok, cancel and don't.
        /// </summary>
        public const string DrawingPageDialogLoading = nameof(DrawingPageDialogLoading);
        public const string DrawingPageDialogError = nameof(DrawingPageDialogError);
        public const string DrawingPageDialogErrorSaving = nameof(DrawingPageDialogErrorSaving);
        public const string DrawingPageDialogOk = nameof(DrawingPageDialogOk);
        public const string DrawingPageDialogSaveOk = nameof(DrawingPageDialogSaveOk);
        public const string DrawingPageDialogSaveCancel = nameof(DrawingPageDialogSaveCancel);
        public const string DrawingPageDialogSaveDont = nameof(DrawingPageDialogSaveDont);
        public const string DrawingPageDialogSaveTitle = nameof(DrawingPageDialogSaveTitle);
        public const string DrawingPageDialogSaveMessage = nameof(DrawingPageDialogSaveMessage);

        #endregion // Drawing

        #region Main

        public const string MainPageMenuProjectList = nameof(MainPageMenuProjectList);
        public const string MainPageMenuSettings = nameof(MainPageMenuSettings);

        #endregion // Main

        #region PDF

        /// <summary>
        /// These keys cover the PDF page's email subject and the two texts of its signature error
        /// dialog.
        /// </summary>
        public const string ProjectDataPdfPageDataEmailSubject = nameof(ProjectDataPdfPageDataEmailSubject);
        public const string ProjectDataPdfPageDialogSignatureErrorIs = nameof(ProjectDataPdfPageDialogSignatureErrorIs);
        public const string ProjectDataPdfPageDialogSignatureError = nameof(ProjectDataPdfPageDialogSignatureError);

        #endregion // PDF
    }
}
