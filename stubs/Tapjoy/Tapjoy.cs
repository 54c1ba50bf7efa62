// Stand-in for the Tapjoy SDK (TapjoyUnity; the tracking service can't be had): events are sent nowhere.
namespace TapjoyUnity
{
    public static class Tapjoy
    {
        public static void TrackEvent(string category, string name, long value)
        {
        }
    }
}
