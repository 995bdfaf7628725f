using System;
using System.IO;

namespace Host
{
    /// <summary>
    /// Plays the Unity player's part: reads typed commands (from FILE, or standard input) and runs
    /// them against the game on the engine stand-in.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            var runner = new Runner(Console.Out, Console.Error);
            string line;
            while ((line = input.ReadLine()) != null && !runner.Ended)
                runner.Exec(line);
            return 0;
        }
    }
}
