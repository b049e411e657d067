// The start: runs the game's server stand-in, builds the boot scene and the scenes loaded later,
// steps the frames and reads the typed commands of a player.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            using (GameServer.Server server = GameServer.Server.Start())
            {
                Scenes.Start(server.Url);
                Console.WriteLine("Commands: wait <s>, click <name>, button <name>, axis <name> <v>, event <name> <method> [arg], fb <user id>, texts, quit");
                string line;
                while (!UnityEngine.Application.isQuitRequested && (line = Console.ReadLine()) != null)
                {
                    if (!Commands.Run(line, Console.Out))
                    {
                        break;
                    }
                }
            }
            return 0;
        }
    }
}
