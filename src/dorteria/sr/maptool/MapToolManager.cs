/*
 * Builds the map tool from level gid: Awake replaces MapData.main and creates one MapToolSlot
 * child per cell of its current board. It stores the menu, state and sprite key picked in a
 * palette. Both OnSelectItem and the SelectedSpriteKey setter redraw TextSelected, so a palette
 * pick shows the newest values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace dorteria.sr.maptool
{
    /// <summary>
    /// The map tool: loads level gid into MapData.main, makes one MapToolSlot per board cell and shows the
    /// palette pick (menu, state, sprite key) in TextSelected.
    /// </summary>
    public class MapToolManager : MonoSingleton<MapToolManager>
    {
        /// <summary>
        /// Read only in Awake, so it must be set before this object wakes; changing it later does
        /// not reload the map.
        /// </summary>
        public int gid = 1;
        public Text TextSelected;
        public List<MapToolSlot> SlotsInfo = new List<MapToolSlot>();

        string selectedMenuType;
        string selectedState;
        string selectedSpriteKey;

        public string SelectedSpriteKey
        {
            get { return selectedSpriteKey; }
            set
            {
                selectedSpriteKey = value;
                ShowSelection();
            }
        }

        public override void Awake()
        {
            base.Awake();
            MapData.main = new MapData(gid);
            MapBoardData board = MapData.main.CurrentMapBoardData;
            // Rows go from top to bottom, so SlotsInfo starts with the top row, left to right, and
            // cell (x, y) is at index (height-1-y)*width + x. Example: on a 9 by 9 board, (0,8) is
            // at index 0 and (0,0) is at 72.
            for (int y = board.height - 1; y >= 0; y--)
            {
                for (int x = 0; x < board.width; x++)
                {
                    GameObject obj = new GameObject("MapToolSlot_" + x + "_" + y);
                    obj.transform.SetParent(transform, false);
                    // Cells sit one unit apart, at their board coordinates in this object's local
                    // space.
                    obj.transform.localPosition = new Vector3(x, y, 0);
                    MapToolSlot slot = obj.AddComponent<MapToolSlot>();
                    slot.boardPosition = new BoardPosition(x, y);
                    SlotsInfo.Add(slot);
                }
            }
        }

        public void OnSelectItem(string menuType, string state)
        {
            selectedMenuType = menuType;
            selectedState = state;
            ShowSelection();
        }

        void ShowSelection()
        {
            // A part that was never set prints as an empty string.
            TextSelected.text = selectedMenuType + ": " + selectedState + " (" + selectedSpriteKey + ")";
        }
    }
}
