// Stand-in for the game's server: starts the service on the port from GameSetting.json ("ServerPort") or --port N;
// --state file.json is merged into the seed state (fields set, lists appended, dictionaries merged).
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = -1;
            string settings = null, state = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--settings")
                    settings = args[i + 1];
                else if (args[i] == "--state")
                    state = args[i + 1];
            }
            if (port < 0)
                port = (int)JObject.Parse(File.ReadAllText(settings ?? FindSettings()))["ServerPort"];
            GameServerHost host = GameServerHost.Start(port);
            if (state != null)
                lock (host.State)
                    JsonConvert.PopulateObject(File.ReadAllText(state), host.State);
            Console.WriteLine("game server stand-in listening on " + host.Url);
            Thread.Sleep(Timeout.Infinite);
        }

        static string FindSettings()
        {
            for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "src", "Resources", "GameSetting.json");
                if (File.Exists(path))
                    return path;
            }
            throw new FileNotFoundException("src/Resources/GameSetting.json not found above the current directory; pass --settings or --port");
        }
    }
}
