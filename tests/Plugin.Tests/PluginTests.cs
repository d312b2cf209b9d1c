/*
 * Tests check the plugin's entry point and its terminal-log sink by recording what they write to
 * the terminal's log. Each test first calls RecordingLog.Host to set PluginContext's log and
 * operations, then creates an EntryPoint or a logger and compares the recorded lines. The entry
 * point tests cover the order of start and stop lines, a start whose host calls throw, and a
 * warning that reaches Sentry with host tags. The sink tests cover how each Serilog level maps to
 * the terminal's log and how numbers follow a given culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FrontHost;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Serilog.Events;
using Xunit;

// The plugin keeps global state: Serilog's Log.Logger, the Sentry SDK and PluginContext.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    /// <summary>
    /// The terminal's log, kept as "LEVEL message" lines; an error's exception follows its message.
    /// </summary>
    public sealed class RecordingLog : ILog
    {
        /// <summary>
        /// Lines keep the order of calls, so tests compare whole sequences.
        /// </summary>
        public List<string> Lines { get; } = new List<string>();

        public void Info(string message)
        {
            Lines.Add("INFO " + message);
        }

        public void Warn(string message)
        {
            Lines.Add("WARN " + message);
        }

        public void Error(string message)
        {
            Lines.Add("ERROR " + message);
        }

        public void Error(string message, Exception exception)
        {
            // Only the exception's Message is kept: a message "No terminal" with an exception of
            // that message gives "ERROR No terminal | No terminal".
            Lines.Add("ERROR " + message + " | " + exception.Message);
        }

        /// <summary>
        /// Sets both PluginContext members before any plugin is created, and returns a fresh log,
        /// so each test sees only its own lines; the sink test passes null operations.
        /// </summary>
        public static RecordingLog Host(IOperationService operations)
        {
            var log = new RecordingLog();
            PluginContext.Log = log;
            PluginContext.Operations = operations;
            return log;
        }
    }

    public sealed class EntryPointTests
    {
        /// <summary>
        /// Both host calls throw, which drives the entry point's failed start.
        /// </summary>
        private sealed class NoTerminal : IOperationService
        {
            public ITerminal GetHostTerminal()
            {
                throw new InvalidOperationException("No terminal");
            }

            public IRestaurant GetHostRestaurant()
            {
                throw new InvalidOperationException("No restaurant");
            }
        }

        [Fact]
        public void StartAndStopWriteToTheTerminalLogInOrder()
        {
            var log = RecordingLog.Host(new Operations("Bar 1", "Cafe Central", "042"));
            var plugin = new EntryPoint();
            Assert.Equal(new[]
            {
                "INFO Plugin context initialized",
                "INFO Run project:\"iiko-sailplay\", version:\"10.10.14\", env:\"dev\"",
                "WARN Start project:\"iiko-sailplay\", version:\"10.10.14\", env:\"dev\""
            }, log.Lines);

            plugin.Dispose();
            // After Dispose this warning must add nothing, since the Skip(3) check expects only
            // the two stop lines.
            Log.Warning("After dispose");
            Assert.Equal(new[] { "INFO Stop project", "INFO Plugin stopped." }, log.Lines.Skip(3));
        }

        [Fact]
        public void FailedStartIsLoggedAndDisposeStillStops()
        {
            var log = RecordingLog.Host(new NoTerminal());
            var plugin = new EntryPoint();
            // A failed start is expected to leave one error line and none of the run or start
            // lines.
            Assert.Equal(new[] { "ERROR No terminal | No terminal" }, log.Lines);

            plugin.Dispose();
            Assert.Equal("INFO Plugin stopped.", log.Lines.Last());
        }

        [Fact]
        public void WarningBecomesSentryEventWithHostTags()
        {
            var operations = new Operations("Bar 1", "Cafe Central", "042");
            RecordingLog.Host(operations);
            var events = new List<SentryEvent>();
            using (new EntryPoint())
            {
                // An event processor on the current scope sees each event before it is sent, so
                // events collects what reaches Sentry.
                SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e =>
                {
                    events.Add(e);
                    return e;
                }));
                Log.Warning("Warned");
                // Only the warning is expected as an event; this information line is not.
                Log.Information("Informed");
            }

            var sent = Assert.Single(events);
            Assert.Equal("Warned", sent.Message.Message);
            Assert.Equal("dev", sent.Environment);
            Assert.Equal("10.10.14", sent.Release);
            var tags = new Dictionary<string, string>
            {
                ["ProjectName"] = "iiko-sailplay",
                ["SourceName"] = "plugin",
                ["ReleaseVersion"] = "10.10.14",
                ["ReleaseType"] = "dev",
                ["TerminalId"] = operations.Id.ToString(),
                ["TerminalName"] = "Bar 1",
                ["RestaurantName"] = "Cafe Central",
                ["DepartmentCode"] = "042"
            };
            // Only the listed keys are compared, so other tags on the event do not fail the test.
            Assert.Equal(tags, sent.Tags.Where(tag => tags.ContainsKey(tag.Key)));
        }
    }

    public sealed class IikoSinkTests
    {
        /// <summary>
        /// Verbose, Debug, Warning and Fatal all map to WARN, and a Fatal's exception is not
        /// appended.
        /// </summary>
        [Theory]
        [InlineData(LogEventLevel.Error, "Boom", "ERROR 1,5 | Boom")]
        [InlineData(LogEventLevel.Error, null, "ERROR 1,5")]
        [InlineData(LogEventLevel.Information, null, "INFO 1,5")]
        [InlineData(LogEventLevel.Verbose, null, "WARN 1,5")]
        [InlineData(LogEventLevel.Debug, null, "WARN 1,5")]
        [InlineData(LogEventLevel.Warning, null, "WARN 1,5")]
        [InlineData(LogEventLevel.Fatal, "Boom", "WARN 1,5")]
        public void LevelsMapToTheTerminalLogInTheGivenCulture(LogEventLevel level, string exception, string expected)
        {
            var log = RecordingLog.Host(null);
            // A comma separator makes 1.5 render as "1,5", which shows that the sink formats with
            // the given culture.
            var culture = new NumberFormatInfo { NumberDecimalSeparator = "," };
            using (var logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.IikoSink(culture).CreateLogger())
            {
                // With a Verbose minimum level, every level in the table reaches the sink.
                logger.Write(level, exception == null ? null : new InvalidOperationException(exception), "{Value}", 1.5);
            }

            Assert.Equal(new[] { expected }, log.Lines);
        }
    }
}
