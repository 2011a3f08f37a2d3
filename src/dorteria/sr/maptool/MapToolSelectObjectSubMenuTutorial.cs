/*
 * Edits the current map's tutorial-guide list and shows one numbered button per entry in a grid.
 * Button labels double as indices: each is renumbered from 1 after every rebuild, add or delete,
 * so label minus one is the guide's position in listTutorialGuide. Clicking a button records it as
 * selected and calls DrawOrCleanTutorialIcon, first for the previous index and then for the new
 * one. Deleting removes both the button and the data entry at the selected index, then renumbers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace dorteria.sr.maptool
{
    public class MapToolSelectObjectSubMenuTutorial : MapToolSelectObject
    {
        public Button ButtonAdd;
        public Button ButtonDel;

        public GameObject PrefabTutorialGuide;

        public GameObject ObjTutorialListGrid;

        GameObject SelectedObjGuide = null;
        List<GameObject> listObjGuide = new List<GameObject>();

        /// <summary>
        /// Set to -1 when nothing is selected; DrawOrCleanTutorialIcon treats -1 as a no-op.
        /// </summary>
        public int selectedIndex = -1;

        public MapToolSelectObjectSubMenuTutorial() : base()
        {

        }

        public override void Start()
        {
            base.Start();

            ButtonAdd.onClick.AddListener(delegate () { OnPressAddButton(); });
            ButtonDel.onClick.AddListener(delegate () { OnPressDelButton(); });

            // Builds the buttons only after the listeners are wired, from whatever guides the map
            // already holds.
            Reset();
        }

        public override void OnEnable()
        {
            base.OnEnable();
            selectedIndex = -1;
        }

        public void OnDisable()
        {
            // Passes the current guide's index to the slot calls before the selection is dropped;
            // if nothing is selected, the index is -1 and nothing happens.
            DrawOrCleanTutorialIcon(selectedIndex);
            selectedIndex = -1;
            SelectedObjGuide = null;
        }

        public void Reset()
        {
            selectedIndex = -1;

            foreach (GameObject obj in listObjGuide)
            {
                Destroy(obj);
            }
            listObjGuide.Clear();

            // One button per stored guide, created in list order so positions match data indices.
            for (int i = 0; i < MapData.main.CurrentMapBoardData.listTutorialGuide.Count; i++)
            {
                CreateGuideObject();
            }

            // Labels run 1..n in button order; OnPressGuideButton parses them back into indices.
            int count = 1;
            foreach (GameObject obj in listObjGuide)
            {
                Text text = obj.GetComponentInChildren<Text>();
                text.text = (count++).ToString();
            }
        }

        public void OnPressAddButton()
        {
            // The data entry and its button are appended together, keeping both lists the same
            // length.
            MapData.main.CurrentMapBoardData.listTutorialGuide.Add(new MapDataTutorialGuide());
            CreateGuideObject();

            int count = 1;
            foreach (GameObject obj in listObjGuide)
            {
                Text text = obj.GetComponentInChildren<Text>();
                text.text = (count++).ToString();
            }
        }

        void CreateGuideObject()
        {
            GameObject tempObj = GameObject.Instantiate(PrefabTutorialGuide);
            tempObj.transform.SetParent(ObjTutorialListGrid.transform, false);

            tempObj.GetComponent<Button>().onClick.AddListener(delegate () { OnPressGuideButton(tempObj); });

            // Clicks also arrive through the prefab's EventTrigger, so the prefab must have one,
            // or GetComponent returns null here.
            EventTrigger.TriggerEvent rightButtonClick = new EventTrigger.TriggerEvent();
            rightButtonClick.AddListener(OnPointerClick);
            EventTrigger.Entry evenRightButtonClick = new EventTrigger.Entry { callback = rightButtonClick, eventID = EventTriggerType.PointerClick };
            tempObj.GetComponent<EventTrigger>().triggers.Add(evenRightButtonClick);

            listObjGuide.Add(tempObj);
        }

        public void OnPressDelButton()
        {
            if (SelectedObjGuide == null)
            {
                return;
            }

            // Runs for the guide being removed while selectedIndex still points at it.
            DrawOrCleanTutorialIcon(selectedIndex);

            listObjGuide.Remove(SelectedObjGuide);
            Destroy(SelectedObjGuide);
            SelectedObjGuide = null;

            // Safe to pair with the button removal only because labels match positions; deleting
            // label 2 of 3 removes data index 1, and the remaining buttons are relabelled 1 and 2.
            MapData.main.CurrentMapBoardData.listTutorialGuide.RemoveAt(selectedIndex);
            selectedIndex = -1;

            int count = 1;
            foreach (GameObject obj in listObjGuide)
            {
                Text text = obj.GetComponentInChildren<Text>();
                text.text = (count++).ToString();
            }
        }

        public void OnPressGuideButton(GameObject obj)
        {
            DrawOrCleanTutorialIcon(selectedIndex);

            SelectedObjGuide = obj;

            int tempResult;
            int.TryParse(obj.GetComponentInChildren<Text>().text, out tempResult);
            // Label "3" gives index 2; an unparsable label leaves tempResult at 0, giving -1.
            selectedIndex = tempResult - 1;

            DrawOrCleanTutorialIcon(selectedIndex);
        }

        /// <summary>
        /// Del 으로 특정 타일 이탈시에는 미리 On 해둔 Highlight를 그대로 남겨둔다.
        /// </summary>
        public void DrawOrCleanTutorialIcon(int index)
        {
            if (index == -1)
            {
                return;
            }

            foreach (MapToolSlot slot in MonoSingleton<MapToolManager>.Instance.SlotsInfo)
            {
                // Each slot is tested against every highlight position, then against both control
                // positions, matching on x and y.
                foreach (BoardPosition node in MapData.main.CurrentMapBoardData.listTutorialGuide[index].TutoHighlight)
                {
                    if (node.x == slot.boardPosition.x && node.y == slot.boardPosition.y)
                    {
                        slot.SetTutorialHighlight();
                    }
                }
                BoardPosition control1 = MapData.main.CurrentMapBoardData.listTutorialGuide[index].TutoControl1;
                if (control1.x == slot.boardPosition.x && control1.y == slot.boardPosition.y)
                {
                    slot.SetTutorialControl();
                }
                BoardPosition control2 = MapData.main.CurrentMapBoardData.listTutorialGuide[index].TutoControl2;
                if (control2.x == slot.boardPosition.x && control2.y == slot.boardPosition.y)
                {
                    slot.SetTutorialControl();
                }
            }
        }
    }
}
