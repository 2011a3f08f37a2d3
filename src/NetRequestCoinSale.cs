/*
 * Posts an empty JSON object to coin_sale and passes on the answer.
 */
using System;

public static class NetRequestCoinSale
{
    public static void Request(Action<ResPacketCoinSale> callback)
    {
        NetTransport.Post("coin_sale", null, callback);
    }
}
