using System.Collections.Generic;
using UnityEngine;

namespace RaceCentral.UI
{
    /// <summary>
    /// A scrollable UI list: rows created by the caller are added under this object and kept in Items.
    /// </summary>
    public class List : MonoBehaviour
    {
        [global::System.NonSerialized]
        public List<MonoBehaviour> Items = new List<MonoBehaviour>();

        public void AddItem(MonoBehaviour item)
        {
            item.transform.SetParent(transform, false);
            Items.Add(item);
        }

        public void ClearAndDestroyListItems()
        {
            foreach (MonoBehaviour item in Items)
            {
                if (item != null)
                    Destroy(item.gameObject);
            }
            Items.Clear();
        }
    }
}
