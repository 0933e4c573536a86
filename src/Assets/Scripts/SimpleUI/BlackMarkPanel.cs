/*
 * Builds the list of mark offers from every shop resource whose type parses to BlackMark, ordered
 * by ShopOrder. It clones a hidden template entry for each enabled resource and gives each clone
 * an end action that closes this window. Each call first destroys the clones from the previous
 * call, so the list is rebuilt from the current definitions every time it is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using Core.Character;
using Core.Interactions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class BlackMarkPanel : PopUp
{
    [SerializeField] private GameObject _blackMarkGameObject;
    
    private List<GameObject> _marks = new List<GameObject>();
    
    public void InitWindow()
    {
        List<ShopResource> resources = ConcreteSharedLogic.src.Items.Definitions.GetAll<ShopResource>();
        List<ShopResource> shopResources = new List<ShopResource>();
        for (int i = 0; i < resources.Count; i++)
        {
            var shopType = resources[i].ShopType;
            // Enum.Parse throws if the stored string names no ShopType member.
            var type = (ShopManagerUI.ShopType) Enum.Parse(typeof(ShopManagerUI.ShopType), shopType);

            if (type != ShopManagerUI.ShopType.BlackMark) continue;
            
            shopResources.Add(resources[i]);
        }
        
        // Сортируем по приоритету вывода
        shopResources = shopResources.OrderBy(x => x.ShopOrder).ToList();

        // Clones from an earlier call are removed so repeated Show calls do not duplicate entries.
        for (int i = 0; i < _marks.Count; i++)
        {
            Destroy(_marks[i]);
        }
        
        _marks.Clear();
        
        for (int i = 0; i < shopResources.Count; i++)
        {
            if (!shopResources[i].Enabled) continue;
            
            // The template is switched on only while cloning so each copy starts active, then
            // switched off again so the template itself stays hidden.
            _blackMarkGameObject.SetActive(true);
            GameObject currentItem = Instantiate(_blackMarkGameObject, _blackMarkGameObject.transform.parent);
            currentItem.GetComponent<BlackMarkObject>().InitMarkObject(shopResources[i], () =>
            {
                DisableWindow();   
            });
            
            _marks.Add(currentItem);
            
            _blackMarkGameObject.SetActive(false);
        }

        ShowWindow();
        SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.Show<BlackMarkPanel>();
    }

    public void Show()
    {
        InitWindow();
    }
}
