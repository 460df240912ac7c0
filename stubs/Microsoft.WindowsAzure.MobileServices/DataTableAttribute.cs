// Stand-in for the Azure Mobile Apps client (not served): the attribute naming a model's table.
using System;

namespace Microsoft.WindowsAzure.MobileServices
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class DataTableAttribute : Attribute
    {
        public DataTableAttribute(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public string Name { get; }
    }
}
