/*
 * Moves the chip on this slot to the slot chosen by targetID once gravity is allowed, the chip is
 * movable and settled, no block covers the slot, and the target is empty.
 */
using UnityEngine;

public class SlotTeleport : MonoBehaviour
{
    public Slot slot;
    public Slot target;
    public int targetID;

    readonly float delay = 0.15f;
    float lastTime = -10;

    // Use this for initialization
    void Start()
    {
        slot = GetComponent<Slot>();
        Initialize();
    }

    void Initialize()
    {
        int2 point = ConvertIDtoPosition(targetID);
        target = BoardManager.main.GetSlot(point.x, point.y);
        if (target)
            target.teleportTarget = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!target)
            return;
        if (!GameMain.main.CanIGravity())
            return;
        if (!slot.GetChip())
            return;
        if (!slot.GetChip().canMove)
            return;
        if (target.GetChip())
            return;
        if (slot.GetBlock())
            return;
        if (slot.GetChip().transform.position != slot.transform.position)
            return;
        // At most one teleport per 0.15 s; lastTime starts at -10 so the first one is not held
        // back.
        if (lastTime + delay > Time.time)
            return;
        lastTime = Time.time;

        AnimationAssistant.main.TeleportChip(slot.GetChip(), target);
    }

    /// <summary>
    /// Turns a 1-based ID into a position on rows of 12: ID 14 gives y = floor(13 / 12) = 1 and x =
    /// 13 - 12 = 1.
    /// </summary>
    public static int2 ConvertIDtoPosition(int teleportID)
    {
        int2 result = new int2();
        result.y = Mathf.FloorToInt(((float)(teleportID - 1) / 12));
        result.x = teleportID - 1 - result.y * 12;

        return result;
    }
}
