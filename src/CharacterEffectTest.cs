/*
 * Builds a test harness that plays chosen move states on a Gretel and a Witch animation component
 * from two UI dropdowns. Start clears each dropdown and fills it with enum values cast from fixed
 * integer ranges. It adds each value to a private list in the same order as the options, so a
 * dropdown index maps straight to a move state. Both characters start in IdleBase. The selection
 * handlers then look up the chosen key by index and pass it to ChangeAnimation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterEffectTest : MonoBehaviour
{
    public CharacterAnimationGretel gretel;
    public CharacterAnimationWitch witch;

    public Dropdown DropdownWitch;
    public Dropdown DropdownGretel;

    /// <summary>
    /// These lists stay index-aligned with the matching dropdown's options because Start appends to
    /// both in the same loop iteration; the selection handlers depend on that alignment.
    /// </summary>
    private readonly List<CharacterAnimationGretel.MoveStateKey> listGretelMoveStateKey = new List<CharacterAnimationGretel.MoveStateKey>();
    private readonly List<CharacterAnimationWitch.MoveStateKey> listWitchMoveStateKey = new List<CharacterAnimationWitch.MoveStateKey>();

    // Use this for initialization
    private void Start()
    {
        DropdownWitch.options.Clear();
        // Integers 1 to 3 and then 101 to 104 are cast to Witch move keys, giving seven options in
        // total; the names shown are whatever ToString returns for each cast value.
        for ( int i = 1; i < 4; i++ )
        {
            var witchMoveStateKey = ( CharacterAnimationWitch.MoveStateKey ) i;
            listWitchMoveStateKey.Add( witchMoveStateKey );
            DropdownWitch.options.Add( new Dropdown.OptionData( witchMoveStateKey.ToString() ) );
        }

        for ( int i = 101; i < 105; i++ )
        {
            var witchMoveStateKey = ( CharacterAnimationWitch.MoveStateKey ) i;
            listWitchMoveStateKey.Add( witchMoveStateKey );
            DropdownWitch.options.Add( new Dropdown.OptionData( witchMoveStateKey.ToString() ) );
        }

        // Gretel gets the same treatment below: 1 to 11 and 101 to 106 give seventeen options.
        witch.ChangeAnimation( CharacterAnimationWitch.MoveStateKey.IdleBase );

        DropdownGretel.options.Clear();
        for ( int i = 1; i < 12; i++ )
        {
            var gretelMoveStateKey = ( CharacterAnimationGretel.MoveStateKey ) i;
            listGretelMoveStateKey.Add( gretelMoveStateKey );
            DropdownGretel.options.Add( new Dropdown.OptionData( gretelMoveStateKey.ToString() ) );
        }

        for ( int i = 101; i < 107; i++ )
        {
            var gretelMoveStateKey = ( CharacterAnimationGretel.MoveStateKey ) i;
            listGretelMoveStateKey.Add( gretelMoveStateKey );
            DropdownGretel.options.Add( new Dropdown.OptionData( gretelMoveStateKey.ToString() ) );
        }

        gretel.ChangeAnimation( CharacterAnimationGretel.MoveStateKey.IdleBase );
    }

    /// <summary>
    /// The index is used directly on the key list, so any option added to the dropdown outside
    /// Start would have no matching entry and would throw an out-of-range error.
    /// </summary>
    public void OnSelectDropDownWitch( int index )
    {
        witch.ChangeAnimation( listWitchMoveStateKey[index] );
    }

    public void OnSelectDropDownGretel( int index )
    {
        gretel.ChangeAnimation( listGretelMoveStateKey[index] );
    }
}
