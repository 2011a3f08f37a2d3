/*
 * CreateBoard throws away the previous board, then copies the level data, filling any missing
 * wall, teleport, rescue or rock-candy array with a fresh array of the board's size. It builds the
 * board in three passes over the slot grid: slot objects, then chips, then walls and teleports.
 * GetSlot and GetNearSlot read the resulting grid, and GetNearSlot turns a Side into a cell
 * offset. The tutorial helpers keep one guide cursor and a list of swap-blocker objects in fields,
 * and ReleaseAllSwapBlocker clears both.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the board (slots, chips, walls, teleports) from a level's MapBoardData and answers slot
/// look-ups. x grows to the right and y upward; a slot sits at local position (x, y).
/// </summary>
public class BoardManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it refers to the most recently awoken BoardManager.
    /// </summary>
    public static BoardManager main;

    // Offsets indexed by (int)Side: Null, Top, Bottom, Left, Right, TopLeft, TopRight, BottomLeft, BottomRight.
    static readonly int[] sideX = { 0, 0, 0, -1, 1, -1, 1, -1, 1 };
    /// <summary>
    /// For example, TopLeft is entry 5, giving (-1, +1), so the near slot of (2, 3) on that side is
    /// (1, 4).
    /// </summary>
    static readonly int[] sideY = { 0, 1, -1, 0, 0, 1, 1, -1, -1 };

    public MapBoardData boardData;

    /// <summary>
    /// Starts as a 0 x 0 grid, so the cleanup loop in CreateBoard does nothing and GetSlot returns
    /// null before the first board is built.
    /// </summary>
    Slot[,] slots = new Slot[0, 0];
    GameObject guideCursor;
    /// <summary>
    /// These objects are owned here, and every one of them is destroyed before a new set is made or
    /// on release.
    /// </summary>
    readonly List<GameObject> swapBlockers = new List<GameObject>();

    void Awake()
    {
        main = this;
    }

    public void CreateBoard(MapBoardData level)
    {
        // Chips and walls are parented to their slot, so destroying a slot removes them as well.
        foreach (Slot old in slots)
        {
            if (old)
                Destroy(old.gameObject);
        }
        // This also destroys the tutorial guide cursor.
        ReleaseAllSwapBlocker();

        int width = level.width;
        int height = level.height;
        // chips is cloned, so changes to the board never reach the level's array, but the other
        // arrays are shared with the level when it has them. level.chips must not be null and must
        // be at least width x height, or the Clone or the look-ups below fail.
        boardData = new MapBoardData
        {
            width = width,
            height = height,
            chips = (int[,])level.chips.Clone(),
            walls = level.walls ?? new Side[width, height],
            teleports = level.teleports ?? new int[width, height],
            rescueGinerManSize = level.rescueGinerManSize ?? new int[width, height],
            rockCandy = level.rockCandy ?? new bool[width, height],
            listTutorialGuide = level.listTutorialGuide,
            specialDropItemsProb = level.specialDropItemsProb,
        };

        // Each slot sits one local unit from its neighbours, so a cell's index is also its local
        // position.
        slots = new Slot[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                GameObject obj = new GameObject("Slot_" + x + "_" + y);
                obj.transform.SetParent(transform, false);
                obj.transform.localPosition = new Vector3(x, y, 0);
                slots[x, y] = obj.AddComponent<Slot>();
                slots[x, y].x = x;
                slots[x, y].y = y;
                obj.AddComponent<SlotForChip>();
                obj.AddComponent<BoxCollider2D>();
            }
        }

        // Chips go in a second pass, after every slot exists; a chip id below 0 leaves the slot
        // empty, for example -1.
        foreach (Slot slot in slots)
        {
            slot.ResetWall();
            int id = boardData.chips[slot.x, slot.y];
            if (id >= 0)
            {
                GameObject obj = new GameObject("Chip_" + id);
                obj.transform.SetParent(slot.transform, false);
                Chip chip = obj.AddComponent<Chip>();
                chip.id = id;
                slot.GetComponent<SlotForChip>().SetChip(chip);
            }
        }

        // Walls and teleports go in a third pass; a teleport value of 0 or less means the slot
        // gets no SlotTeleport.
        foreach (Slot slot in slots)
        {
            Side side = boardData.walls[slot.x, slot.y];
            if (side != Side.Null)
            {
                GameObject obj = new GameObject("Wall_" + side);
                obj.transform.SetParent(slot.transform, false);
                Wall wall = obj.AddComponent<Wall>();
                wall.parentSlot = slot;
                wall.side = side;
                wall.Initialize();
                // A tap turns the wall a quarter clockwise about its slot.
                obj.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { wall.RotationWall(true); wall.name = "Wall_" + wall.side; });
            }
            if (boardData.teleports[slot.x, slot.y] > 0)
                slot.gameObject.AddComponent<SlotTeleport>().targetID = boardData.teleports[slot.x, slot.y];
        }
    }

    public Slot GetSlot(int x, int y)
    {
        // Out-of-range cells give null, so with a width of 9 both GetSlot(9, 0) and GetSlot(-1, 0)
        // return null.
        if (x < 0 || y < 0 || x >= slots.GetLength(0) || y >= slots.GetLength(1))
            return null;
        return slots[x, y];
    }

    public Slot GetNearSlot(int x, int y, Side side)
    {
        // Side.Null has offset (0, 0) and returns the slot itself, and a neighbour outside the
        // board returns null.
        return GetSlot(x + sideX[(int)side], y + sideY[(int)side]);
    }

    public Vector3 GetSlotPosition(int x, int y)
    {
        // The cell offset is added in world units to the board's world position.
        return transform.position + new Vector3(x, y, 0);
    }

    /// <summary>
    /// Shows the swap the tutorial step asks for, from one control cell to the other.
    /// </summary>
    public void CreateTutorialGuideCursor(BoardPosition from, BoardPosition to)
    {
        // Only one cursor exists at a time, and a new call replaces the old one.
        if (guideCursor)
            Destroy(guideCursor);
        guideCursor = new GameObject("TutorialGuideCursor_" + from.x + "_" + from.y + "_to_" + to.x + "_" + to.y);
        guideCursor.transform.SetParent(transform, false);
        guideCursor.transform.position = GetSlotPosition(from.x, from.y);
    }

    /// <summary>
    /// Blocks swaps on every slot but the two control cells (all of them when the step has none).
    /// </summary>
    public void SwapBlockerExceptControlPart(BoardPosition control1, BoardPosition control2)
    {
        // The old blockers are cleared first so that repeated tutorial steps do not stack them.
        foreach (GameObject blocker in swapBlockers)
            Destroy(blocker);
        swapBlockers.Clear();

        foreach (Slot slot in slots)
        {
            // The position (-1, -1) matches no slot, so a step with no control cells blocks every
            // slot. GameMain looks for a child named "SwapBlocker".
            if ((slot.x == control1.x && slot.y == control1.y) || (slot.x == control2.x && slot.y == control2.y))
                continue;
            GameObject blocker = new GameObject("SwapBlocker");
            blocker.transform.SetParent(slot.transform, false);
            swapBlockers.Add(blocker);
        }
    }

    public void ReleaseAllSwapBlocker()
    {
        foreach (GameObject blocker in swapBlockers)
            Destroy(blocker);
        swapBlockers.Clear();
        if (guideCursor)
            Destroy(guideCursor);
    }
}
