using UnityEngine;

namespace Dorteria.UnityEngine.UI.Ext
{
    /// <summary>
    /// The owner of a DynamicScrollRect fills a recycled row with the data at index.
    /// </summary>
    public interface IEventDynamicScrollRect
    {
        GameObject GetReplaceObject(GameObject replaceObj, int index);
    }
}
