/*
 * Posts a uid, action and type to gift_send; inbox accepts send recv.
 */
using System;

public static class NetRequestGiftSend
{
    public static void Request(string uid, string action, string type, Action<ResPacketGiftSend> callback)
    {
        NetTransport.Post("gift_send", new { uid, action, type }, callback);
    }
}
