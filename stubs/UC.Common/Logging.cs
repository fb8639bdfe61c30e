// Stand-in for the host framework's logs: both write to standard error.
using System;

namespace UC.Common.Logging
{
    public enum DataDirection
    {
        Request,
        Response
    }

    public static class Logger
    {
        public static void Trace(string message)
        {
            Console.Error.WriteLine("TRACE " + message);
        }

        public static void Debug(string message)
        {
            Console.Error.WriteLine("DEBUG " + message);
        }
    }

    public static class DataLogger
    {
        public static void Log(string source, DataDirection direction, string data)
        {
            Console.Error.WriteLine("DATA " + source + " " + direction + ": " + data);
        }
    }
}
