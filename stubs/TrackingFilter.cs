// Stand-in for the network-level tracking filter, a device outside this code that watches the
// machine's traffic for tracking requests. It can't be had here: this keeps only whether the filter
// is started or stopped, so the SDK's filter calls run. It sees no traffic and reports nothing.
namespace MileZa.Filter
{
    public static class TrackingFilter
    {
        private static readonly object sync = new object();
        private static bool running;

        public static bool IsRunning
        {
            get { lock (sync) return running; }
        }

        public static bool Start()
        {
            lock (sync) running = true;
            return true;
        }

        public static bool Stop()
        {
            lock (sync) running = false;
            return true;
        }
    }
}
