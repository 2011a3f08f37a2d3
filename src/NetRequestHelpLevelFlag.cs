/*
 * Posts an empty JSON object to help_level_flag; the answer is a base packet.
 */
using System;

public static class NetRequestHelpLevelFlag
{
    public static void Request(Action<ResPacketBase> callback)
    {
        NetTransport.Post("help_level_flag", null, callback);
    }
}
