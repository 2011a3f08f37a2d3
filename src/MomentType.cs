/// <summary>
/// Names the kinds of moment; OneCoin is its only member.
/// </summary>
public enum MomentType
{
    OneCoin
}
