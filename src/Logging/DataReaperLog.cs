/*
 * Forwards info messages and exceptions to the host's log. It captures the caller's member name
 * here and passes it on, since the host would otherwise record this wrapper's own method.
 */
using System;
using System.Runtime.CompilerServices;
using Hearthstone_Deck_Tracker.Utility.Logging;

#pragma warning disable 1591

namespace HDT.Plugins.DataReaper.Logging
{
    public class DataReaperLog
    {
        public static void Info(string message, [CallerMemberName] string memberName = "")
        {
            Log.Info(message, memberName);
        }

        public static void Error(Exception e, [CallerMemberName] string memberName = "")
        {
            Log.Error(e, memberName);
        }
    }
}
