/*
 * Posts the users info packet to users_info through NetTransport.
 */
using System;

public static class NetRequestUsersInfo
{
    public static void Request(ReqPacketUsersInfo packet, Action<ResPacketUsersInfo> callback)
    {
        NetTransport.Post("users_info", packet, callback);
    }
}
