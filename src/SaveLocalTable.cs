/*
 * Component with an empty constructor and Start, so it does nothing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SaveLocalTable : MonoBehaviour
{
    public SaveLocalTable ()
    {
    }

    private void Start ()
    {
    }
}
