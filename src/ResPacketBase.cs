/// <summary>
/// Every response derives from this. Any nonzero errorCode, negative ones included, counts as an
/// error.
/// </summary>
public class ResPacketBase
{
    public int errorCode;

    public bool IsError()
    {
        return errorCode != 0;
    }
}
