/*
 * Writes prefixed log lines: informational messages to standard output, errors to standard error.
 */
using System;

namespace HDTTools;

static class Logger
{
    public static void Info(string message)
    {
        Console.WriteLine("INFO: " + message);
    }

    public static void Error(string message)
    {
        Console.Error.WriteLine("ERROR: " + message);
    }
}
