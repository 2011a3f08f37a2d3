// Stand-in for the game's server: the one player's state it keeps in memory, with a seed made in code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public static class ItemId
    {
        public const int Currency = 1, Life = 2, RandomBox = 3, Mileage = 4, BuffRainbowBomb = 5;
    }

    public class Player
    {
        public string uid = "p1000", fb_id = "fb1000", name = "Gretel";
        public int level = 23, coin = 120, life = 2, pay_cnt, get_coin, league_score = 5400;
        public long unlimit_life_end;
        public Dictionary<int, int> stars = new Dictionary<int, int>();
        public Dictionary<int, int> scores = new Dictionary<int, int>();
        public string notice_text = "Sorry for the trouble: here is a gift.";
        public List<int[]> notice_items = new List<int[]> { new[] { ItemId.Currency, 30 }, new[] { ItemId.Life, 2 } };
        public string help_f_uid = "fb2002";
        public int help_gid = 22;
    }

    public class Friend
    {
        public string uid, name;
        public int gid;
        public long rlife_send_time;
        public Dictionary<int, int> stars = new Dictionary<int, int>();
        public Dictionary<int, int> scores = new Dictionary<int, int>();
    }

    public class Message
    {
        public int mid;
        public string type, send_uid, action;
        public int gid, item_idx, count;
        public long expire;
    }

    public class ShopItem
    {
        public int iid, item_type, count, price;
    }

    public class ServerState
    {
        public const int GiftCooldownSec = 24 * 3600;
        public Player Player = new Player();
        public List<Friend> Friends = new List<Friend>();
        public List<Message> Inbox = new List<Message>();
        public HashSet<string> PaidReceipts = new HashSet<string>();
        public Dictionary<string, int> AdOptions = new Dictionary<string, int> { { "Life", 600 }, { "Coin", 300 }, { "Help", 0 }, { "Package", 0 }, { "GuestBonus", 0 }, { "OneCoinRetry", 0 } };
        public Dictionary<string, int> AdRewards = new Dictionary<string, int> { { "Life", 1 }, { "Coin", 5 }, { "Help", 1 }, { "Package", 1 }, { "GuestBonus", 30 }, { "OneCoinRetry", 1 } };
        public List<ShopItem> Shop = new List<ShopItem>();
        public int[][] GachaTable = { new[] { ItemId.Currency, 5 }, new[] { ItemId.Currency, 20 }, new[] { ItemId.Life, 1 }, new[] { ItemId.Mileage, 1 }, new[] { ItemId.BuffRainbowBomb, 30 } };
        public int PackageIndex = 2, PackageCoins = 50, PackageLifeSec = 3600;
        public int LeagueId = 7, LeagueCookie;
        public long LeagueEnd;
        public Dictionary<string, int> LeagueScores = new Dictionary<string, int>();
        public int CohortId = 3, CohortBuyTime = 6 * 3600, CohortType, CohortSetTime, CohortSetFlag;
        public long CohortStart;
        public long CoinSaleEnd;
        public int[] CoinSaleCoins = { 60, 130, 280, 600, 1300 }, CoinSaleRates = { 10, 20, 30, 40, 50 };
        public int OccId = 12, OccFee = 5, OccDungeonPeriod = 3 * 3600, OccMidKind = ItemId.Currency, OccMidCount = 10;
        public long OccOpen, OccClose;
        public int[] OccGids = { 450001, 450002, 450003, 450004, 450005 };
        public int[][] OccRewards = { new[] { ItemId.Currency, 100 }, new[] { ItemId.Life, 5 }, new[] { ItemId.BuffRainbowBomb, 30 }, new[] { ItemId.Mileage, 3 } };
        public List<int> OccStarts = new List<int>();

        public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        public ServerState()
        {
            long now = Now;
            for (int gid = 1; gid < Player.level; gid++)
            {
                Player.stars[gid] = 1 + gid % 3;
                Player.scores[gid] = 2000 + gid * 150;
            }
            string[] names = { "Hansel", "Mia", "Otto", "Lena", "Karl" };
            int[] levels = { 6, 22, 31, 48, 95 };
            for (int i = 0; i < names.Length; i++)
            {
                Friend f = new Friend { uid = "fb200" + (i + 1), name = names[i], gid = levels[i] };
                for (int gid = 1; gid < f.gid; gid++)
                {
                    f.stars[gid] = 1 + (gid + i) % 3;
                    f.scores[gid] = 1800 + (gid * 37 + i * 401) % 2500;
                }
                Friends.Add(f);
                LeagueScores[f.uid] = 3000 + i * 1100;
            }
            int mid = 1;
            foreach (Friend f in Friends.Take(4))
                Inbox.Add(new Message { mid = mid++, type = "rlife", action = "recv", send_uid = f.uid });
            Inbox.Add(new Message { mid = mid++, type = "key", action = "recv", send_uid = "fb2005" });
            Inbox.Add(new Message { mid = mid++, type = "help", action = "help", send_uid = "fb2001", gid = 20, expire = now + 86400 });
            Inbox.Add(new Message { mid = mid++, type = "help", action = "help", send_uid = "fb2003", gid = 30, expire = now + 86400 });
            Inbox.Add(new Message { mid = mid++, type = "cs", action = "claim", send_uid = "cs", item_idx = ItemId.Currency, count = 25 });
            Shop.Add(new ShopItem { iid = ItemId.RandomBox, item_type = ItemId.RandomBox, count = 1, price = 15 });
            for (int n = 1; n <= 5; n++)
                Shop.Add(new ShopItem { iid = 10 + n, item_type = 1, count = n, price = 8 * n });
            LeagueEnd = now + 2 * 86400;
            CohortStart = now;
            CoinSaleEnd = now + 86400;
            OccOpen = now - 3600;
            OccClose = now + 3 * 86400;
        }

        public int TotalStars(Dictionary<int, int> stars) => stars.Values.Sum();

        public int LeagueRank()
        {
            if (Player.league_score <= 0)
                return -1;
            return 1 + LeagueScores.Values.Count(s => s > Player.league_score);
        }
    }
}
