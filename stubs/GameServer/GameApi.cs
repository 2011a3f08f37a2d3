// Stand-in for the game's server: answers each client command from the kept state and the request.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class GameApi
    {
        public const int Ok = 0, BadRequest = 1, NotEnoughCoin = 2, NotPaid = 3, Refused = 4, NotAvailable = 5;
        readonly ServerState s;

        public GameApi(ServerState state)
        {
            s = state;
        }

        public object Handle(string command, JObject req)
        {
            switch (command)
            {
                case "login":
                    foreach (JToken item in req["items"] as JArray ?? new JArray())
                        Grant((int)item["item_idx"], (int)item["item_count"]);
                    return Answer(Ok, "myinfo", MyInfo(), "friends", s.Friends.Select(AppFriend).ToList(), "ad_option", s.AdOptions, "ad_reward", s.AdRewards,
                    "league", League(), "cohort", Cohort(), "help", s.Player.help_gid == 0 ? null : new { f_uid = s.Player.help_f_uid, gid = s.Player.help_gid },
                    "server_time", ServerState.Now);
                case "users_info": return UsersInfo((string)req["app_users"] ?? "");
                case "game_rank": return GameRank((int?)req["gid"] ?? 0);
                case "message_center": return MessageCenter();
                case "gift_send": return GiftSend((string)req["uid"], (string)req["action"], (string)req["type"]);
                case "help_level_flag":
                    s.Player.help_gid = 0;
                    s.Player.help_f_uid = null;
                    return Answer(Ok, "myinfo", MyInfo());
                case "league_result": return LeagueResult();
                case "league_cookie":
                    s.LeagueCookie = (int?)req["cookie"] ?? 0;
                    return Answer(Ok);
                case "buy_item": return BuyItem((int?)req["target_id"] ?? 0, (int?)req["target_type"] ?? 0);
                case "buy_package": return BuyPackage((int?)req["lid"] ?? 0, (string)req["receipt"]);
                case "gacha_result": return Gacha((int?)req["reward_coin"] ?? 0, (int?)req["price"] ?? 0);
                case "cs_rewarded": return CsRewarded();
                case "onecoin_info": return Answer(Ok, "m_ONECOIN_INFO", OccInfo());
                case "onecoin_start": return OccStart((int?)req["gid"] ?? 0, (int?)req["oid"] ?? 0);
                case "cohort_time":
                    if (((int?)req["cid"] ?? 0) != s.CohortId)
                        return Answer(NotAvailable);
                    s.CohortStart = ServerState.Now;
                    s.CohortType = 2;
                    return Answer(Ok, "m_COHORT_TIME", Cohort());
                case "coin_sale": return Answer(Ok, "m_COIN_SALE", CoinSale());
                default: return Answer(BadRequest);
            }
        }

        static Dictionary<string, object> Answer(int errorCode, params object[] pairs)
        {
            Dictionary<string, object> answer = new Dictionary<string, object> { { "errorCode", errorCode } };
            for (int i = 0; i < pairs.Length; i += 2)
                answer[(string)pairs[i]] = pairs[i + 1];
            return answer;
        }

        object MyInfo()
        {
            Player p = s.Player;
            return new
            {
                p.uid, p.fb_id, p.name, p.level, p.coin, p.life, p.pay_cnt, p.get_coin, p.unlimit_life_end,
                levels = p.stars.Keys.OrderBy(g => g).Select(g => new { gid = g, star_point = p.stars[g], best_score = p.scores.GetValueOrDefault(g) }),
                notice = new { n_txt = p.notice_text, item_list = p.notice_items.Select(i => new { item_idx = i[0], item_count = i[1] }) }
            };
        }

        object AppFriend(Friend f)
        {
            long sent = ServerState.Now - f.rlife_send_time < ServerState.GiftCooldownSec ? f.rlife_send_time : 0;
            return new { f.uid, f.name, f.gid, star_point = s.TotalStars(f.stars), profile_url = "http://127.0.0.1/profile/" + f.uid + ".png", rlife_send_time = sent };
        }

        object League()
        {
            return new { lid = s.LeagueId, rank = s.LeagueRank(), remain_time = Math.Max(0, s.LeagueEnd - ServerState.Now), cookie = s.LeagueCookie };
        }

        object Cohort()
        {
            long remain = Math.Max(0, s.CohortStart + s.CohortBuyTime - ServerState.Now);
            return new { cid = s.CohortId, buy_time = s.CohortBuyTime, remain_time = remain, set_time = s.CohortSetTime, set_flag = s.CohortSetFlag, is_type = s.CohortType };
        }

        object UsersInfo(string appUsers)
        {
            HashSet<string> asked = new HashSet<string>(appUsers.Split(','));
            var friends = s.Friends.Where(f => asked.Contains(f.uid)).Select(AppFriend).ToList();
            return Answer(Ok, "m_GAME_INFO", new { User = new { App_Friends = friends } });
        }

        object GameRank(int gid)
        {
            var rank = s.Friends.Where(f => f.scores.ContainsKey(gid)).Select(f => new { f.uid, score = f.scores[gid] }).ToList();
            if (s.Player.scores.ContainsKey(gid))
                rank.Add(new { uid = s.Player.fb_id, score = s.Player.scores[gid] });
            return Answer(Ok, "m_GAME_RANK", new { gid, rank = rank.OrderByDescending(r => r.score).ToList() });
        }

        object MessageCenter()
        {
            long now = ServerState.Now;
            var groups = s.Inbox.Where(m => m.type == "rlife" || m.type == "key").GroupBy(m => m.type)
                .Select(g => new { type = g.Key, list = new[] { new { send_uid = g.Select(m => m.send_uid).ToList(), action = g.First().action, type = g.Key } } });
            var help = s.Inbox.Where(m => m.type == "help" && m.expire > now)
                .Select(m => new { m.send_uid, m.action, m.type, help = new { m.gid, m.expire } });
            var rwd = s.Inbox.Where(m => m.type == "cs")
                .Select(m => new { m.send_uid, m.action, m.type, reward = new { idx = m.item_idx, value = m.count, m.mid } });
            return Answer(Ok, "m_MESSAGE_CENTER", new { msg = groups.ToList(), help = new { level = help.ToList() }, cs = new { rwd = rwd.ToList() } });
        }

        object GiftSend(string uid, string action, string type)
        {
            Friend friend = s.Friends.FirstOrDefault(f => f.uid == uid);
            if (action == "send" && type == "rlife" && friend != null && ServerState.Now - friend.rlife_send_time >= ServerState.GiftCooldownSec)
            {
                friend.rlife_send_time = ServerState.Now;
                return Answer(Ok, "m_GIFT_SEND", new { result = "ok", uid });
            }
            List<Message> taken = s.Inbox.Where(m => action == "recv" && m.type == type && (m.send_uid == uid || m.mid.ToString() == uid)).ToList();
            if (taken.Count == 0)
                return Answer(Refused, "m_GIFT_SEND", new { result = "fail", uid });
            foreach (Message m in taken)
            {
                s.Inbox.Remove(m);
                if (m.type == "rlife")
                    s.Player.life++;
                Grant(m.item_idx, m.count);
            }
            return Answer(Ok, "m_GIFT_SEND", new { result = "ok", uid, myinfo = MyInfo() });
        }

        void Grant(int item, int count)
        {
            if (item == ItemId.Currency)
                s.Player.coin += count;
            else if (item == ItemId.Life)
                s.Player.life += count;
        }

        object LeagueResult()
        {
            if (s.LeagueEnd > ServerState.Now)
                return Answer(NotAvailable);
            int rank = s.LeagueRank();
            int coins = rank == 1 ? 100 : rank == 2 ? 50 : rank == 3 ? 30 : rank > 0 ? 10 : 0;
            s.Player.coin += coins;
            s.LeagueId++;
            s.LeagueEnd = ServerState.Now + 7 * 86400;
            s.Player.league_score = 0;
            foreach (string uid in s.LeagueScores.Keys.ToList())
                s.LeagueScores[uid] = 0;
            return Answer(Ok, "m_LEAGUE_RESULT", new { rank, reward = new[] { new { item_idx = ItemId.Currency, item_count = coins } }, myinfo = MyInfo(), league = League() });
        }

        object BuyItem(int iid, int type)
        {
            ShopItem item = s.Shop.FirstOrDefault(i => i.iid == iid && i.item_type == type);
            if (item == null)
                return Answer(BadRequest);
            if (s.Player.coin < item.price)
                return Answer(NotEnoughCoin);
            s.Player.coin -= item.price;
            if (item.item_type == 1)
                s.Player.life += item.count;
            return Answer(Ok, "m_EXCHANGE_ITEM", new { iid, myinfo = MyInfo() });
        }

        object BuyPackage(int lid, string receipt)
        {
            if (lid != s.PackageIndex)
                return Answer(BadRequest);
            if (receipt == null || !s.PaidReceipts.Remove(receipt))
                return Answer(NotPaid);
            Player p = s.Player;
            p.coin += s.PackageCoins;
            p.unlimit_life_end = Math.Max(p.unlimit_life_end, ServerState.Now) + s.PackageLifeSec;
            p.pay_cnt++;
            return Answer(Ok, "m_BUY_PACKAGE", new { lid, myinfo = MyInfo(), cs = Cohort(), item = new[] { new { item_idx = ItemId.Currency, item_count = s.PackageCoins } } });
        }

        object Gacha(int rewardCoin, int price)
        {
            ShopItem box = s.Shop.First(i => i.iid == ItemId.RandomBox);
            if (rewardCoin != 0 && !s.GachaTable.Any(r => r[0] == ItemId.Currency && r[1] == rewardCoin))
                return Answer(BadRequest);
            if (price != 0 && price != box.price)
                return Answer(BadRequest);
            if (s.Player.coin < price)
                return Answer(NotEnoughCoin);
            s.Player.coin += rewardCoin - price;
            return Answer(Ok, "m_GIFT_BOX_RESULT", new { myinfo = MyInfo() });
        }

        object CsRewarded()
        {
            Player p = s.Player;
            if (string.IsNullOrEmpty(p.notice_text))
                return Answer(NotAvailable);
            foreach (int[] item in p.notice_items)
                Grant(item[0], item[1]);
            p.notice_text = null;
            p.notice_items.Clear();
            return Answer(Ok, "m_NOTICE_CHECK", new { myinfo = MyInfo() });
        }

        object OccInfo()
        {
            long now = ServerState.Now;
            int[][] r = s.OccRewards;
            return new
            {
                oid = s.OccId, remain_time = now >= s.OccOpen ? Math.Max(0, s.OccClose - now) : 0,
                max_token = s.OccFee, dungeon_period = s.OccDungeonPeriod, gids = string.Join(",", s.OccGids),
                reward_kind_1 = r[0][0], reward_count_1 = r[0][1], reward_kind_2 = r[1][0], reward_count_2 = r[1][1],
                reward_kind_3 = r[2][0], reward_count_3 = r[2][1], reward_kind_4 = r[3][0], reward_count_4 = r[3][1],
                middle_reward_kind = s.OccMidKind, middle_reward_count = s.OccMidCount
            };
        }

        object OccStart(int gid, int oid)
        {
            long now = ServerState.Now;
            if (oid != s.OccId || now < s.OccOpen || now >= s.OccClose || !s.OccGids.Contains(gid))
                return Answer(NotAvailable);
            s.OccStarts.Add(gid);
            return Answer(Ok, "m_ONECOIN_START", new { oid, gid, play_count = s.OccStarts.Count(g => g == gid) });
        }

        object CoinSale()
        {
            int[] c = s.CoinSaleCoins, r = s.CoinSaleRates;
            return new
            {
                remain_time = Math.Max(0, s.CoinSaleEnd - ServerState.Now),
                coin_1 = c[0], coin_2 = c[1], coin_3 = c[2], coin_4 = c[3], coin_5 = c[4],
                rate_1 = r[0], rate_2 = r[1], rate_3 = r[2], rate_4 = r[3], rate_5 = r[4]
            };
        }
    }
}
