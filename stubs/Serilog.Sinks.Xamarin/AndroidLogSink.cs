// Stand-in for Serilog's Android sink (Serilog.Sinks.Xamarin, not served here): each event is rendered with the
// output template and written to Android.Util.Log at the matching level, tagged with its source context.
using System;
using System.IO;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;
using AndroidUtilLog = Android.Util.Log;

namespace Serilog
{
    public static class LoggerConfigurationXamarinExtensions
    {
        const string DefaultOutputTemplate = "{Message:lj}{NewLine}{Exception}";

        public static LoggerConfiguration AndroidLog(this LoggerSinkConfiguration sinkConfiguration,
            LogEventLevel restrictedToMinimumLevel = LevelAlias.Minimum,
            string outputTemplate = DefaultOutputTemplate,
            IFormatProvider formatProvider = null)
        {
            var formatter = new MessageTemplateTextFormatter(outputTemplate, formatProvider);
            return sinkConfiguration.Sink(new AndroidLogSink(formatter), restrictedToMinimumLevel);
        }

        sealed class AndroidLogSink : ILogEventSink
        {
            const string DefaultTag = "Serilog";
            readonly ITextFormatter _formatter;

            public AndroidLogSink(ITextFormatter formatter)
            {
                _formatter = formatter;
            }

            public void Emit(LogEvent logEvent)
            {
                string message;
                using (var writer = new StringWriter())
                {
                    _formatter.Format(logEvent, writer);
                    message = writer.ToString().TrimEnd();
                }

                var tag = logEvent.Properties.TryGetValue(Constants.SourceContextPropertyName, out var context)
                    && context is ScalarValue { Value: string source }
                    ? source
                    : DefaultTag;

                // The stand-in log has no verbose or assert levels: those go to the nearest one.
                switch (logEvent.Level)
                {
                    case LogEventLevel.Verbose:
                    case LogEventLevel.Debug:
                        AndroidUtilLog.Debug(tag, message);
                        break;
                    case LogEventLevel.Information:
                        AndroidUtilLog.Info(tag, message);
                        break;
                    case LogEventLevel.Warning:
                        AndroidUtilLog.Warn(tag, message);
                        break;
                    default:
                        AndroidUtilLog.Error(tag, message);
                        break;
                }
            }
        }
    }
}
