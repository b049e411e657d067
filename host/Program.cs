// The start: runs the game's server stand-in, builds the boot scene and the scenes loaded later,
// steps the frames and reads the typed commands of a player. Arguments: --server-version <v> (the
// version the server stand-in answers; the build's own by default), --tv (the TV build).
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string serverVersion = BootScene.Version;
            bool tv = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server-version" && i + 1 < args.Length)
                {
                    serverVersion = args[++i];
                }
                else if (args[i] == "--tv")
                {
                    tv = true;
                }
            }
            // The server stand-in keeps its accounts beside the save, so a second start can log in.
            string state = Path.ChangeExtension(Path.GetFullPath(UnityEngine.PlayerPrefs.FilePath), ".server.json");
            using (GameServer.Server server = GameServer.Server.Start(state))
            {
                server.Version = serverVersion;
                Scenes.Start(server.Url, tv);
                Console.WriteLine("Commands: wait <s>, click <name>, button <name>, axis <name> <v>, key <KeyCode>, pad <button> | pad <axis> <v>, drag <name> <dx> <dy>, tap <name>, look <name>, event <name> <method> [arg], type <name> <text>, fb <user id>, texts, images, sounds, enemies, quit");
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
