/*
 * Marks a wall along one edge of its parentSlot in the surrounding slots, and turns that wall by
 * quarter turns. Initialize writes side into parentSlot, the opposite side into the facing
 * neighbour, and diagonal sides into two more neighbours. RotationWall turns the object, remaps
 * side, clears the wall marks around parentSlot and has every Wall under BoardManager.main run
 * Initialize again.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    //벽이 위치하는 슬롯
    public Slot parentSlot;
    /// <summary>
    /// Initialize acts only for Top, Bottom, Left and Right; any other value marks no slot.
    /// </summary>
    public Side side;

    /// <summary>
    /// Pivot created on the first rotation and reused afterwards, so repeated turns build up on one
    /// transform.
    /// </summary>
    GameObject objParentEmpty;

    public void Initialize()
    {
        // Without a parentSlot the wall has nothing to attach to, and its GameObject is destroyed.
        if (parentSlot)
        {
            Slot nearSlot;
            switch (side)
            {
                case Side.Top:
                    parentSlot.SetWall(Side.Top);
                    // existWall is set only on parentSlot; the neighbours get side marks only.
                    parentSlot.existWall = true;
                    int x = parentSlot.x;
                    int y = parentSlot.y;
                    nearSlot = BoardManager.main.GetNearSlot(x, y, Side.Top);
                    if (nearSlot)
                        nearSlot.SetWall(Side.Bottom);
                    // The top-left and top-right neighbours are marked on the diagonal side that
                    // points back at parentSlot.
                    nearSlot = BoardManager.main.GetNearSlot(x, y, Side.TopLeft);
                    if (nearSlot)
                        nearSlot.SetWall(Side.BottomRight);
                    nearSlot = BoardManager.main.GetNearSlot(x, y, Side.TopRight);
                    if (nearSlot)
                        nearSlot.SetWall(Side.BottomLeft);
                    break;
                case Side.Bottom:
                    parentSlot.SetWall(Side.Bottom);
                    parentSlot.existWall = true;
                    int x1 = parentSlot.x;
                    int y1 = parentSlot.y;
                    nearSlot = BoardManager.main.GetNearSlot(x1, y1, Side.Bottom);
                    if (nearSlot)
                        nearSlot.SetWall(Side.Top);
                    nearSlot = BoardManager.main.GetNearSlot(x1, y1, Side.BottomLeft);
                    if (nearSlot)
                        nearSlot.SetWall(Side.TopRight);
                    nearSlot = BoardManager.main.GetNearSlot(x1, y1, Side.BottomRight);
                    if (nearSlot)
                        nearSlot.SetWall(Side.TopLeft);
                    break;
                case Side.Right:
                    parentSlot.SetWall(Side.Right);
                    parentSlot.existWall = true;
                    int x2 = parentSlot.x;
                    int y2 = parentSlot.y;
                    nearSlot = BoardManager.main.GetNearSlot(x2, y2, Side.Right);
                    if (nearSlot)
                        nearSlot.SetWall(Side.Left);
                    // For Right, the diagonal marks go to the slots directly above and below, not
                    // to diagonal neighbours: the top one gets BottomRight, the bottom one
                    // TopRight.
                    nearSlot = BoardManager.main.GetNearSlot(x2, y2, Side.Top);
                    if (nearSlot)
                        nearSlot.SetWall(Side.BottomRight);
                    nearSlot = BoardManager.main.GetNearSlot(x2, y2, Side.Bottom);
                    if (nearSlot)
                        nearSlot.SetWall(Side.TopRight);
                    break;
                case Side.Left:
                    parentSlot.SetWall(Side.Left);
                    parentSlot.existWall = true;
                    int x3 = parentSlot.x;
                    int y3 = parentSlot.y;
                    nearSlot = BoardManager.main.GetNearSlot(x3, y3, Side.Left);
                    if (nearSlot)
                        nearSlot.SetWall(Side.Right);
                    nearSlot = BoardManager.main.GetNearSlot(x3, y3, Side.Top);
                    if (nearSlot)
                        nearSlot.SetWall(Side.BottomLeft);
                    nearSlot = BoardManager.main.GetNearSlot(x3, y3, Side.Bottom);
                    if (nearSlot)
                        nearSlot.SetWall(Side.TopLeft);
                    break;
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void RotationWall(bool clockwise)
    {
        // The pivot sits at the old parent's origin. Assigning transform.parent keeps world
        // position, so the wall stays in place and then swings around that origin rather than its
        // own centre.
        if (objParentEmpty == null)
        {
            objParentEmpty = new GameObject("wallParent");
            objParentEmpty.transform.parent = transform.parent;
            objParentEmpty.transform.localPosition = Vector3.zero;

            transform.parent = objParentEmpty.transform;
        }

        if (clockwise)
        {
            // In Unity's default view a negative z turn is clockwise, and side follows it: Top to
            // Right, Right to Bottom, Bottom to Left, Left to Top.
            objParentEmpty.transform.Rotate(0, 0, -90);
            if (side == Side.Top)
                side = Side.Right;
            else if (side == Side.Bottom)
                side = Side.Left;
            else if (side == Side.Right)
                side = Side.Bottom;
            else if (side == Side.Left)
                side = Side.Top;
        }
        else
        {
            // The counter-clockwise turn reverses that mapping; diagonal sides are left unchanged
            // in both directions.
            objParentEmpty.transform.Rotate(0, 0, 90);
            if (side == Side.Top)
                side = Side.Left;
            else if (side == Side.Bottom)
                side = Side.Right;
            else if (side == Side.Right)
                side = Side.Top;
            else if (side == Side.Left)
                side = Side.Bottom;
        }

        // parentSlot and the slots around it drop the old side, then every wall records its side again.
        parentSlot.ResetWall();
        // Entries in nearSlot can be null and are skipped.
        foreach (Slot near in parentSlot.nearSlot.Values)
            if (near)
                near.ResetWall();
        // All walls run Initialize, not only this one, so walls sharing these slots write their
        // marks again too.
        foreach (Wall wall in BoardManager.main.GetComponentsInChildren<Wall>())
            wall.Initialize();
    }
}
