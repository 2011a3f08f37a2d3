// Stand-in for the game's server: the episode bundles (ep_4..) in the engine stand-in's bundle JSON format and their manifest.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace GameServer
{
    public static class Bundles
    {
        public const int FirstEpisode = 4, LastEpisode = 6, BallsPerEpisode = 45;

        public static string Bundle(string name)
        {
            if (!name.StartsWith("ep_") || !int.TryParse(name.Substring(3), out int ep) || ep < FirstEpisode || ep > LastEpisode)
                return null;
            List<int> normal = new List<int>();
            for (int i = 0; i < BallsPerEpisode; i++)
            {
                int row = i / 5, col = row % 2 == 0 ? i % 5 : 4 - i % 5;
                normal.Add(-320 + col * 160 + ep % 2 * 20);
                normal.Add(100 + row * 180);
            }
            var assets = new Dictionary<string, object>
            {
                { "Episode_" + ep, new { prefab = "Bundles/Episode_" + ep } },
                { "LevelBall_" + ep, new { text = JsonConvert.SerializeObject(new { normal }) } }
            };
            return JsonConvert.SerializeObject(new { assets });
        }

        public static string Manifest()
        {
            var bundles = new Dictionary<string, object>();
            for (int ep = FirstEpisode; ep <= LastEpisode; ep++)
            {
                string name = "ep_" + ep;
                byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(Bundle(name)));
                bundles[name] = new { hash = Convert.ToHexString(hash).ToLowerInvariant(), dependencies = new string[0] };
            }
            return JsonConvert.SerializeObject(new { bundles });
        }
    }
}
