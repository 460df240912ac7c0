/*
 * Sends error reports, user identity and timing events to Raygun through the process-wide
 * RaygunClient.Current, and writes each call to the app's logger. SetUserInfo and RemoveUserInfo
 * change the identity attached to later reports, so each report carries the most recently set
 * user. Both exception overloads tag the report as nonfatal and send it without waiting for the
 * upload. The timing methods send pulse events of the NetworkCall or ViewLoaded type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using MvvmCross;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Messages;
using BrineVio.Core.Adapters;
using ILoggerFactory = Microsoft.Extensions.Logging.ILoggerFactory;

namespace BrineVio.Raygun
{
    [Preserve(AllMembers = true)]
    public sealed class RaygunAdapter : INetworkStatsAdapter, IViewStatsAdapter, IExceptionReporterAdapter
    {
        public const string ApiKey = "YOUR_RAYGUN_API_KEY";

        private readonly ILogger<RaygunAdapter> _logger;

        public RaygunAdapter(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<RaygunAdapter>();
        }

        public void SetUserInfo(string userId, string userFullName)
        {
            // Replaces any earlier identity and marks the user as not anonymous.
            RaygunClient.Current.UserInfo = new RaygunIdentifierMessage(userId)
            {
                IsAnonymous = false,
                FullName = userFullName
            };
            _logger.LogDebug($"Set user info; userId = {{0}}; userFullName = {{1}}", userId, userFullName);
        }

        public void RemoveUserInfo()
        {
            // Setting null clears the identity for reports sent afterwards.
            RaygunClient.Current.UserInfo = null;
            _logger.LogDebug("RemoveUserInfo");
        }

        public void Log(Exception e, params string[] tags)
        {
            // Copying keeps the caller's array unchanged. Tags "sync" become "sync", "nonfatal"; a
            // call with no tags sends only "nonfatal". A null array makes ToList throw
            // ArgumentNullException.
            var newTags = tags.ToList();
            newTags.Add("nonfatal");
            // SendInBackground returns before the report is delivered.
            RaygunClient.Current.SendInBackground(e, newTags);
            _logger.LogError($"Log: {{0}}", e.Message);
        }

        public void Log(Exception e, IList<string> tags)
        {
            // Like the params overload, this copies the list so the caller's tags are left
            // unchanged.
            var newTags = tags.ToList();
            newTags.Add("nonfatal");
            RaygunClient.Current.SendInBackground(e, newTags);
            _logger.LogError($"Log: {{0}}", e.Message);
        }

        public void LogNetworkCall(string name, long milliseconds)
        {
            // The milliseconds value is sent as the timing of the named network call.
            RaygunClient.Current.SendPulseTimingEvent(RaygunPulseEventType.NetworkCall, name, milliseconds);
            _logger.LogError($"LogNetworkCall: {{0}}: {{1}} ms", name, milliseconds);
        }

        public void LogViewLoaded(string name, long milliseconds)
        {
            // The milliseconds value is sent as the load time of the named view.
            RaygunClient.Current.SendPulseTimingEvent(RaygunPulseEventType.ViewLoaded, name, milliseconds);
            _logger.LogError($"LogViewLoaded: {{0}}: {{1}} ms", name, milliseconds);
        }
    }
}
