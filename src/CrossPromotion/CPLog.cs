/*
 * A static logging gate in front of Unity's Debug output. One shared level, set through
 * SetLogLevel, decides which messages reach the console, and each message gets a "CPLog : "
 * prefix.
 */
using UnityEngine;

namespace CrossPromotion
{
    public class CPLog
    {
        public enum LogLevel
        {
            ALL,
            INFO,
            DEBUG,
            ERROR,
            OFF,
        }

        private static LogLevel Level = LogLevel.ALL;

        public static void SetLogLevel(LogLevel level)
        {
            Level = level;
        }

        public static void Log(string log, LogLevel level)
        {
            // A message prints when the set level is at or below its own, so with INFO set,
            // messages at ALL are dropped.
            if (Level <= level)
                Debug.Log("CPLog : " + log);
        }

        public static void LogWarning(string log)
        {
            if (Level <= LogLevel.DEBUG)
                Debug.LogWarning("CPLog : " + log);
        }

        public static void LogError(string log)
        {
            if (Level <= LogLevel.ERROR)
                Debug.LogError("CPLog : " + log);
        }

    }

}
