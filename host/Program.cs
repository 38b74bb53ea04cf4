// The host's entry point: boots the game, then reads typed commands from standard input, one a line.
using System;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main()
        {
            Game.Boot();
            string line;
            while (!Game.Ended && !Application.quitRequested && (line = Console.ReadLine()) != null)
                Game.Run(line);
            GameServer.Stop();
            return 0;
        }
    }
}
