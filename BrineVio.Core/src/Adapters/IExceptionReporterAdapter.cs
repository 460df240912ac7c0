/*
 * Declares an exception reporter contract that sets or clears user identity and logs exceptions
 * with tags, passed as a list or a params array.
 */
using System;
using System.Collections.Generic;

namespace BrineVio.Core.Adapters
{
    public interface IExceptionReporterAdapter
    {
        void SetUserInfo(string userId, string userFullName);

        void RemoveUserInfo();

        void Log(Exception e, IList<string> tags);

        void Log(Exception e, params string[] tags);
    }
}
