/*
 * Keeps the last awakened instance in main; TeleportChip hands a chip to a slot and moves it
 * there.
 */
using UnityEngine;

public class AnimationAssistant : MonoBehaviour
{
    public static AnimationAssistant main;

    void Awake()
    {
        main = this;
    }

    public void TeleportChip(Chip chip, Slot target)
    {
        target.GetComponent<SlotForChip>().SetChip(chip);
        chip.transform.position = target.transform.position;
    }
}
