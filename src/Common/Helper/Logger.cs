/*
 * Static console logger: Info and Error both go through write, which prefixes the local time, to
 * the second, and the level; Error prints the exception's full ToString, stack trace included.
 */
using System;

namespace Common.Helper
{
    /// <summary>
    /// Writes time, level and text on the console.
    /// </summary>
    public static class Logger
    {
        public static void Info(string message)
        {
            write("INFO", message);
        }

        public static void Error(Exception ex)
        {
            write("ERROR", ex.ToString());
        }

        private static void write(string level, string message)
        {
            Console.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {message}");
        }
    }
}
