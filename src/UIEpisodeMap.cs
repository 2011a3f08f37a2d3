/*
 * Holds references to an episode map's normal and bonus level-ball groups.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UIEpisodeMap : MonoBehaviour
{
    public GameObject ObjLevelBallGroupNormal;
    public GameObject ObjLevelBallGroupBonus;
}
