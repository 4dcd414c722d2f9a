// Stand-in for Microsoft.AppCenter.Analytics: TrackEvent records nothing.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name) { }
    }
}
