// Stand-in for the Sentry.Serilog package, which NuGet does not serve: a small Serilog sink, written from
// the plugin's calls, that hands each log event on to the served Sentry SDK.
using System;
using Sentry;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
    /// <summary>
    /// Sentry's options, with the levels from which log events become breadcrumbs and events.
    /// </summary>
    public class SentrySerilogOptions : SentryOptions
    {
        public LogEventLevel MinimumBreadcrumbLevel { get; set; } = LogEventLevel.Information;
        public LogEventLevel MinimumEventLevel { get; set; } = LogEventLevel.Error;
    }

    /// <summary>
    /// Initializes the Sentry SDK, and closes it, flushing pending events, when disposed.
    /// </summary>
    public sealed class SentrySink : ILogEventSink, IDisposable
    {
        private readonly SentrySerilogOptions _options;
        private readonly IDisposable _sdk;

        public SentrySink(SentrySerilogOptions options)
        {
            _options = options;
            _sdk = SentrySdk.Init(options);
        }

        public void Emit(LogEvent logEvent)
        {
            var message = logEvent.RenderMessage();
            var (eventLevel, breadcrumbLevel) = ToSentryLevels(logEvent.Level);
            if (logEvent.Level >= _options.MinimumEventLevel)
                SentrySdk.CaptureEvent(new SentryEvent(logEvent.Exception)
                {
                    Message = message,
                    Level = eventLevel
                });
            if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
                SentrySdk.AddBreadcrumb(message, level: breadcrumbLevel);
        }

        public void Dispose()
        {
            _sdk.Dispose();
        }

        private static (SentryLevel, BreadcrumbLevel) ToSentryLevels(LogEventLevel level)
        {
            switch (level)
            {
                case LogEventLevel.Fatal: return (SentryLevel.Fatal, BreadcrumbLevel.Fatal);
                case LogEventLevel.Error: return (SentryLevel.Error, BreadcrumbLevel.Error);
                case LogEventLevel.Warning: return (SentryLevel.Warning, BreadcrumbLevel.Warning);
                case LogEventLevel.Information: return (SentryLevel.Info, BreadcrumbLevel.Info);
                default: return (SentryLevel.Debug, BreadcrumbLevel.Debug);
            }
        }
    }
}

namespace Serilog
{
    public static class SentrySinkExtensions
    {
        /// <summary>
        /// Configures the options, then adds a sink that sends to Sentry.
        /// </summary>
        public static LoggerConfiguration Sentry(this LoggerSinkConfiguration loggerConfiguration,
            Action<SentrySerilogOptions> configureOptions)
        {
            var options = new SentrySerilogOptions();
            configureOptions(options);
            return loggerConfiguration.Sink(new SentrySink(options));
        }
    }
}
