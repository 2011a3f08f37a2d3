/*
 * Map-tool palette. Start hooks every Button below ItemRoot, inactive ones included. A click sends
 * menuType and the button's GameObject name to MapToolManager, as both the state and the sprite
 * key. OnPointerClick clears only the state on a right click and leaves the sprite key as it was.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace dorteria.sr.maptool
{
    /// <summary>
    /// A map-tool palette: each Button under ItemRoot selects its object for this menu; a right click
    /// clears the pick.
    /// </summary>
    public class MapToolSelectObject : MonoBehaviour
    {
        public string menuType;
        public Transform ItemRoot;

        public virtual void Start()
        {
            foreach (Button button in ItemRoot.GetComponentsInChildren<Button>(true))
            {
                GameObject item = button.gameObject;
                // Each listener captures its own item, so each button reports its own name.
                button.onClick.AddListener(delegate () { SelectItem(item); });
            }
        }

        public virtual void OnEnable()
        {
        }

        public virtual void SelectItem(GameObject selectedItem)
        {
            MonoSingleton<MapToolManager>.Instance.OnSelectItem(menuType, selectedItem.name);
            // Setting the key after OnSelectItem redraws the text a second time, now with the new
            // key.
            MonoSingleton<MapToolManager>.Instance.SelectedSpriteKey = selectedItem.name;
        }

        public void OnPointerClick(BaseEventData eventData)
        {
            PointerEventData pointer = eventData as PointerEventData;
            if (pointer != null && pointer.button == PointerEventData.InputButton.Right)
                MonoSingleton<MapToolManager>.Instance.OnSelectItem(menuType, null);
        }
    }
}
