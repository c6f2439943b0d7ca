/*
 * Builds the scene named by the first argument, then runs commands line by line from the file
 * named by the second argument or from standard input, until input ends, a quit command arrives or
 * the application requests quit.
 */
using System;
using System.IO;

namespace GamePlayer
{
    /// <summary>dotnet run --project player -- SCENE [INPUT]: builds the scene and runs the typed commands.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: player SCENE [INPUT]   (SCENE: menu or game)");
                return 2;
            }
            Player.Start(args[0]);
            TextReader input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
            string line;
            // quitRequested is checked before each read, so a quit raised during the previous
            // command's frames stops the loop without reading another line.
            while (!UnityEngine.Application.quitRequested && (line = input.ReadLine()) != null)
                if (!Player.Execute(line)) break;
            return 0;
        }
    }
}
