/// <summary>
/// Package purchase request holding an integer lid and the receipt string.
/// </summary>
public class ReqPacketControlBuyPackage
{
    public int lid;
    public string receipt;
}
