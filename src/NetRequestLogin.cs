/*
 * Posts the login packet to the login command through NetTransport.
 */
using System;

public static class NetRequestLogin
{
    public static void Request(ReqPacketLogin packet, Action<ResPacketLogin> callback)
    {
        NetTransport.Post("login", packet, callback);
    }
}
