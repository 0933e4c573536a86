/*
 * Drives a popup that presents one special offer. Show looks the offer up by id, fills in its
 * texts, prices and art, lists its drop contents when configured, and wires the buy and close
 * buttons. A successful purchase grants the loot through BuyProcess and GetLoot, marks the offer
 * bought and stopped in SpecialOfferModule, logs statistics, and swaps the buy button for an OK
 * button that closes the popup. Update then renders the offer's remaining show time each frame as
 * hours, minutes and seconds, using the id and module stored by Show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SpecialOfferUI : PopUp
{
    [SerializeField] private TextMeshProUGUI _offerName;

    [SerializeField] private TextMeshProUGUI _offerDescription;
    [SerializeField] private TextMeshProUGUI _offerNewCost;
    [SerializeField] private TextMeshProUGUI _offerOldCost;

    [SerializeField] private TextMeshProUGUI _discountAmount;

    [SerializeField] private Image _offerImage;
    [SerializeField] private Image _backgroundImage;

    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _okButton;
    [SerializeField] private Button _closeButton;
    [SerializeField] private TextMeshProUGUI _timer;

    [SerializeField] private GameObject _scrollView;
    [SerializeField] private GameObject _gameItemGO;
    
    private string _specialOfferId;
    private float _timeLeft;

    private SpecialOfferModule _specialOfferModule;

    /// <summary>
    /// Clones created for the current offer's drop list; they are destroyed and rebuilt on each
    /// Show.
    /// </summary>
    private List<GameObject> _gameItems = new List<GameObject>();

    public void Show(string offerId)
    {
        ShowWindow();
        _specialOfferId = offerId;

        _specialOfferModule = UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>();

        // First throws if no SpecialOfferConfig has this id.
        var specialOffer = Definitions.GetAll<SpecialOfferConfig>().First(x => x.Id == offerId);
        _offerName.text = GameLocalization.Localize($"{specialOffer.Id}_nameKey");
        _offerDescription.text = GameLocalization.Localize($"{specialOffer.Id}_masterpackDescriptionKey");
        _discountAmount.text = $"-{specialOffer.Discount}%";
        var _shopManager = SimpleUI.SimpleUI.Instance.GetOrCreate<ShopManagerUI>();
        // Listeners are cleared first because Show can run again on the same popup; otherwise the
        // purchase handlers of earlier offers would also fire.
        _buyButton.onClick.RemoveAllListeners();
        _buyButton.onClick.AddListener(delegate
            {
                // Only the InappID is filled in on the ShopResource passed to Purchase. The grant
                // itself is done by the callback below, using the offer's own config.
                _shopManager.Purchase(new ShopResource
                {
                    InappID = specialOffer.InappID
                }, () =>
                {
                    BuyProcess(specialOffer.Id, specialOffer.DropId);

                    UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>().BuyOffer(offerId);

                    UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>().StopOffer(offerId);
                    UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(
                        ActionType.ItemBought,
                        specialOffer.Id,
                        1
                    );
                    
                    _shopManager.UpdateShop();

                    _buyButton.gameObject.SetActive(false);
                    _okButton.gameObject.SetActive(true);
                    PlayGUISound();
                    // When PossibleBuyCounter is 1 the popup closes right away; any other value
                    // leaves it open with the OK button showing.
                    if (specialOffer.PossibleBuyCounter == 1)
                    {
                        DisableWindow();
                    }
                });
            }
        );
        
        _closeButton.gameObject.SetActive(true);
        _closeButton.onClick.RemoveAllListeners();
        _closeButton.onClick.AddListener(DisableWindow);
        _closeButton.onClick.AddListener(PlayGUISound);

        _buyButton.gameObject.SetActive(true);
        _okButton.gameObject.SetActive(false);
        UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>().StoreStatitic(
            ActionType.OfferShow,
            offerId,
            1
        );

        _offerNewCost.text = StoreManager.Instance.GetLocalizedPriceString(specialOffer.InappID.ToLower());
        // The old price is the store price times three, struck through and shown with two
        // decimals, so a price of 1.99 shows as 5.97.
        _offerOldCost.text = $"<s>￥ {StoreManager.Instance.GetProductPrice(specialOffer.InappID.ToLower()) * 3f:F2} </s>";

        _offerImage.sprite = GameItem.LoadShopSprite(specialOffer.IconName);
        _backgroundImage.sprite = Resources.Load<Sprite>($"ILLUSTRATIONS/{specialOffer.IllustrationName}");

        AnalManager.OnOfferShow(offerId, UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl());

        // Removes the previous offer's item clones before the new list is built.
        for (var i = 0; i < _gameItems.Count; i++)
        {
            Destroy(_gameItems[i]);
        }

        _gameItems.Clear();
        
        if (specialOffer.ShowItems == 1)
        {
            _scrollView.SetActive(true);
            // With the item list shown, the buy button is moved to a lower y than in the layout
            // without items.
            var pos = _buyButton.GetComponent<RectTransform>().anchoredPosition;
            pos.y = -590;
            _buyButton.GetComponent<RectTransform>().anchoredPosition = pos;
            
            var dropObjects = new List<SharedLogic.ConcreteSharedLogic.src.Modules.DropModule.DropObject>();
            foreach (var resource in specialOffer.DropId )
            {
                dropObjects.AddRange(
                    UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.DropModule>()
                        .GetAllPossibleDrop(resource)
                );
            }

            foreach (var obj in dropObjects)
            {
                // The template is enabled only while cloning so each copy starts active, then
                // hidden again so the template itself stays out of the list.
                _gameItemGO.SetActive(true);
                var go = Instantiate(_gameItemGO, _gameItemGO.transform.parent);
                _gameItemGO.SetActive(false);

                var gameItem = Definitions.Get<GameItem>(obj.Id);

                // The icon goes on the second Image in the clone's hierarchy order, and the first
                // TextMeshProUGUI gets the count.
                go.GetComponentsInChildren<Image>()[1].sprite = gameItem.LoadIcon();
                    go.GetComponent<SimpleUI.HintShower.ImmediateHintTouch>().Setup(gameItem, 1);
                go.GetComponentInChildren<TextMeshProUGUI>().text = obj.Count.ToString();

                _gameItems.Add(go);
            }
        }
        else
        {
            _scrollView.SetActive(false);
            var pos = _buyButton.GetComponent<RectTransform>().anchoredPosition;
            pos.y = -446.95f;
            _buyButton.GetComponent<RectTransform>().anchoredPosition = pos;
        }
    }
    
    private void BuyProcess(string offerId, string[] dropId)
    {
        // After a purchase the close button is replaced by the OK button, so the popup is left
        // through OK, which only disables the window.
        _closeButton.gameObject.SetActive(false);
        _okButton.gameObject.SetActive(true);
        _okButton.onClick.RemoveAllListeners();
        _okButton.onClick.AddListener(DisableWindow);
        GetLoot(offerId, dropId);
    }

    private void GetLoot(string offerId, string[] dropId)
    {
        var storage = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        var dropObjects = new List<SharedLogic.ConcreteSharedLogic.src.Modules.DropModule.DropObject>();
        // The offer id must also exist as a ShopResource id, or First throws. Its IsLootbox flag
        // chooses between mailing items and adding a lootbox.
        var lootbox = Definitions.GetAll<ShopResource>().First(x => x.id == offerId);
        if (!lootbox.IsLootbox)
        {
            // Every possible drop of every drop id is mailed, unlike ShopResourceItem, which
            // grants only the first.
            foreach (var resource in dropId)
            {
                dropObjects.AddRange(
                UnitySharedLogic.Instance.SharedLogic.Get<SharedLogic.ConcreteSharedLogic.src.Modules.DropModule>()
                    .GetAllPossibleDrop(resource)
            );
            }


            foreach (var obj in dropObjects)
            {
                storage.AddItem(obj.Id, obj.Count, offerId, false, -1);
            }
        }
        else
        {
            // A lootbox offer also needs a LootboxConfig with the same id. The analytics call
            // receives the storage count read after the lootbox was added.
            var lootboxConfig = Definitions.GetAll<LootboxConfig>().First(x => x.Id == offerId);
            storage.AddLootbox(lootboxConfig.ResID, lootboxConfig.Counter, "LootboxFromShop", true);
            AnalManager.LootboxGet("SpecialOffer", lootboxConfig.Id, lootboxConfig.Counter, storage.GetItemCountByID(lootboxConfig.ResID));
        }
        
    }

    private void Update()
    {
        base.Update();
        // There is nothing to show until Show has set the id, and Show also assigns the module
        // used below.
        if (string.IsNullOrEmpty(_specialOfferId))
        {
            return;
        }

        _timeLeft = _specialOfferModule.GetShowTimeLeft(_specialOfferId);
        // For 3725 seconds left: 3725/3600 truncates to 1 hour; 3725/60 truncates to 62, and 62
        // mod 60 gives 2 minutes; 3725 mod 60 gives 5 seconds. The text is therefore 01:02:05.
        _timer.text = string.Format(
            "{0:00}:{1:00}:{2:00}",
            (int) (_timeLeft / 60 / 60),
            (int) (_timeLeft / 60) % 60,
            _timeLeft % 60
        );
        // Once time runs out, negative values are replaced by zeros instead of showing a negative
        // clock.
        if (_timeLeft <= 0)
        {
            _timer.text = "00:00:00";
        }
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
