/*
 * A board cell at (x, y). It finds its chip through an optional SlotForChip component, sends
 * clicks to GameMain.main and reads rock candy from BoardManager's board data at its own
 * coordinates. A wall is a null neighbour in nearSlot. ResetWall clears existWall and asks
 * BoardManager again for all eight neighbours, undoing every SetWall.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One board cell. nearSlot holds the neighbour on each side; a wall on a side blocks it (null there).
/// </summary>
public class Slot : MonoBehaviour
{
    /// <summary>
    /// All eight directions; Side.Null is left out, so ResetWall never writes a Null key.
    /// </summary>
    static readonly Side[] Sides = { Side.Top, Side.Bottom, Side.Left, Side.Right, Side.TopLeft, Side.TopRight, Side.BottomLeft, Side.BottomRight };

    public int x;
    public int y;
    public bool canBeCrush = true;
    public bool existWall;
    public bool teleportTarget;
    public GameObject block;
    public Dictionary<Side, Slot> nearSlot = new Dictionary<Side, Slot>();

    public Chip GetChip()
    {
        SlotForChip slotForChip = GetComponent<SlotForChip>();
        return slotForChip ? slotForChip.GetChip() : null;
    }

    void OnMouseUpAsButton()
    {
        GameMain.main.OnPressSlot(this);
    }

    public GameObject GetBlock()
    {
        return block;
    }

    public bool IsExistRockCandy()
    {
        return BoardManager.main.boardData.rockCandy[x, y];
    }

    public void SetWall(Side side)
    {
        nearSlot[side] = null;
    }

    public void ResetWall()
    {
        existWall = false;
        foreach (Side side in Sides)
        {
            nearSlot[side] = BoardManager.main.GetNearSlot(x, y, side);
        }
    }
}
