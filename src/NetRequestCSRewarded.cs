/*
 * Posts an empty JSON object to cs_rewarded and passes on the answer.
 */
using System;

public static class NetRequestCSRewarded
{
    public static void Request(Action<ResPacketCSRewarded> callback)
    {
        NetTransport.Post("cs_rewarded", null, callback);
    }
}
