/*
 * Posts the level's gid to game_rank and passes on the answer.
 */
using System;

public static class NetRequestGameRank
{
    public static void Request(int gid, Action<ResPacketGameRank> callback)
    {
        NetTransport.Post("game_rank", new { gid }, callback);
    }
}
