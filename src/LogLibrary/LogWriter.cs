using System;

namespace LogLibrary
{
    /// <summary>
    /// Where the game's log lines go: the console.
    /// </summary>
    public static class LogWriter
    {
        public static void Write(string _line)
        {
            Console.WriteLine(_line);
        }
    }
}
