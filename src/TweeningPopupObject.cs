/*
 * Serializable settings for one tweened popup object: its delay and duration.
 */
using UnityEngine;

[System.Serializable]
public class TweeningPopupObject
{
    public GameObject obj;
    public float delay = 0.25f;
    public float duration = 0.26f;
}
