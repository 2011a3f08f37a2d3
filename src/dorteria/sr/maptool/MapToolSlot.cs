using UnityEngine;

namespace dorteria.sr.maptool
{
    /// <summary>
    /// A board cell in the map tool. The tutorial marks are child objects that each call switches on or off.
    /// </summary>
    public class MapToolSlot : MonoBehaviour
    {
        public BoardPosition boardPosition;

        GameObject objHighlight;
        GameObject objControl;

        void Awake()
        {
            objHighlight = MakeMark("TutorialHighlight");
            objControl = MakeMark("TutorialControl");
        }

        GameObject MakeMark(string markName)
        {
            GameObject obj = new GameObject(markName);
            obj.transform.SetParent(transform, false);
            obj.SetActive(false);
            return obj;
        }

        public void SetTutorialHighlight()
        {
            objHighlight.SetActive(!objHighlight.activeSelf);
        }

        public void SetTutorialControl()
        {
            objControl.SetActive(!objControl.activeSelf);
        }
    }
}
