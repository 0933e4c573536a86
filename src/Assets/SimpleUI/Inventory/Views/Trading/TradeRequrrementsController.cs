/*
 * Builds one counter row per trade requirement from the shared trade island module, then refreshes
 * each row's text and icon opacity every frame. OnEnable clears old rows and clones the sample
 * child once per info entry. Update rebuilds through OnEnable when the entry count changes, then
 * writes the counts in dictionary enumeration order, matching rows by index. Colorise and
 * DeselectAll tint or reset the rows built so far.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI.Inventory.Trading
{
    public class TradeRequrrementsController : MonoBehaviour
    {
        [SerializeField] private TradeElementWithCount _tradeElementWithCountSample;


        private TradeIslandModule _tradeIslandModule;
        private List<TradeElementWithCount> _elements = new List<TradeElementWithCount>();
        private Dictionary<int, TradeIteInfo> _info;

        private void OnEnable()
        {
            // The sample is kept because it is the template for Instantiate, and clearing
            // _elements keeps row indexes aligned with the new clones.
            DestroyAllChildrenExcpet(_tradeElementWithCountSample.transform);               _elements.Clear();

            _tradeIslandModule = UnitySharedLogic.Instance.SharedLogic.Get<TradeIslandModule>();
            // When the module is inactive no rows are built and _elements stays empty, and Update
            // returns early as well.
            if (!_tradeIslandModule.IsActive())
            {
                return;
            }
            _info = _tradeIslandModule.GetInfo();
            foreach (var infoForTrade in _info)
            {
                TradeElementWithCount tradeElementWithCount =
                    Instantiate(_tradeElementWithCountSample, this.transform).GetComponent<TradeElementWithCount>();
                tradeElementWithCount.gameObject.SetActive(true);
                // The dictionary key is mapped through Definitions.ItemsHashMap to get the value
                // passed to Definitions.Get.
                tradeElementWithCount.SetItem(Definitions.Get<GameItem>(Definitions.ItemsHashMap[infoForTrade.Key]));
                _elements.Add(tradeElementWithCount);
            }
        }

        private void Update()
        {
            if (!_tradeIslandModule.IsActive())
            {
                return;
            }
            // Rows are paired with entries by position, so a count mismatch would index the wrong
            // rows or run past the list; rebuilding first keeps them in step.
            if (_elements.Count != _tradeIslandModule.GetInfo().Count)
            {
                OnEnable();
            }
            int i = 0;
            foreach (var infoForTrade in _tradeIslandModule.GetInfo())
            {
                string color = "<color=#FF0000>";
                Color current = _elements[i].Icon.color;
                current.a = 0.35f;
                // A met requirement (Added >= Needed) shows white text and a fully opaque icon,
                // otherwise red text and alpha 0.35; for example 2/5 is red and faded, and 5/5 is
                // white.
                if (infoForTrade.Value.Added >= infoForTrade.Value.Needed)
                {
                    color = "<color=#FFFFFF>";
                    current.a = 1f;
                }

                _elements[i].Icon.color = current;
                _elements[i++].Counter.text = $"{color}{infoForTrade.Value.Added}<color=#E2DBC8>/{infoForTrade.Value.Needed}";
            }
        }

        public void DestroyAllChildrenExcpet(Transform excpet)
        {
            List<GameObject> del = new List<GameObject>();
            for (int i = 0; i < this.transform.childCount; i++)
            {
                var child = this.transform.GetChild(i).gameObject;
                if (child.gameObject != excpet.gameObject)
                {
                    del.Add(child);
                }
            }

            // Each pass destroys the head of the list and drops it, with passes capped at 200.
            for (int i = 0; del.Count > 0 && i < 200; i++)
            {
                var pointToDestroy = del[0]; 
                UnityEngine.Object.Destroy(pointToDestroy);
                if (del[0] == pointToDestroy)
                {
                    del.RemoveAt(0);
                }
            }
        }

        public void Colorise(IGameItemReciever sender)
        {
            foreach (TradeElementWithCount tradeElementWithCount in _elements)
            {
                // Only rows that accept the sender turn green; the others keep their colour until
                // DeselectAll.
                if (tradeElementWithCount.CanRecieve(sender))
                {
                    tradeElementWithCount.Colorise(Color.green);
                }
            }
        }

        public void DeselectAll()
        {
            foreach (TradeElementWithCount tradeElementWithCount in _elements)
            {
                tradeElementWithCount.UnColorise();
            }
        }
    }
}
