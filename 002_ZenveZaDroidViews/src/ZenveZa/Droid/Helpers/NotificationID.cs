using System;
using System.Threading;

namespace ZenveZa.Droid.Helpers
{
    /// <summary>
    /// Ids for notifications and their pending intents: each call gives a new one, so a reminder
    /// never replaces an earlier one.
    /// </summary>
    public static class NotificationID
    {
        /// <summary>
        /// Seeded from the clock (seconds, within about three years, times ten), so a later start
        /// of the app does not hand out the ids of an earlier one again.
        /// </summary>
        static int _lastId = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() % 100000000) * 10;

        public static int getID()
        {
            return Interlocked.Increment(ref _lastId);
        }
    }
}
