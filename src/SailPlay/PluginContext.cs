using Serilog;

namespace Plugin.SailPlay
{
    /// <summary>
    /// The plugin's own context, beside the terminal's
    /// </summary>
    public static class PluginContext
    {
        public static void Initialize()
        {
            Log.Information("Plugin context initialized");
        }
    }
}
