/*
 * The game's log front: errors go to the engine log, which prints them and passes them on to
 * Application.logMessageReceived listeners.
 */
namespace VALSANEX
{
    public static class Log
    {
        public static void LogError(string message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }
}
