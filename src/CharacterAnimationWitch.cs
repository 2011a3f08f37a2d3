using UnityEngine;

/// <summary>
/// The witch's animator: ChangeAnimation plays the state named after the key.
/// </summary>
public class CharacterAnimationWitch : MonoBehaviour
{
    public enum MoveStateKey
    {
        IdleBase = 1,
    }

    public Animator animator;

    public void ChangeAnimation(MoveStateKey key)
    {
        animator.Play(key.ToString());
    }
}
