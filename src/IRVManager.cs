/// <summary>
/// Reports the current network reachability status held by the InternetReachabilityVerifier
/// singleton.
/// </summary>
public class IRVManager : MonoSingleton<IRVManager>
{
    public InternetReachabilityVerifier.Status CurrentNetStatus
    {
        get { return InternetReachabilityVerifier.Instance.status; }
    }
}
