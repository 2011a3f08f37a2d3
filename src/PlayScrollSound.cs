/*
 * While the attached ScrollRect moves vertically after a drag starts, plays the scroll sound over
 * and over, spacing the plays by speed divided by the vertical scroll speed, so faster scrolling
 * plays it more often.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayScrollSound : MonoBehaviour, IBeginDragHandler
{
    Coroutine curCoroutine;
    ScrollRect scrollRect;

    [Range(10, 300)]
    public int speed = 100;

    #region iBeginDrag인터페이스 요구 메서드


    public void OnBeginDrag(PointerEventData eventData)
    {
        // A new drag stops the running loop first, so only one loop plays sounds at a time.
        if (curCoroutine != null)
            StopCoroutine(curCoroutine);

        curCoroutine = StartCoroutine(PlaySound());
    }

    #endregion

    // Start is called before the first frame update
    void Start()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    IEnumerator PlaySound()
    {
        while (true)
        {
            // The int cast truncates, so a vertical speed below 1 counts as stopped.
            if (Mathf.Abs((int)scrollRect.velocity.y) > 0)
            {
                SoundSFX.Play(SFXIndex.Scroll);
                // With speed 100 and velocity.y of -500, the next sound comes 0.2 seconds later.
                yield return new WaitForSeconds(speed / Mathf.Abs(scrollRect.velocity.y));
            }
            else
                yield return null;
        }
    }
}
