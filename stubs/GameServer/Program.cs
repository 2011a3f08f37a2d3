// Stand-in for the game's server: starts the service on --port N, or on the "ServerPort" of the GameSetting.json
// passed with --settings; --state file.json is merged into the seed state (fields set, lists appended, dictionaries merged;
// the seed's stars and scores stop below the file's level).
using System;
using System.IO;
using System.Linq;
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
                port = (int)JObject.Parse(File.ReadAllText(settings ?? throw new ArgumentException("pass --settings GameSetting.json or --port N")))["ServerPort"];
            GameServerHost host = GameServerHost.Start(port);
            if (state != null)
                lock (host.State)
                {
                    string json = File.ReadAllText(state);
                    // The seed's played levels stop below the file's level; the stars and scores the file gives are merged after.
                    int level = (int?)JObject.Parse(json)["Player"]?["level"] ?? host.State.Player.level;
                    foreach (var levels in new[] { host.State.Player.stars, host.State.Player.scores })
                        foreach (int gid in levels.Keys.Where(gid => gid >= level).ToList())
                            levels.Remove(gid);
                    JsonConvert.PopulateObject(json, host.State);
                }
            Console.WriteLine("game server stand-in listening on " + host.Url);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
