using UnityEngine.SceneManagement;

/// <summary>
/// The "CharacterEffectTest" dev scene: each dropdown plays the chosen state on its character's Animator.
/// </summary>
public static class CharacterEffectTestScene
{
    public static void Register()
    {
        SceneManager.RegisterScene("CharacterEffectTest", () =>
        {
            CharacterEffectTest test = Placeholder.Make<CharacterEffectTest>("CharacterEffectTest");
            test.DropdownWitch.onValueChanged.AddListener(test.OnSelectDropDownWitch);
            test.DropdownGretel.onValueChanged.AddListener(test.OnSelectDropDownGretel);
        });
    }
}
