/*
 * Entry point: runs the game from the folder given as the first argument, or else from a "game"
 * folder beside the executable, and returns 0 once Run returns.
 */
using System;
using System.IO;
using Mellero.Engine;

namespace Mellero.Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var gamePath = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "game");
            new GameMain(gamePath).Run();
            return 0;
        }
    }
}
