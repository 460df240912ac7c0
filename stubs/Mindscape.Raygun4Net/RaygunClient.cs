// Stand-in for Mindscape.Raygun4Net (not served here): the client the app calls. Instead of posting to the
// service it appends each report it would send, as one JSON object a line, to
// LocalApplicationData/BrineVio/raygun.log (on Linux $XDG_DATA_HOME or ~/.local/share).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Mindscape.Raygun4Net.Messages;

namespace Mindscape.Raygun4Net
{
    public partial class RaygunClient
    {
        static readonly object _fileLock = new object();

        string _sessionId;

        /// <summary>The key would go with each report to the service; the local log does not need it.</summary>
        public RaygunClient(string apiKey)
        {
        }

        /// <summary>The client made by Initialize; null before.</summary>
        public static RaygunClient Current { get; private set; }

        public static string LogFilePath => Path.Combine(global::Xamarin.Essentials.StandInFolders.AppData, "raygun.log");

        public RaygunIdentifierMessage UserInfo { get; set; }

        public static RaygunClient Initialize(string apiKey)
        {
            Current = new RaygunClient(apiKey);
            return Current;
        }

        /// <summary>Unhandled exceptions of the process, and unobserved task exceptions, are sent as they happen.</summary>
        public RaygunClient AttachCrashReporting()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                if (e.ExceptionObject is Exception exception)
                    Send(exception, new List<string> { "UnhandledException" });
            };
            TaskScheduler.UnobservedTaskException += (s, e) => Send(e.Exception, new List<string> { "UnobservedTaskException" });
            return this;
        }

        /// <summary>Starts a session for the activity (the Android activity the app passes), reported as a session start.</summary>
        public RaygunClient AttachPulse(object activity)
        {
            _sessionId = Guid.NewGuid().ToString();
            Write(new Dictionary<string, object>
            {
                ["type"] = "session_start",
                ["sessionId"] = _sessionId,
                ["activity"] = activity?.GetType().FullName,
                ["user"] = User()
            });
            return this;
        }

        public void Send(Exception exception, IList<string> tags = null)
        {
            Write(new Dictionary<string, object>
            {
                ["type"] = "crash_report",
                ["machineName"] = Environment.MachineName,
                ["version"] = Assembly.GetEntryAssembly()?.GetName().Version?.ToString(),
                ["error"] = Error(exception),
                ["tags"] = tags?.ToList() ?? new List<string>(),
                ["user"] = User()
            });
        }

        /// <summary>The tags are copied at once, so the caller may change its list afterwards.</summary>
        public Task SendInBackground(Exception exception, IList<string> tags = null)
        {
            var copy = tags?.ToList();
            return Task.Run(() => Send(exception, copy));
        }

        public void SendPulseTimingEvent(RaygunPulseEventType eventType, string name, long milliseconds)
        {
            Write(new Dictionary<string, object>
            {
                ["type"] = "timing",
                ["sessionId"] = _sessionId,
                ["timingType"] = eventType.ToString(),
                ["name"] = name,
                ["milliseconds"] = milliseconds,
                ["user"] = User()
            });
        }

        Dictionary<string, object> User()
        {
            var user = UserInfo;
            if (user == null)
                return null;
            return new Dictionary<string, object>
            {
                ["identifier"] = user.Identifier,
                ["isAnonymous"] = user.IsAnonymous,
                ["fullName"] = user.FullName
            };
        }

        static Dictionary<string, object> Error(Exception exception)
        {
            if (exception == null)
                return null;
            return new Dictionary<string, object>
            {
                ["className"] = exception.GetType().FullName,
                ["message"] = exception.Message,
                ["stackTrace"] = exception.StackTrace,
                ["innerError"] = Error(exception.InnerException)
            };
        }

        void Write(Dictionary<string, object> entry)
        {
            entry["occurredOn"] = DateTime.UtcNow.ToString("o");
            var line = JsonSerializer.Serialize(entry);
            lock (_fileLock)
                File.AppendAllText(LogFilePath, line + Environment.NewLine);
        }
    }
}
