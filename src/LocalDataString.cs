/// <summary>
/// Returns the enum member's own name as the display string.
/// </summary>
public static class LocalDataString
{
    public static string GetString(StringIndex index)
    {
        return index.ToString();
    }
}
