/*
 * Init must run first. It takes the row objects, which already show indexes 0 onward, sets the
 * content height for totalCount rows, and places each row. Every LateUpdate derives the first
 * visible index from the content's scroll offset. It gives each row the index in the visible
 * window that matches the row's position modulo the row count. It then asks the owner to refill
 * only rows whose index changed and moves them. rows and rowIndexes are parallel lists, and
 * RemoveAllListObjects empties both, which stops the recycling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Dorteria.UnityEngine.UI.Ext
{
    /// <summary>
    /// A vertical list of totalCount rows drawn with a few row objects: as the content scrolls, a row
    /// that leaves the view moves to the other end and its owner refills it for its new index.
    /// </summary>
    public class DynamicScrollRect : ScrollRect
    {
        IEventDynamicScrollRect owner;
        readonly List<GameObject> rows = new List<GameObject>();
        readonly List<int> rowIndexes = new List<int>();
        int totalCount;
        /// <summary>
        /// Distance between the tops of neighbouring rows.
        /// </summary>
        float step;

        /// <summary>
        /// rows already show the indexes 0..rows.Count-1.
        /// </summary>
        public void Init(IEventDynamicScrollRect owner, List<GameObject> rows, int totalCount, float itemSize, float itemSpacing)
        {
            this.owner = owner;
            this.rows.Clear();
            this.rows.AddRange(rows);
            this.totalCount = totalCount;
            step = itemSize + itemSpacing;
            content.sizeDelta = new Vector2(content.sizeDelta.x, totalCount * step);
            rowIndexes.Clear();
            for (int i = 0; i < rows.Count; i++)
            {
                rowIndexes.Add(i);
                Place(i);
            }
        }

        public GameObject GetFirstListItem()
        {
            int first = -1;
            for (int i = 0; i < rows.Count; i++)
            {
                if (rows[i] && (first < 0 || rowIndexes[i] < rowIndexes[first]))
                    first = i;
            }
            // Returns the live row with the smallest index, or null when every row is gone.
            return first < 0 ? null : rows[first];
        }

        public void RemoveAllListObjects()
        {
            foreach (GameObject row in rows)
            {
                if (row)
                    Destroy(row);
            }
            rows.Clear();
            rowIndexes.Clear();
            totalCount = 0;
        }

        void LateUpdate()
        {
            int count = rows.Count;
            if (owner == null || count == 0 || step <= 0f)
                return;
            // The floor and the clamp keep first between 0 and totalCount - count, and a negative
            // offset gives 0.
            int first = (int)Math.Floor(content.localPosition.y / step);
            first = Math.Max(0, Math.Min(first, totalCount - count));
            for (int i = 0; i < count; i++)
            {
                // With step 100, 5 rows, 20 items and an offset of 730, first is 7. Rows 2, 3 and
                // 4 show 7, 8 and 9, and rows 0 and 1 show 10 and 11. A row's index always keeps
                // its position modulo 5, so only rows leaving the view change.
                int index = first + ((i - first) % count + count) % count;
                // A destroyed row keeps its old index and is skipped.
                if (index != rowIndexes[i] && rows[i])
                {
                    rowIndexes[i] = index;
                    owner.GetReplaceObject(rows[i], index);
                    Place(i);
                }
            }
        }

        void Place(int row)
        {
            Vector3 position = rows[row].transform.localPosition;
            // Rows run downward from 0, and x and z are kept.
            rows[row].transform.localPosition = new Vector3(position.x, -rowIndexes[row] * step, position.z);
        }
    }
}
