/*
 * Builds and refreshes the shop screen from shop resource definitions, active special offers,
 * store products and mail items. Each enable fetches the mail and shop modules and subscribes once
 * to mail and store purchase events. It then rebuilds the shop when flagged, or when the language
 * setting differs from the one recorded at the last build. A rebuild clears every tab and fills
 * the tabs with special offers, packs, paired single resources and mail, then adds a placeholder
 * to empty tabs except Mail. Purchases go to the store manager by lowercased in-app id; one
 * pending completion callback is run on success, followed by a rebuild, and dropped on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Settings;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopManagerUI : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable to whichever instance was enabled last, and never cleared here.
    /// </summary>
    public static ShopManagerUI Instance;

    [SerializeField] private Image _tutorModalBlocker;
    private List<ShopResource> _allShopResources;
    [SerializeField] private ShopContents _shopContents;

    [SerializeField] private GameObject _resourcePackObject;
    [SerializeField] private GameObject _resourceObject;
    [SerializeField] private GameObject _coinsObject;
    [SerializeField] private GameObject _blackMarksObject;
    [SerializeField] private GameObject _expObject;
    [SerializeField] private GameObject _mailObject;
    [SerializeField] private GameObject _mailNotificationObject;
    [SerializeField] private GameObject _noOfferObject;

    [SerializeField] private TextMeshProUGUI _mailNotificationCounter;

    [SerializeField] private BuyWindowUI _buyWindowUI;
    [SerializeField] private LootboxBuyWindowUI _lootboxBuyWindowUI;
    [SerializeField] private Button _btnClose;

    /// <summary>
    /// When true at enable, forces a full rebuild in OnEnable and is reset to false afterwards.
    /// </summary>
    public bool NeedUpdate;

    /// <summary>
    /// Both default to empty lambdas, so invoking them never meets a null delegate.
    /// </summary>
    public Action<ShopResource> onPurchasedSucceed = r => { };
    public Action<ShopResource> onPurchasedFailed = r => { };

    private WaitingPopUp _waitingPopUp;
    private ShopModule _shopModule;
    /// <summary>
    /// Snapshot of the store's products, retaken on every InitializeShop; IsOffered and the
    /// special-offer filter match lowercased in-app ids against it.
    /// </summary>
    private List<Product> _allProducts;

    public void EnableTutorModalBlocker(bool enable)
    {
        _tutorModalBlocker.enabled = enable;
    }

    public Button BtnClose => _btnClose;
    public LootboxBuyWindowUI LootboxBuyWindowUI => _lootboxBuyWindowUI;

    private void Awake()
    {
        _tutorModalBlocker.enabled = false;
        
        // Closing only deactivates the object, so the built tabs and event subscriptions survive
        // and reopening goes back through OnEnable.
        _btnClose.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            PlayGUISound();
        });
    }

    private MailStorageModule _mailModule;
    /// <summary>
    /// Language number recorded at the last build; it starts at 0 until InitializeShop runs.
    /// </summary>
    private int _lastLanguage;
    /// <summary>
    /// OnEnable runs on every reopen, so this flag keeps handlers from being added more than once;
    /// they are removed only in OnDestroy.
    /// </summary>
    private        bool _eventsSubscribed;

    private void OnEnable()
    {
        _mailModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<MailStorageModule>();
         _shopModule = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ShopModule>();
        Instance = this;
        // _mailModule must already be assigned above, because CheckContentToShow reads its item
        // count.
        MailItemsUpdate();
        CheckContentToShow();
        _shopContents.UpdateNotifiers();

        if (!_eventsSubscribed)
        {
            SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<MailStorageModule>().onMailStorageUpdate += MailItemsUpdate;
            SingletonMonoBehaviour<StoreManager>.Instance.OnPurchaseComplete += PurchaseComplete;
            SingletonMonoBehaviour<StoreManager>.Instance.onPurchaseFailed += PurchaseFailed;
            _eventsSubscribed = true;
        }

        // The flagged path returns early and skips the language check, since UpdateShop records
        // the current language itself.
        if (NeedUpdate)
        {
            UpdateShop();
            NeedUpdate = false;
            return;
        }

        // Example: built with language 2 and still 2 means no rebuild; a switch to 3 rebuilds so
        // localized tiles are recreated. On the first enable _lastLanguage is 0, so a rebuild
        // happens here only when the setting is not 0, and Start then builds once more.
        if (_lastLanguage == (int)SettingsController.GetSettingsByType(SettingsController.SettingsType.LanguageNumber))
        {
            return;
        }

        InitializeShop();
    }

    /// <summary>
    /// Removing a handler that was never added is a no-op for C# events, so this is harmless even
    /// if OnEnable never subscribed.
    /// </summary>
    private void OnDestroy()
    {
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<MailStorageModule>().onMailStorageUpdate -= MailItemsUpdate;
        SingletonMonoBehaviour<StoreManager>.Instance.OnPurchaseComplete                                           -= PurchaseComplete;
        SingletonMonoBehaviour<StoreManager>.Instance.onPurchaseFailed                                             -= PurchaseFailed;
    }

    /// <summary>
    /// Runs once, after the first OnEnable, so the shop is built at least once whatever the
    /// language value.
    /// </summary>
    void Start()
    {
        InitializeShop();
    }

    public void UpdateShop()
    {
        InitializeShop();
        _shopContents.UpdateNotifiers();
    }

    /// <summary>
    /// The steps run in a fixed order: filter and sort definitions, record language, snapshot
    /// products, clear all tabs, refresh shop module items, then fill tabs. Special offers go in
    /// before regular packs, so they come first in a tab. Placeholders come last because they
    /// depend on which tabs ended up empty.
    /// </summary>
    private void InitializeShop()
    {
        var isAdsAvailable = MyAdsManager.Instance.IsAdsAvailable();
        var definitions    = Definitions.GetAll<ShopResource>();
        // Ad-based items are dropped entirely when ads are unavailable.
        definitions.RemoveAll(resource => (resource.Ads && !isAdsAvailable));
        // OrderBy is a stable sort, so items with equal ShopOrder keep their definition order.
        definitions = definitions.OrderBy(x => x.ShopOrder).ToList();
        _lastLanguage = (int)SettingsController.GetSettingsByType(SettingsController.SettingsType.LanguageNumber);
        _allProducts = new List<Product>();
        _allProducts.AddRange(SingletonMonoBehaviour<StoreManager>.Instance.allProducts);
        Debug.Log($"#########PRODUCT SIZE: {_allProducts.Count}, {definitions.Count}");
        SetShopContents();
        SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<ShopModule>().UpdateItems();
        InitSpecialOffersInShop(definitions);
        InitResourcePack(definitions);
        InitSingleResourceInShop(definitions);
        MailItemsUpdate();
        CheckContentFill();
    }

    /// <summary>
    /// For each active offer id, finds its config and the pack definition sharing its InappID. It
    /// skips the offer unless a store product exists, the offer is marked InShop, can still be
    /// bought and is active.
    /// </summary>
    private void InitSpecialOffersInShop(List<ShopResource> definitions)
    {
        var specialOfferModule  = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<SpecialOfferModule>();
        var activeOffersIds     = specialOfferModule.GetActveOffersIds();
        var allSpecialOfferIds  = Definitions.GetAll<SpecialOfferConfig>();
        var allAvailabkePackIds = definitions.Where(x => x.IsPack).ToList();
        foreach (var offer in activeOffersIds)
        {
            var specialOffer    = allSpecialOfferIds.FirstOrDefault(x => x.Id == offer);
            if (specialOffer == null)
                continue;
            var currentPack     = allAvailabkePackIds.FirstOrDefault(x => x.InappID == specialOffer.InappID);
            if (currentPack == null)
                continue;
            // Enum.Parse is case-sensitive on names and throws if the ShopType string matches no
            // member.
            var shop            = (ShopType)Enum.Parse(typeof(ShopType), currentPack.ShopType);
            var parent          = _shopContents.GetShopContent(shop);
            if (!_allProducts.Exists(x => x.definition.id == $"{currentPack.InappID}".ToLower()) || !specialOffer.InShop)
                continue;

            if (!specialOfferModule.CanBuyOffer(specialOffer.Id)    || !specialOfferModule.IsOfferActive(specialOffer.Id))
                continue;

            switch (shop)
            {
                case ShopType.Best:
                case ShopType.Resource:
                case ShopType.Equipment:
                    var item = Instantiate(_resourcePackObject, parent, false);
                    // The remaining buy count comes from the special offer module, not the shop
                    // module's pack counter.
                    item.GetComponent<ShopContentObject>().Init(currentPack, _buyWindowUI, specialOfferModule.BuyCountLeft(offer));
                    item.GetComponent<ShopContentObject>().InitAsSpecialOffer(specialOffer.Id);
                    break;
                case ShopType.Experience:
                    var goExp = Instantiate(_expObject, parent, false);
                    goExp.GetComponent<ExpContentObject>().InitExpResource(currentPack);
                    break;
                case ShopType.Gold:
                    var goGold = Instantiate(_coinsObject, parent, false);
                    goGold.GetComponent<GoldContentObject>().InitGoldResource(currentPack);
                    break;
                case ShopType.BlackMark:
                    var goBlack = Instantiate(_blackMarksObject, parent, false);
                    goBlack.GetComponent<BlackMarkContentObject>().InitGoldResource(currentPack);
                    break;
                case ShopType.Mail:
                    //ignore
                    break;
                default:
                    // Reachable when Enum.Parse is given a numeric string that maps to no defined
                    // member.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Hold the current pair while InitSingleResourceInShop runs; _shopRes2 is null when no partner
    /// is found.
    /// </summary>
    private ShopResource _shopRes1;
    private ShopResource _shopRes2;

    /// <summary>
    /// Ad items always count as offered; others need a store product whose id equals the InappID
    /// lowercased, e.g. "Gold_Small" matches "gold_small".
    /// </summary>
    private bool IsOffered(ShopResource item)
    {
        return item.Ads || _allProducts.Exists(x => x.definition.id == $"{item.InappID}".ToLower());
    }

    /// <summary>
    /// Groups non-pack items into tiles of up to two of the same ShopType. Example: offered,
    /// enabled Resource items A, B, C in order give A+B as one tile (both marked), B skipped at its
    /// turn, and C alone with a null partner.
    /// </summary>
    private void InitSingleResourceInShop(List<ShopResource> definitions)
    {
        var notPackShopItems = definitions.Where(x => !x.IsPack).ToList();
        var canceledObjects  = new List<ShopResource>();
        for (var i = 0; i < notPackShopItems.Count; i++)
        {
            // Skips items already placed as the second half of an earlier pair.
            if (canceledObjects.Contains(notPackShopItems[i]))
                continue;
            if (!IsOffered(notPackShopItems[i]))
                continue;

            if(!notPackShopItems[i].Enabled)
                continue;

            var shop   = (ShopType)Enum.Parse(typeof(ShopType), notPackShopItems[i].ShopType);
            var parent = _shopContents.GetShopContent(shop);
            _shopRes1 = notPackShopItems[i];
            _shopRes2 = null;
            // The partner search scans only later items and applies the same enabled and offered
            // checks as the first item.
            for (int j = i + 1; j < notPackShopItems.Count; j++)
            {
                if (notPackShopItems[j].ShopType == _shopRes1.ShopType && notPackShopItems[j].Enabled && IsOffered(notPackShopItems[j]))
                {
                    _shopRes2 = notPackShopItems[j];
                    break;
                }
            }

            // Gold, BlackMark and Mail single items are never placed. Experience singles use the
            // generic resource tile, unlike Experience packs.
            switch (shop)
            {
                case ShopType.Best:
                case ShopType.Resource:
                case ShopType.Equipment:
                case ShopType.Experience:
                    var item = Instantiate(_resourceObject, parent, false);
                    item.GetComponent<ResourceContentObject>().InitShopResources(_shopRes1, _shopRes2);
                    // Both halves are recorded so the outer loop does not place the partner again.
                    canceledObjects.Add(_shopRes1);
                    if (_shopRes2 != null)
                    {
                        canceledObjects.Add(_shopRes2);
                    }

                    break;

                case ShopType.Gold:
                case ShopType.BlackMark:
                case ShopType.Mail:
                    //ignore
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// A pack is placed only if it is offered, enabled and still under its shop-module purchase
    /// limit. Lootbox packs in Best, Resource and Equipment open the lootbox buy window instead of
    /// the regular one.
    /// </summary>
    private void InitResourcePack(List<ShopResource> definitions)
    {
        var resourcePack = definitions.Where(x => x.IsPack).ToList();
        foreach (ShopResource shopItem in resourcePack)
        {
            ShopType shop   = (ShopType) Enum.Parse(typeof(ShopType), shopItem.ShopType);
            var      parent = _shopContents.GetShopContent(shop);

            if (!IsOffered(shopItem))
                continue;

            if(!shopItem.Enabled)
                continue;

            if (!_shopModule.CanBuyCounter(shopItem))
                continue;

            switch (shop)
            {
                case ShopType.Best:
                case ShopType.Resource:
                case ShopType.Equipment:
                    if (!shopItem.IsLootbox)
                    {
                        var item = Instantiate(_resourcePackObject, parent, false);
                        item.GetComponent<ShopContentObject>().Init(shopItem, _buyWindowUI, _shopModule.BuyCounterLeft(shopItem));
                    }
                    else
                    {
                        var item = Instantiate(_resourcePackObject, parent, false);
                        item.GetComponent<ShopContentObject>().Init(shopItem, _lootboxBuyWindowUI, _shopModule.BuyCounterLeft(shopItem));
                    }

                    break;
                case ShopType.Experience:
                    var goExp = Instantiate(_expObject, parent, false);
                    goExp.GetComponent<ExpContentObject>().InitExpResource(shopItem);
                    break;
                case ShopType.Gold:
                    var goGold = Instantiate(_coinsObject, parent, false);
                    goGold.GetComponent<GoldContentObject>().InitGoldResource(shopItem);
                    break;
                case ShopType.BlackMark:
                    var goBlack = Instantiate(_blackMarksObject, parent, false);
                    goBlack.GetComponent<BlackMarkContentObject>().InitGoldResource(shopItem); 
                    break;
                case ShopType.Mail:
                    //ignore
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Member names are parsed from ShopResource.ShopType strings and iterated to clear and check
    /// tabs, so renaming a member changes which data maps to it.
    /// </summary>
    public enum ShopType
    {
        Best,
        Resource,
        Equipment,
        Experience,
        Gold,
        Mail,
        BlackMark
    }

    /// <summary>
    /// Also re-enables each tab's grid layout, which CheckContentFill turns off for tabs that got
    /// only the placeholder.
    /// </summary>
    private void SetShopContents()
    {
        foreach (string name in Enum.GetNames(typeof(ShopType)))
        {
            ShopType shop   = (ShopType) Enum.Parse(typeof(ShopType), name);
            var      parent = _shopContents.GetShopContent(shop);
            parent.GetComponent<GridLayoutGroup>().enabled = true;
            for (int i = 0; i < parent.childCount; i++)
            {
                Destroy(parent.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Mail is excluded from the placeholder; its empty state is handled by CheckContentToShow
    /// switching tabs and the hidden badge.
    /// </summary>
    private void CheckContentFill()
    {
        foreach (string name in Enum.GetNames(typeof(ShopType)))
        {
            ShopType shop   = (ShopType) Enum.Parse(typeof(ShopType), name);
            var      parent = _shopContents.GetShopContent(shop);
            if (parent.childCount == 0 && shop != ShopType.Mail)
            {
                parent.GetComponent<GridLayoutGroup>().enabled = false;
                var item = Instantiate(_noOfferObject, parent, false);
            }
        }
    }

    /// <summary>
    /// When the Mail tab is open but holds no items, the view switches to Best.
    /// </summary>
    private void CheckContentToShow()
    {
        var activeShop = _shopContents.GetActiveShop();
        if (activeShop == ShopType.Mail)
        {
            if (_mailModule.GetAllItems().Count == 0)
                ShowContent(ShopType.Best);
        }
    }

    public void ShowContent(ShopType type)
    {
        _shopContents.ShowContent(type);
    }

    /// <summary>
    /// Called on enable, on every rebuild, on each mail storage update, and by each mail tile
    /// through the callback passed to it. It clears and refills only the Mail tab.
    /// </summary>
    private void MailItemsUpdate()
    {
        var module = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic.Get<MailStorageModule>();
        module.CheckAllItems();
        var shop   = ShopType.Mail;
        var parent = _shopContents.GetShopContent(shop);
        for (int i = 0; i < parent.childCount; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }

        var items = module.GetAllItems();
        foreach (MailObject item in items)
        {
            var go = Instantiate(_mailObject, parent, false);
            go.GetComponent<MailShopObject>().InitItem(item, MailItemsUpdate);

            // Each lootbox is moved to the front and others to the back, so items L1, M1, L2 end
            // up ordered L2, L1, M1.
            if (item.IsLootBox)
                go.transform.SetAsFirstSibling();
            else
                go.transform.SetAsLastSibling();
        }

        // The badge is hidden at zero items, and the counter shows the raw item count.
        _mailNotificationObject.SetActive(items.Count > 0);
        _mailNotificationCounter.text = $"{items.Count}";
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }

    /// <summary>
    /// Only one completion callback is kept, so starting a second purchase before the first
    /// resolves replaces the first callback.
    /// </summary>
    public void Purchase(ShopResource resource, Action onComplete)
    {
        _onComplete = onComplete;
        ShowWaitWindow();
        SingletonMonoBehaviour<StoreManager>.Instance.Purchase($"{resource.InappID}".ToLower());
    }
    
    public void Purchase(string inappID, Action onComplete)
    {
        _onComplete = onComplete;
        ShowWaitWindow();
        SingletonMonoBehaviour<StoreManager>.Instance.Purchase($"{inappID}".ToLower());
    }

    private void ShowWaitWindow()
    {
    }

    /// <summary>
    /// Fetches the popup lazily and shows the failure text from the store. It then drops the
    /// pending callback so a later success cannot run it.
    /// </summary>
    private void PurchaseFailed(string obj)
    {
        if (_waitingPopUp == null)
            _waitingPopUp = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<WaitingPopUp>();
        _waitingPopUp.NegativeResult(obj);
        _onComplete = () => { };
    }

    /// <summary>
    /// Starts as an empty lambda and is reset to one after each result, so Invoke never meets null.
    /// </summary>
    private Action _onComplete = () => {};
    /// <summary>
    /// After showing the localized success text and running the caller's callback, the shop is
    /// rebuilt. That re-runs the purchase-limit checks, so packs that can no longer be bought
    /// disappear.
    /// </summary>
    private void PurchaseComplete(PurchaseEventArgs obj)
    {
        _waitingPopUp = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<WaitingPopUp>();
        _waitingPopUp.PositiveReslut(GameLocalization.Localize("purchase_complete"));
        _waitingPopUp.DisableWindow();
        _onComplete.Invoke();
        _onComplete = () => { }; 
        UpdateShop();
    }

    public ShopContents GetShopContents()
    {
        return _shopContents;
    }
}
