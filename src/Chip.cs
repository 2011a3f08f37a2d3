/*
 * Chip state kept by a slot: id, type, movement flags and potential; only Normal chips are
 * matchable.
 */
using UnityEngine;

public class Chip : MonoBehaviour
{
    public int id;
    public ChipType chipType;
    public SlotForChip parentSlot;
    public bool canMove = true;
    public bool IsMuteki;
    public int potential = 1;

    public bool IsMatchable()
    {
        return chipType == ChipType.Normal;
    }

    public int GetPotential()
    {
        return potential;
    }
}
