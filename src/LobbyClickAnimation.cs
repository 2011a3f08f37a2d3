/*
 * Plays a click reaction on a lobby map object when it is tapped outside any UI element. Start
 * hides every click object. A tap activates one random entry of ObjClicks. If that entry has an
 * Animator with a current clip, this object is hidden and the timer restarts with the clip's
 * length. EndOfClickAnimation then reports the click as an app event, reactivates this object and
 * hides all click objects.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class LobbyClickAnimation : MonoBehaviour {
	public GameObject[] ObjClicks;
	public float particlePlayTime;

	private void Start()
	{
		foreach (GameObject go in ObjClicks)
			if (go != null)
				go.SetActive(false);
	}

	private void OnMouseUp()
	{
		// Taps that land on a UGUI element are ignored, so overlaid UI does not trigger the map
		// object.
		if (Utils.IsUGUIHit(Input.mousePosition))
			return;

		if (ObjClicks != null && ObjClicks.Length > 0)
		{
			GameObject obj = ObjClicks[UnityEngine.Random.Range(0, ObjClicks.Length)];
			if (obj != null)
			{
				Animator anim = obj.GetComponent<Animator>();
				if (obj != null)
				{
					obj.SetActive(true);
					// Without an Animator or its clip info, the click object shows for particlePlayTime;
					// a clip's own length replaces this timer.
					CancelInvoke();
					Invoke("EndOfClickAnimation", particlePlayTime);
					if (anim)
					{
						AnimatorClipInfo[] clipInfo = anim.GetCurrentAnimatorClipInfo(0);
						if (clipInfo.Length > 0)
						{
							AnimatorStateInfo animinfo = anim.GetCurrentAnimatorStateInfo(0);
							int hash = animinfo.fullPathHash;
							float duration = clipInfo[0].clip.length;
							anim.Play(hash, 0, 0);
							gameObject.SetActive(false);
							// Drops the fallback timer set above so only the clip-length call
							// remains.
							CancelInvoke();
							Invoke("EndOfClickAnimation", duration);
						}
					}
				}
			}
		}
	}

	private void EndOfClickAnimation()
	{
	    if (this != null && gameObject != null)
	    {
            MonoSingleton<AppEventManager>.Instance.SendAppEventMISCWorldMapObjectClicked(MonoSingleton<LobbyManager>.Instance.CurrentEpisodeMapNo, gameObject.name);
        }
		gameObject.SetActive(true);
		foreach (GameObject obj in ObjClicks)
		{
			if (obj != null)
				obj.SetActive(false);
		}
	}
}
