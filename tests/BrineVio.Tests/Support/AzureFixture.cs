using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using BrineVio.Core.Adapters;
using BrineVio.Core.AResources.Constants;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.API;
using BrineVio.Core.Models.Azure.Filters;
using BrineVio.Core.Services.Azure;
using BrineVio.Core.Services.Pictures;
using BrineVio.Core.Services.Projects;
using BrineVio.Droid.Adapters;
using BrineVio.Raygun;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Mindscape.Raygun4Net;
using Xamarin.Essentials.Implementation;

namespace BrineVio.Tests.Support
{
    /// <summary>
    /// The app's Azure services built as AusmassCoreApp and Setup build them, for a stored user u1/4711/DOM1, with
    /// the sync store and photos in a new HOME and the hosts of Constants pointed (STANDIN_HOSTS) at the seeded
    /// tables server and, when asked, Azurite.
    /// </summary>
    public sealed class AzureApp : IDisposable
    {
        private static readonly string[] Vars = { "HOME", "XDG_DATA_HOME", "STANDIN_HOSTS" };
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the values from before
        /// HOME and the others are changed; Dispose restores them by index, and a variable that was
        /// unset is set back to null.
        /// </summary>
        private readonly string[] _saved = Array.ConvertAll(Vars, Environment.GetEnvironmentVariable);

        public StandInProcess Tables { get; private set; }
        public StandInProcess Blobs { get; }
        public SettingsAdapter Settings { get; }
        public AzureEasyTablesService EasyTables { get; }
        public PicturesService Pictures { get; }
        public ProjectsService Projects { get; }
        public AzureSyncService Sync { get; }
        public SyncIndicator Indicator { get; } = new SyncIndicator();
        public IAzureSyncFilterable Filter => Settings.GetAzureSyncFilter();

        public AzureApp(string seedJson = null, bool blobs = false)
        {
            // Each instance gets its own HOME, so the sync store and photos of one test never
            // reach another.
            var home = Repo.TempFolder();
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(home, "data"));
            if (seedJson != null)
            {
                var seed = Path.Combine(home, "seed.json");
                File.WriteAllText(seed, seedJson);
                Tables = StandInProcess.Servers("--tables-db", Path.Combine(home, "tables.db"), "--seed", seed);
            }
            Blobs = blobs ? StandInProcess.Azurite() : null;
            // The value has the form "host=url;host=url", one pair each for the mobile app host
            // and the blob host, taken from the Constants URLs.
            Environment.SetEnvironmentVariable("STANDIN_HOSTS",
                $"{new Uri(Constants.AzureMobileAppUrl).Host}={Tables?.BaseUrl ?? "http://127.0.0.1:1"};"
                + $"{new Uri(Constants.AzureBlobServiceUrl).Host}={Blobs?.BaseUrl ?? "http://127.0.0.1:1"}");

            var log = NullLoggerFactory.Instance;
            RaygunClient.Initialize(RaygunAdapter.ApiKey);
            var raygun = new RaygunAdapter(log);
            Settings = new SettingsAdapter(new PreferencesImplementation(), new InMemorySettings());
            // Filter is read from these settings on every access, so the sync filter follows this
            // stored user u1 (AdrNr 4711, domain DOM1).
            Settings.SaveUserInformation("login", "secret",
                new LoginResponseModel { Data = new LoginResponseModel.DataModel { Username = "u1", AdrNr = 4711 } },
                new LoginResponseModel.DomainModel { Name = "DOM1" });

            var http = new NativeHttpAdapter();
            var connectivity = new ConnectivityImplementation();
            var locale = new LocaleAdapter(new DeviceInfoAdapter(), raygun, log.CreateLogger<LocaleAdapter>());
            // EasyTables is shared by Pictures, Projects and Sync, and blobService by Pictures and
            // Sync. Indicator is handed to Sync so tests can read its Started count.
            EasyTables = new AzureEasyTablesService(log.CreateLogger<AzureEasyTablesService>(), http);
            var blobService = new AzureBlobStorageService(log.CreateLogger<AzureBlobStorageService>(), http);
            Pictures = new PicturesService(EasyTables, blobService, new LocalFileStorageAdapter(), connectivity, locale, log.CreateLogger<PicturesService>());
            Projects = new ProjectsService(log.CreateLogger<ProjectsService>(), EasyTables, Settings);
            Sync = new AzureSyncService(log.CreateLogger<AzureSyncService>(), EasyTables, blobService, Pictures,
                new AzureTablesFilterFactory(), connectivity, locale, Indicator, raygun);
        }

        /// <summary>GET on the tables server, as its JSON text.</summary>
        public async Task<string> ServerAsync(string path)
        {
            // Needs a running tables server: after StopTables, or without seed data, Tables is
            // null and this fails.
            using (var client = new HttpClient())
            {
                return await client.GetStringAsync(Tables.BaseUrl + path);
            }
        }

        /// <summary>Stops the tables server, as when it cannot be reached.</summary>
        public void StopTables()
        {
            Tables.Dispose();
            // Nulling Tables keeps Dispose from disposing the server a second time. STANDIN_HOSTS
            // still names its old port, so later calls find nothing there.
            Tables = null;
        }

        public void Dispose()
        {
            // The tables service is disposed before the servers are stopped, and the environment
            // is restored last.
            EasyTables.Dispose();
            Tables?.Dispose();
            Blobs?.Dispose();
            for (var i = 0; i < Vars.Length; i++)
            {
                Environment.SetEnvironmentVariable(Vars[i], _saved[i]);
            }
        }
    }

    /// <summary>The sync indicator (an Android notification on the device), counting how often it was switched on.</summary>
    public sealed class SyncIndicator : IActivityIndicatorViewAdapter
    {
        private bool _isRunning;

        public int Started { get; private set; }

        public bool IsRunning
        {
            get => _isRunning;
            set
            {
                // Only a change from off to on counts. Setting true, true gives 1; true, false,
                // true gives 2.
                Started += value && !_isRunning ? 1 : 0;
                _isRunning = value;
            }
        }
    }
}
