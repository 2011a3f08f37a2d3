using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace dorteria.sr.maptool
{
    /// <summary>
    /// Keeps each special-drop item's probability in the edited board (by item name) and shows their total.
    /// Text that is not a whole number counts as 0.
    /// </summary>
    public class GeneratorSpecialDropList : MonoBehaviour
    {
        public Text TextTotal;

        public void OnChangeItemsProb(string itemName, string text)
        {
            int prob;
            int.TryParse(text, out prob);
            Dictionary<string, int> probs = MapData.main.CurrentMapBoardData.specialDropItemsProb;
            probs[itemName] = prob;

            int total = 0;
            foreach (int value in probs.Values)
                total += value;
            TextTotal.text = total.ToString();
        }
    }
}
