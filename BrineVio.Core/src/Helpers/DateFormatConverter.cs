/*
 * Newtonsoft date converter that reads and writes dates in the format string passed to its
 * constructor.
 */
namespace BrineVio.Core.Helpers
{
    using Newtonsoft.Json.Converters;

    public class DateFormatConverter : IsoDateTimeConverter
    {
        public DateFormatConverter(string format)
        {
            DateTimeFormat = format;
        }
    }
}
