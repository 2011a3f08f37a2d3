using UnityEngine;

/// <summary>
/// The lobby's option button.
/// </summary>
public class UIOptionButton : MonoBehaviour
{
}
