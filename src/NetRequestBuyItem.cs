/*
 * Posts a buy item packet to the buy_item command through NetTransport.
 */
using System;

public static class NetRequestBuyItem
{
    public static void Request(ReqPacketBuyItem packet, Action<ResPacketBuyItem> callback)
    {
        NetTransport.Post("buy_item", packet, callback);
    }
}
