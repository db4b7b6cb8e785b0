/*
 * Stand-in for the SimHub SDK: the log that plug-ins write to, printed to the console.
 */
using System;

namespace SimHub.Logging
{
    public static class Current
    {
        public static void Info(string message)
        {
            Console.WriteLine("INFO " + message);
        }

        public static void Error(string message, Exception exception)
        {
            Console.Error.WriteLine("ERROR " + message + ": " + exception.Message);
        }
    }
}
