// The program's start: `dotnet run --project host [commands-file]`. Boots the game, then runs the commands typed on stdin
// (or read from the file) until quit or the end of input; the game's logs print as they happen.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            GameHost.Boot();
            string line;
            while ((line = input.ReadLine()) != null)
                if (!Commands.Run(line, Console.Out)) break;
            return 0;
        }
    }
}
