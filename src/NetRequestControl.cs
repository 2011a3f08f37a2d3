/*
 * Posts package purchases to buy_package and cohort sale time settings to cohort_time, each answer
 * reaching its own callback through NetTransport.
 */
using System;

public static class NetRequestControl
{
    public static void RequestBuyPackage(ReqPacketControlBuyPackage packet, Action<ResPacketControlBuyPackage> callback)
    {
        NetTransport.Post("buy_package", packet, callback);
    }

    public static void RequestSetCohortSaleTime(ReqPacketControlSetCohortSaleTime packet, Action<ResPacketControlCohortTime> callback)
    {
        NetTransport.Post("cohort_time", packet, callback);
    }
}
