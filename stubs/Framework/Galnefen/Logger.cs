// Stand-in for the Galnefen framework's filtered logger (framework not available here): every message goes to
// Debug.Log, prefixed with its filter.
using UnityEngine;

namespace Galnefen
{
    public enum LogFilter
    {
        Battle,
        Beast
    }

    public static class Logger
    {
        public static void Log(string message, LogFilter filter, Object context = null)
        {
            Debug.Log("[" + filter + "] " + message, context);
        }
    }
}
