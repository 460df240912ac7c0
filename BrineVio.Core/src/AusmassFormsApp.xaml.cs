/*
 * Starts the Forms app: routes framework log output to a logger, loads the XAML, then adds a
 * column-width resource.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

using Seldenor.Fonts;
using Seldenor.FormsKit;

using MvvmCross.Forms.Core;
using BrineVio.Core.Views.ValueConverters;
using Microsoft.Extensions.Logging;

namespace BrineVio.Core
{
    public partial class AusmassFormsApp : MvxFormsApplication
    {
        private ILogger<AusmassFormsApp> Logger { get; }

        public AusmassFormsApp()
        {
            // Needs an ILoggerFactory already registered in the MvvmCross container.
            Logger = MvvmCross.Mvx.IoCProvider.Resolve<ILoggerFactory>().CreateLogger<AusmassFormsApp>();
            // Added before InitializeComponent so messages raised while loading the XAML are
            // logged too; the category is dropped.
            Log.Listeners.Add(new DelegateLogListener((category, message) => Logger.LogError("Binding error: " + message)));
            InitializeComponent();
            Resources["measurementColumnWidth"] = this.OnPlatform(80d, 82d);
        }
    }
}
