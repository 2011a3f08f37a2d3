using UnityEngine;

/// <summary>
/// The witch's animator: ChangeAnimation plays the state named after the key and keeps it as CurrentState.
/// </summary>
public class CharacterAnimationWitch : MonoBehaviour
{
    public enum MoveStateKey
    {
        IdleBase = 1,
    }

    public Animator animator;

    public MoveStateKey CurrentState { get; private set; }

    public void ChangeAnimation(MoveStateKey key)
    {
        CurrentState = key;
        animator.Play(key.ToString());
    }
}
