/*
 * Posts an empty JSON object to onecoin_info and passes on the answer.
 */
using System;

public static class NetRequestOneCoinChallenge
{
    public static void Request(Action<ResPacketOneCoinChallenge> callback)
    {
        NetTransport.Post("onecoin_info", null, callback);
    }
}
