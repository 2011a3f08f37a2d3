/*
 * Posts the coin reward and price, as reward_coin and price, to gacha_result.
 */
using System;

public static class NetRequestGachaResult
{
    public static void Request(int rewardCoin, int price, Action<ResPacketGachaResult> callback)
    {
        NetTransport.Post("gacha_result", new { reward_coin = rewardCoin, price }, callback);
    }
}
