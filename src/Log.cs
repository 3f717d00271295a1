/*
 * Wraps one BepInEx log source for static use across the plugin; Init must run before Info,
 * Warning or Error, which dereference that source.
 */
using BepInEx.Logging;

namespace UncappedChances
{
    internal static class Log
    {
        private static ManualLogSource _logSource;

        internal static void Init(ManualLogSource logSource)
        {
            _logSource = logSource;
        }

        internal static void Info(object data) => _logSource.LogInfo(data);

        internal static void Warning(object data) => _logSource.LogWarning(data);

        internal static void Error(object data) => _logSource.LogError(data);
    }
}
