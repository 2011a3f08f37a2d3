/// <summary>
/// GetSVNRevision always returns the fixed revision string "1".
/// </summary>
public static class BuildNumber
{
    const string Revision = "1";

    public static string GetSVNRevision()
    {
        return Revision;
    }
}
