/*
 * Calls a non-public instance method by name through reflection and returns the method's result,
 * or null when no such method is found.
 */
namespace BrineVio.Core.Helpers
{
    using System;
    using System.Reflection;

    public static class AccessExtensions
    {
        public static object Call(this object self, string methodName, params object[] args)
        {
            // Searches the runtime type, so a private method declared only on a base class needs
            // the overload that takes that base type.
            return Call(self, self.GetType(), methodName, args);
        }

        public static object Call(this object self, Type type, string methodName, params object[] args)
        {
            var method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);
            if (method != null)
                return method.Invoke(self, args);
            return null;
        }
    }
}
