using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby map's scroll view, which episode changes move to one of its ends.
/// </summary>
public class LimitScrollRect : ScrollRect
{
    /// <summary>
    /// 0 scrolls to the start of the map, 1 to its end.
    /// </summary>
    public void SetScrollRectPos(int normalizedPos)
    {
        normalizedPosition = new Vector2(normalizedPos, normalizedPosition.y);
    }
}
