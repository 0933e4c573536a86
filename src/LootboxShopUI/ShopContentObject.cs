/*
 * Shows one shop offer card. Init parses the resource's special-offer name to choose a ribbon and
 * fills in the texts and price. It shows either the buy button or the watch-ad button; both reset
 * the shared buy window and open it for this resource. It then lists the drop contents sorted by
 * rarity, with a "+N" element after five icons. InitAsSpecialOffer must follow Init, because Init
 * clears the buy listeners. It adds a countdown and an end action that buys the offer. Update
 * refreshes the offer countdown and the ad cooldown at most once a second.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class ShopContentObject : MonoBehaviour
{
    public enum SpecialOffer
    {
        Profit = 0,
        Limited = 1,
        Hot = 2,
        Sale = 3,
        None = 4
    }
    
    [SerializeField] private TextMeshProUGUI _ribbonText;
    [SerializeField] private TextMeshProUGUI _contentObjName;
    [SerializeField] private TextMeshProUGUI _contentObjDescription;
    [SerializeField] private TextMeshProUGUI _adsTimerText;
    [SerializeField] private TextMeshProUGUI _timesToBuyleft;
    [SerializeField] private TextMeshProUGUI _timer;
    [SerializeField] private Text _costText;
    
    [SerializeField] private Image _ribbon;
    [SerializeField] private Image _contentObjImage;
    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _watchAdButton;

    [SerializeField] private Transform _contentTransform;
    [SerializeField] private GameObject _contentPrefab;
    [SerializeField] private GameObject _andMorePrefab;

    [SerializeField] private GameObject _adsTimerObject;
    [SerializeField] private GameObject _notifObject;

    private long _timeLeft;
    private SpecialOfferModule _specialOfferModule;
    private readonly List<DropModule.DropObject> _allDrop = new List<DropModule.DropObject>();
    private ShopModule _shopModule;
    private ShopResource _currentResource;
    private string _specialOfferId = string.Empty;
    /// <summary>
    /// Starting above 1 makes the first Update refresh the card at once, instead of waiting a
    /// second.
    /// </summary>
    private float _adsTimer = 100f;
    private int _maximumIconsPerPack = 4;
    private BuyWindowUIBase _currentBuyWindowUI;
    
    public void Init(ShopResource resource, BuyWindowUIBase buyWindowUI,int timeToBuyLeft)
    {
        _shopModule = UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>();
        _currentResource = resource;
        _currentBuyWindowUI = buyWindowUI;
        
        
        // Enum.Parse throws for a name that is not one of these members, so the default case is
        // only reached by a value outside the enum.
        SpecialOffer offer = (SpecialOffer)Enum.Parse(typeof(SpecialOffer), resource.SpecialOffer);
        switch (offer) 
        {
            case SpecialOffer.Profit:
            case SpecialOffer.Limited:
            case SpecialOffer.Hot:
            case SpecialOffer.Sale:
                _ribbon.sprite = GameItem.LoadShopSprite($"{resource.SpecialOffer}_ribbon");
                break;
            case SpecialOffer.None:
                _ribbon.sprite = null;
                _ribbon.gameObject.SetActive(false);
                break;
            default: throw new ArgumentOutOfRangeException();
        }

        // The ribbon text is localized even for None, and the buy window still receives it.
        string ribbonText = GameLocalization.Localize($"{offer.ToString()}_key");
        _ribbonText.text = ribbonText;
        _contentObjName.text = GameLocalization.Localize($"{resource.id}_nameKey");
        _contentObjDescription.text = GameLocalization.Localize($"{resource.id}_descriptionKey").Replace("\\n", "\n");
        _contentObjImage.sprite = GameItem.LoadShopSprite($"{resource.ImageName}");
        // A count of -1 hides the remaining-purchases label; the text is still set either way.
        _timesToBuyleft.gameObject.SetActive(timeToBuyLeft != -1);
        _timesToBuyleft.text = $"{GameLocalization.Localize("Left_key")}: {timeToBuyLeft}";
        
        _watchAdButton.gameObject.SetActive(resource.Ads);
        _buyButton.gameObject.SetActive(!resource.Ads);

        _adsTimerObject.SetActive(false);
        _notifObject.gameObject.SetActive(false);
        // The countdown stays hidden unless InitAsSpecialOffer turns it on.
        _timer.transform.parent.gameObject.SetActive(false);

        _buyButton.onClick.RemoveAllListeners();
        _buyButton.onClick.AddListener(() =>
        {
            _currentBuyWindowUI.Reset();
            _currentBuyWindowUI.Show(resource, _ribbon.sprite, ribbonText);
            PlayGUISound();
        });
        
        if (!resource.Ads)
        {
            // Only paid offers get a price, looked up by the lower-cased in-app id.
            _costText.text = $"{Store.StoreManager.Instance.GetLocalizedPriceString(resource.InappID.ToLower())}";
        }

        _watchAdButton.onClick.RemoveAllListeners();
        _watchAdButton.onClick.AddListener(() =>
        {
            _currentBuyWindowUI.Reset();
            _currentBuyWindowUI.Show(resource, _ribbon.sprite, ribbonText);
            PlayGUISound();
        });
        // Only the first drop table of the resource is listed.
        var allDropService = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(resource.DropId[0]);
        _allDrop.Clear();
        _allDrop.AddRange(allDropService);
        _allDrop.Sort((x, y) => GameItem.RarityComparer(Definitions.TryGet<GameItem>(x.Id), Definitions.TryGet<GameItem>(y.Id), -1));    
        for (var index = 0; index < _allDrop.Count; index++)
        {
            GameObject g =  Instantiate(_contentPrefab, _contentTransform, false);
            GameItem def = Definitions.TryGet<GameItem>(_allDrop[index].Id);
            // An id with no GameItem definition still shows its icon, but without a rarity icon.
            g.GetComponent<ResourceUIElement>().Init(GameItem.LoadIcon($"{_allDrop[index].Id}_icon"), _allDrop[index].Count.ToString(), def != null ? def.LoadRarityIcon() : null);
            if (CantShowMoreSmallDropIcons(index))
            {
                Instantiate(_andMorePrefab, _contentTransform, false).GetComponent<ResourceUIElement>().Init($"+{_allDrop.Count - 1 - index}");
                break;
            }
        }
    }
    /// <summary>
    /// With a limit of 4 and 8 drops, indices 0 to 4 are shown, then "+3". With exactly 5 drops,
    /// index 4 is the last one, so no "+" element is added.
    /// </summary>
    private bool CantShowMoreSmallDropIcons(int currentCount)
    {
        return currentCount == _maximumIconsPerPack && currentCount != _allDrop.Count - 1;
    }

    public void InitAsSpecialOffer(string offerId)
    {
        _timer.transform.parent.gameObject.SetActive(true);
        _specialOfferModule = UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>();
        // This is added after Init's buy listener, so when the button is clicked, Reset and Show
        // run first and the end action is set afterwards.
        _buyButton.onClick.AddListener(() =>
        {
            _currentBuyWindowUI.SetEndAction(() =>
            {
                _specialOfferModule.BuyOffer(offerId);
            });
        });
        _specialOfferId = offerId;
    }

    private void Update()
    {
        // The timer is reset to zero only on the ad paths below.
        _adsTimer += Time.deltaTime;
        if (_adsTimer < 1f)
        {
            return;
        }

        if (_currentResource == null)
        {
            return;
        }
        
        if(!string.IsNullOrEmpty(_specialOfferId))
        {
            _timeLeft = _specialOfferModule.GetShowTimeLeft(_specialOfferId);
            // Hours are not wrapped at 24, so 3725 seconds shows as "01:02:05".
            _timer.text = $"{(int)(_timeLeft / 60 / 60) :00}:{(int)(_timeLeft / 60)%60 :00}:{_timeLeft%60 :00}";
            // Once the offer expires, the shop is rebuilt and the text is held at zero instead of
            // showing negative parts.
            if (_timeLeft <= 0)
            {
                ShopManagerUI.Instance.UpdateShop();
                _timer.text = "00:00:00";
            }
        }
        if (!_currentResource.Ads)
        {
            return;
        }
        // When the ad cooldown is over, the watch button and notification appear and the cooldown
        // label is hidden.
        if (_shopModule.GetTimeLeft(_currentResource) <= 0)
        {
            _adsTimerObject.SetActive(false);
            _watchAdButton.gameObject.SetActive(true);
            _notifObject.gameObject.SetActive(true);
            _adsTimer = 0;
        }
        else
        {
            _adsTimerObject.SetActive(true);
            _notifObject.gameObject.SetActive(false);
            long minutes = _shopModule.GetTimeLeft(_currentResource) / 60;
            // Whole days are dropped from this display, so 1563 minutes shows as "2h 3m".
            long hours = ( minutes % 1440 ) / 60;
            long minutesLeft = minutes % 60;
            _adsTimerText.text = $"{hours}{GameLocalization.Localize("hour")} {minutesLeft}{GameLocalization.Localize("minute")}";
            _watchAdButton.gameObject.SetActive(false);
            _adsTimer = 0;
        }
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
