/*
 * Recycles effect objects made from one prefab. Pull takes the first idle object from the list or
 * instantiates a new one, then activates it and marks it reserved. Put returns an object to the
 * list and deactivates it. The list holds only idle objects, so the pool grows by one whenever
 * Pull finds it empty and never shrinks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Effects
{
    /// <summary>
    /// Kept in step with the object's active state: a reserved object is active and in use.
    /// </summary>
    public class EffectPoolObject : MonoBehaviour
    {
        public bool IsReserved { get; set; }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }

        public void Reserve()
        {
            SetActive(true);
            IsReserved = true;
        }

        public void RemoveReserve()
        {
            SetActive(false);
            IsReserved = false;
        }
    }
    
    public class EffectPool
    {
        private GameObject _prefab;
        private List<EffectPoolObject> _list;

        public EffectPool(GameObject prefab, Transform root)
        {
            _prefab = prefab;
            _list = new List<EffectPoolObject>();
        }

        public EffectPoolObject Pull()
        {
            EffectPoolObject obj;

            if (_list.Count > 0)
            {
                // Removing the object keeps objects that are in use out of the idle list.
                obj = _list[0];
                RemoveFromPoolList(obj);
            }
            else
            {
                obj = Generate();
            }

            obj.Reserve();
            return obj;
        }

        private void AddToPoolList(EffectPoolObject obj)
        {
            _list.Add(obj);
        }

        private void RemoveFromPoolList(EffectPoolObject obj)
        {
            _list.Remove(obj);
        }

        public void Put(EffectPoolObject obj)
        {
            // Putting the same object twice adds it to the list twice.
            AddToPoolList(obj);
            obj.RemoveReserve();
        }

        private EffectPoolObject Generate()
        {
            var go = Object.Instantiate(_prefab);

            var obj = go.GetComponent<EffectPoolObject>();
            // The component is added here, so prefabs that lack it still work.
            if (obj == null)
            {
                obj = go.AddComponent<EffectPoolObject>();
            }

            return obj;
        }
    }
}
