using UnityEngine;

/// <summary>
/// Gretel's animator: ChangeAnimation plays the state named after the key.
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
        TutorialPopup,
    }

    public CharacterPositionType PositionType;
    public Animator animator;

    public void ChangeAnimation(MoveStateKey key)
    {
        animator.Play(key.ToString());
    }
}
