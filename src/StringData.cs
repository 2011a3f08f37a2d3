/// <summary>
/// Plain holder pairing a string value with a string index, with no logic.
/// </summary>
public class StringData
{
    public string m_strData;
    public string m_strIndex;
}
