// Stand-in for the platform SDK's Tizen.Log: each call writes one line to standard error.
using System;
using System.IO;

namespace Tizen
{
    public static class Log
    {
        /// <summary>
        /// Unlike Tizen.Log, no caller attributes fill file, func or line.
        /// </summary>
        public static void Debug(string tag, string message, string file = "", string func = "", int line = 0)
        {
            Write("D", tag, message, file, func, line);
        }

        public static void Error(string tag, string message, string file = "", string func = "", int line = 0)
        {
            Write("E", tag, message, file, func, line);
        }

        private static void Write(string level, string tag, string message, string file, string func, int line)
        {
            Console.Error.WriteLine($"{level}/{tag}: {Path.GetFileName(file)}: {func}({line}) > {message}");
        }
    }
}
