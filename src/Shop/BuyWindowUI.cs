/*
 * Pop-up that previews every possible item of a shop pack and then plays out what was granted.
 * Show clears earlier views, spawns one view per possible drop sorted by rarity, and sets up
 * either a store purchase button or a rewarded-ad button. Either success path runs BuyItem, which
 * mails the granted items, animates the views and invokes the callback given to SetEndAction.
 * After the animation delay it swaps the buttons for a single OK button. Hide replaces that
 * callback with a no-op.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class BuyWindowUI : PopUp, BuyWindowUIBase
{
    [SerializeField] private Image _ribbon;
    [SerializeField] private TextMeshProUGUI _ribbonText;
    
    [SerializeField] private TextMeshProUGUI _chestName;
    [SerializeField] private TextMeshProUGUI _chestDescription;
    [SerializeField] private Image _chestImage;
    [SerializeField] private Transform _fakeContentTransform;
    [SerializeField] private Transform _chestContentTransform;
    [SerializeField] private GameObject _chestContentObj;
    [SerializeField] private Button _buttonClose;
    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _watchAdButton;
    [SerializeField] private Text _costText;
    [SerializeField] private Button _okButton;
    
    private Action _endAction;

    private List<ShopDropObject> _allObjects = new List<ShopDropObject>();
    private List<DropModule.DropObject> _allDrop = new List<DropModule.DropObject>();
    
    private WaitingPopUp _waitingPopUp;

    /// <summary>
    /// Clears spawned drop views and both lists so a new Show starts empty. Destroy is deferred to
    /// the end of the frame, so childCount stays stable while the loop runs.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < _fakeContentTransform.childCount; i++)
        {
            Destroy(_fakeContentTransform.GetChild(i).gameObject);
        }

        _allObjects = new List<ShopDropObject>();
        _allDrop = new List<DropModule.DropObject>();
    }

    public void SetEndAction(Action endAction)
    {
        _endAction = () => { };
        _endAction = endAction;
    }

    public void Show(ShopResource resource, Sprite ribbon, string ribbonText)
    {
        Reset();
        
        _ribbon.sprite = ribbon;
        _ribbon.gameObject.SetActive(_ribbon.sprite != null);
        _ribbonText.text = ribbonText;

        _chestName.text = GameLocalization.Localize(string.Format("{0}_nameKey", resource.id));
        _chestDescription.text = GameLocalization.Localize(string.Format("{0}_masterpackDescriptionKey", resource.id));
        _chestImage.sprite = GameItem.LoadShopSprite(string.Format("{0}", resource.ImageName));

        // Drops from every DropId are merged for display, while BuyItem grants only from the first
        // DropId.
        foreach (var drop in resource.DropId)
            _allDrop.AddRange(UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(drop));
        
        // Sorted by rarity so the spawned views fill the slots in that order.
        _allDrop.Sort((x, y) => GameItem.RarityComparer(Definitions.TryGet<GameItem>(x.Id), Definitions.TryGet<GameItem>(y.Id)));
        ConfigureButtons(resource);


        for (var i = 0; i < _allDrop.Count; i++)
        {
            var obj = Instantiate(_chestContentObj, _fakeContentTransform, false);
            var gameItem = Definitions.TryGet<GameItem>(_allDrop[i].Id);
            obj.GetComponent<ShopDropObject>().Init(_allDrop[i].Id, _allDrop[i].Count, gameItem);
            // Each view copies the anchored position of slot child i, so _chestContentTransform
            // needs at least as many children as there are possible drops.
            obj.GetComponent<RectTransform>().anchoredPosition = _chestContentTransform.GetChild(i).GetComponent<RectTransform>().anchoredPosition;
            _allObjects.Add(obj.GetComponent<ShopDropObject>());
        }
        
        ShowWindow();
    }

    private void ConfigureButtons(ShopResource resource)
    {
        _buttonClose.gameObject.SetActive(true);
        _buttonClose.onClick.RemoveAllListeners();
        _buttonClose.onClick.AddListener(Hide);
        _buttonClose.onClick.AddListener(PlayGUISound);
        
        _okButton.onClick.RemoveAllListeners();
        _okButton.onClick.AddListener(Hide);
        _okButton.gameObject.SetActive(false);
        _okButton.onClick.AddListener(PlayGUISound);
        
        // The Ads flag decides which single button is visible: a rewarded ad or a store purchase.
        _watchAdButton.gameObject.SetActive(resource.Ads);
        _buyButton.gameObject.SetActive(!resource.Ads);

        if (!resource.Ads)
        {
            _buyButton.onClick.RemoveAllListeners();
            var res = resource;
            _buyButton.onClick.AddListener(delegate
            {
                ShopManagerUI.Instance.Purchase(res, () =>
                {
                    BuyItem(res);
                    UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().PurchaseElement(resource);

                    var countLeft = UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().BuyCounterLeft(resource);
                    // When no purchases are left, the whole shop is refreshed so the exhausted
                    // entry updates.
                    if (countLeft <= 0)
                        ShopManagerUI.Instance.UpdateShop();
                    UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.ItemBought,resource.id,1);

                }); 
            });
            _buyButton.onClick.AddListener(PlayGUISound);
            _costText.text = StoreManager.Instance.GetLocalizedPriceString(resource.InappID.ToLower());
        }
        else
        {
            _watchAdButton.onClick.RemoveAllListeners();
            _watchAdButton.onClick.AddListener(PlayGUISound);
            _watchAdButton.onClick.AddListener(delegate 
            { 
                AdsManager.Instance.ShowRewardedAd(AdsManager.VideoReward.Shop, "shop", delegate
                {
                    BuyItem(resource);
                    UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().WatchAdElement(resource);
                    
                    var countLeft = UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>().BuyCounterLeft(resource);
                    if (countLeft <= 0)
                        ShopManagerUI.Instance.UpdateShop();

                    Anal.AnalManager.AdShowFroShop(UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(),resource.id);
                }); 
            });
        }
    }

    private void BuyItem(ShopResource resource)
    {
        // GetDrop yields the granted drop for the first DropId, and the displayed views are
        // matched against its item IDs.
        var drop = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetDrop(resource.DropId[0]);
        var mailStorageModule = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();

        var allObjectsTmp = new List<ShopDropObject>(SomeUtils.RandomChilds(_allObjects));

        var delay = 0.5f;
        var actionTypes = resource.id;
        // Without DropAll, views missing from the granted drop fade out one by one in the order
        // given by SomeUtils.RandomChilds. The kept views are then mailed and fly into the slots.
        // Example: of four views, two not granted fade at 0.5 and 1.0 s, the two kept fly at 1.5
        // and 1.7 s, and the final UI waits 1.9 s.
        if (!resource.DropAll)
        {
            foreach (var obj in allObjectsTmp)
            {
                if (!drop.Items.Any(x => x.ID == obj.ItemId))
                {
                    obj.FadeOut(delay);
                    _allObjects.Remove(obj);
                    delay += 0.5f;
                }
            }

            var index = 0;
            foreach (var obj in _allObjects)
            {
                var objToWork = obj;
                mailStorageModule.AddItem(objToWork.ItemId, objToWork.Counter,actionTypes);
                obj.FlyTo(_chestContentTransform.GetChild(index).GetComponent<RectTransform>(), delay);
                index++;
                delay += 0.2f;
            }
        }
        else
        {
            // With DropAll, every displayed item is mailed and no animation runs, so the final UI
            // appears after the initial 0.5 s.
            foreach (var obj in _allObjects)
            {
                var objToWork = obj;
                mailStorageModule.AddItem(objToWork.ItemId, objToWork.Counter,actionTypes);
            }
        }

        // The end action fires at once, before the animation has played.
        _endAction?.Invoke();
        StartCoroutine(ShowFinalUI(delay));
    }

    /// <summary>
    /// Hides every action button immediately so nothing can be pressed during the animation. After
    /// the delay it reveals only the OK button and the "youGet_key" text.
    /// </summary>
    IEnumerator ShowFinalUI(float delay)
    {
        _buyButton.gameObject.SetActive(false);
        _watchAdButton.gameObject.SetActive(false);
        _buttonClose.gameObject.SetActive(false);
        yield return new WaitForSeconds(delay);
        _okButton.gameObject.SetActive(true);
        _chestDescription.text = GameLocalization.Localize("youGet_key");
    }
    
    public void Hide()
    {
        // Swapping in a no-op stops a purchase or ad result that arrives after closing from
        // notifying the previous caller.
        _endAction = () => { };
        DisableWindow();
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
