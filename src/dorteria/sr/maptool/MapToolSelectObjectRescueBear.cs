/*
 * Palette handler for Rescue Bear map-tool objects: it passes the chosen item's state and sprite
 * key to the MapToolManager singleton.
 */
using UnityEngine;
using UnityEngine.UI;
namespace dorteria.sr.maptool
{
	/// <summary>
	/// Map Tool UI에서 오브젝트를 선택하는 팔레트 UI 및 기능 클래스
	/// </summary>
	public class MapToolSelectObjectRescueBear : MapToolSelectObject {

		public MapToolSelectObjectRescueBear() : base()
		{
			
		}

        public override void Start()
        {
            base.Start();
        }

        public override void OnEnable()
        {
            base.OnEnable();
        }
        
        public override void SelectItem(GameObject selectedItem)
        {
			string state = selectedItem.name;
			// Any name starting with "RB" collapses to the state "RB", while the sprite key below
			// keeps the full name; "RB_01" gives state "RB" and key "RB_01".
			if (selectedItem.name.Substring(0,2)== "RB")
			{
				state = "RB";
			}

			MonoSingleton<MapToolManager>.Instance.OnSelectItem(menuType, state);
            MonoSingleton<MapToolManager>.Instance.SelectedSpriteKey = selectedItem.name;
        }
    }
}
