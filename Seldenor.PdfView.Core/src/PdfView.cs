using System;
using Xamarin.Forms;

namespace Seldenor.PdfView.Core
{
    /// <summary>
    /// Shows the PDF file at FilePath; the platform renderer loads it. AccentColor is the
    /// background behind the pages.
    /// </summary>
    public class PdfView : View
    {
        public static readonly BindableProperty FilePathProperty = BindableProperty.Create(nameof(FilePath),
            typeof(string),
            typeof(PdfView),
            null);

        public static readonly BindableProperty AccentColorProperty = BindableProperty.Create(nameof(AccentColor),
            typeof(Color),
            typeof(PdfView),
            Color.Default);

        public string FilePath
        {
            get { return (string)GetValue(FilePathProperty); }
            set { SetValue(FilePathProperty, value); }
        }

        public Color AccentColor
        {
            get { return (Color)GetValue(AccentColorProperty); }
            set { SetValue(AccentColorProperty, value); }
        }

        /// <summary>
        /// Raised by Reload; the renderer loads the file again.
        /// </summary>
        public event EventHandler ReloadRequested;

        /// <summary>
        /// Loads the same file again, e.g. after it was rewritten under the same path.
        /// </summary>
        public void Reload()
        {
            ReloadRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
