/// <summary>
/// A pair of integer fields, x and y. It is a class, so every variable assigned the same object
/// shares one set of values.
/// </summary>
public class int2
{
    public int x;
    public int y;
}
