/*
 * Fixed values for the plugin: the license module id used by the entry-point attribute, and the
 * Sentry target and release details attached to every log event.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.vendor.example/15";
        public const string ElkUrl = "https://logs.vendor.example";
        public const string ReleaseVersion = "10.10.14";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
