/*
 * Posts an empty JSON object to message_center and passes on the answer.
 */
using System;

public static class NetRequestMessageCenter
{
    public static void Request(Action<ResPacketMessageCenter> callback)
    {
        NetTransport.Post("message_center", null, callback);
    }
}
