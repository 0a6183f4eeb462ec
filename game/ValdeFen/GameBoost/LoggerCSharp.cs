/*
 * Writes plugin log messages to standard console output, prefixing warnings with "Warning: " and
 * errors with "Error: " while plain messages pass unchanged.
 */
using System;
using ValdeFen.GameBoost.MiniJSON;

namespace ValdeFen.GameBoost
{
    public class LoggerCSharp : Logger
    {
        public void Log(string Message)
        {
            Console.WriteLine(Message);
        }

        public void LogWarning(string Message)
        {
            Console.WriteLine("Warning: " + Message);
        }

        public void LogError(string Message)
        {
            Console.WriteLine("Error: " + Message);
        }
    }
}
