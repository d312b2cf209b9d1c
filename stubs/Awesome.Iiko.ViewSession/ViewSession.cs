// Stand-in for the maker's view-session library, which is not served; its WPF views do not run here.
namespace Awesome.Iiko.ViewSession
{
    /// <summary>
    /// Opens and closes the plugin's view session; here there are no views to hold.
    /// </summary>
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
