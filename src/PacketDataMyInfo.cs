/*
 * The player's own data from login: ids, name, level, coin, lives, purchase count, unlimited-life
 * end time, played levels and a notice.
 */
using System.Collections.Generic;

public class PacketDataMyInfo
{
    public string uid;
    public string fb_id;
    public string name;
    public int level;
    public int coin;
    public int life;
    public int pay_cnt;
    public int get_coin;
    public int unlimit_life_end;
    public List<PacketDataLevelInfo> levels;
    public PacketDataNotice notice;
}
