// Stand-in for MvvmCross (not served here): the exception types the container and navigation throw.
using System;

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException(string message)
            : base(message)
        {
        }

        public MvxException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string message)
            : base(message)
        {
        }

        public MvxIoCResolveException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
