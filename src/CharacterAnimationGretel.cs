using UnityEngine;

/// <summary>
/// Gretel's animator: ChangeAnimation plays the state named after the key and keeps it as CurrentState.
/// Keys without a name here are played under their number.
/// </summary>
public class CharacterAnimationGretel : MonoBehaviour
{
    public enum MoveStateKey
    {
        IdleBase = 1,
        IdleTutorial = 101,
    }

    public enum CharacterPositionType
    {
        Default,
        TutorialPopup,
    }

    public CharacterPositionType PositionType;
    public Animator animator;

    public MoveStateKey CurrentState { get; private set; }

    public void ChangeAnimation(MoveStateKey key)
    {
        CurrentState = key;
        animator.Play(key.ToString());
    }
}
