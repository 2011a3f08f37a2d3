/*
 * Posts the level gid and the oid to onecoin_start through NetTransport.
 */
using System;

public static class NetRequestOneCoinChallengeStart
{
    public static void Request(int gid, int oid, Action<ResPacketOneCoinChallengeStart> callback)
    {
        NetTransport.Post("onecoin_start", new { gid, oid }, callback);
    }
}
