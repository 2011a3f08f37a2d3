/*
 * Base for lobby icons; subclasses override these empty hooks to switch their notice badge and
 * animation on or off.
 */
using UnityEngine;

public class LobbyIcon : MonoBehaviour {
    public virtual void SetOnNoticeAndAnimation() { }
    public virtual void SetOffNoticeAndAnimation() { }
}
