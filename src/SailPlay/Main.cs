using System;
using System.Collections.Generic;
using Serilog;

namespace Plugin.SailPlay
{
    /// <summary>
    /// Runs and stops the plugin's work
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// Starts the project; it makes no subscriptions of its own.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType,
            string releaseVersion)
        {
            Log.Information("Run project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
                projectName, releaseVersion, releaseType);
        }

        public static void Stop()
        {
            Log.Information("Stop project");
        }
    }
}
