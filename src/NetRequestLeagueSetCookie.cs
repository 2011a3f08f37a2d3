/*
 * Posts the cookie count to league_cookie; the callback may be left null.
 */
using System;

public static class NetRequestLeagueSetCookie
{
    public static void Request(int cookie, Action<ResPacketBase> callback = null)
    {
        NetTransport.Post("league_cookie", new { cookie }, callback);
    }
}
