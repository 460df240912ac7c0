namespace BrineVio.Core.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Casts a value to T so a cast can be chained, e.g. row.Cells[0].As&lt;T&gt;().Font. A value
        /// of another type throws InvalidCastException.
        /// </summary>
        public static T As<T>(this object value)
        {
            return (T)value;
        }
    }
}
