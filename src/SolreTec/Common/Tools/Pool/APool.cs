using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolreTec.Common.Tools.Pool
{
    public abstract class APool<T> : MonoBehaviour where T : Component
    {
        [SerializeField]
        private List<T> _items = new List<T>();

        // The first idle (inactive) item, else the first one.
        public T GetItem()
        {
            return _items.FirstOrDefault(item => !item.gameObject.activeSelf) ?? _items.FirstOrDefault();
        }
    }
}
