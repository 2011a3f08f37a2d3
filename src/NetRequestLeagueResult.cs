/*
 * Posts an empty JSON object to league_result and passes on the answer.
 */
using System;

public static class NetRequestLeagueResult
{
    public static void Request(Action<ResPacketLeagueResult> callback)
    {
        NetTransport.Post("league_result", null, callback);
    }
}
