using System;

namespace Host
{
    /// <summary>Starts the game at the load scene and runs the commands typed on standard input.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var game = new Game(args.Length > 0 ? args[0] : "Title");
            Console.WriteLine("Type a command (wait, press, key, touch, drag, release, tap, popup, show, quit).");
            string line;
            while (!game.Quit && (line = Console.ReadLine()) != null)
                if (line.Trim().Length > 0) game.Do(line);
            return 0;
        }
    }
}
