/*
 * Registers the "MapTool" scene builder. It makes the manager and a special-drop list whose three
 * InputFields each send their end of edit to their own GeneratorSpecialDropItems. It also makes a
 * rescue-bear menu with three item buttons, and a tutorial sub-menu that a toggle shows and hides
 * and that holds a guide-button prefab.
 */
using dorteria.sr.maptool;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The "MapTool" scene: MapToolManager with one slot per cell of level 1, the special-drop list (an InputField
/// per item), the rescue-bear palette and the tutorial step editor.
/// </summary>
public static class MapToolScene
{
    public static void Register()
    {
        SceneManager.RegisterScene("MapTool", () =>
        {
            Placeholder.Make<MapToolManager>("MapTool");

            GeneratorSpecialDropList dropList = Placeholder.Make<GeneratorSpecialDropList>("SpecialDropList");
            Transform items = Placeholder.Make<Transform>("Items", dropList.transform);
            foreach (string item in new[] { "ItemLine", "ItemBomb", "ItemRainbow" })
            {
                InputField field = Placeholder.Make<InputField>(item, items);
                // The handler component sits on the field's own object, so each item's edits go to
                // a separate GeneratorSpecialDropItems.
                field.onEndEdit.AddListener(field.gameObject.AddComponent<GeneratorSpecialDropItems>().OnEndEdit);
            }

            MapToolSelectObjectRescueBear bear = Placeholder.Make<MapToolSelectObjectRescueBear>("RescueBear");
            bear.menuType = "RescueBear";
            foreach (string item in new[] { "RB_Small", "RB_Big", "Eraser" })
                Placeholder.Make<Button>(item, bear.ItemRoot);

            MapToolSelectObjectSubMenuTutorial tutorial = Placeholder.Make<MapToolSelectObjectSubMenuTutorial>("SubMenuTutorial");
            tutorial.menuType = "Tutorial";
            // The menu tab that opens and closes the tutorial panel.
            Toggle tab = Placeholder.Make<Toggle>("ToggleTutorial");
            // isOn is set before the listener is added, so setting it does not call SetActive
            // while the scene is built.
            tab.isOn = true;
            tab.onValueChanged.AddListener(tutorial.gameObject.SetActive);
            // BuildAsset makes the guide a prefab rather than a child placed in the scene, like
            // the Prefab fields that Placeholder fills.
            tutorial.PrefabTutorialGuide = EngineLoop.BuildAsset(() =>
            {
                GameObject guide = new GameObject("ButtonGuide");
                guide.AddComponent<Button>();
                guide.AddComponent<EventTrigger>();
                Placeholder.Make<Text>("Text", guide.transform);
                return guide;
            });
        });
    }
}
