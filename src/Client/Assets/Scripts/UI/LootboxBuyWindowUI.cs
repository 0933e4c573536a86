/*
 * Runs a popup that shows what a lootbox can contain and lets the player buy it, open it from mail
 * storage, reroll the result or skip the reveal animation. Show resets the grid, lays out every
 * possible drop as a ShopDropObject and starts in the buy state. Open and reroll go through
 * RollLoot, which asks DropModule for a real drop, fades out candidates not in it, flies the rest
 * into slots and puts them into mail storage. The ShowFinalUI coroutine then picks the next state
 * from how many chests remain. _currentLootboxState, _rerollCounter and _lootboxDrop are shared by
 * all these steps, and ChangeLootboxState must follow each state change to update the buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using ExportLib;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LootboxBuyWindowUI : PopUp, BuyWindowUIBase
{
    [SerializeField] private Image _ribbon;
    [SerializeField] private TextMeshProUGUI _ribbonText;
    [SerializeField] private TextMeshProUGUI _chestName;
    [SerializeField] private TextMeshProUGUI _chestDescription;
    [SerializeField] private Image _chestImage;

    [SerializeField] private Transform _fakeContentTransform;
    [SerializeField] private Transform _chestContentTransform;
    [SerializeField] private GameObject _chestContentObj;

    [SerializeField] private LootboxShopUI _lootboxShopUI;

    [SerializeField] private Button _buttonClose;
    [SerializeField] private Button _buyButton;
    [SerializeField] private Button _openButoon;
    [SerializeField] private Button _rerollButton;
    [SerializeField] private Button _okButton;
    [SerializeField] private Button _skipButton;

    [SerializeField] private Text _costText;
    [SerializeField] private TextMeshProUGUI _counterOfChests;
    [SerializeField] private TextMeshProUGUI _rerollCostText;

    [SerializeField] private TextMeshProUGUI _rerollTimes;

    MailStorageModule _mailStorageModule;
    Action _endAction;
    WaitingPopUp _waitingPopUp;

    /// <summary>
    /// Candidate item views still on screen; RollLoot removes the faded ones, so after a roll it
    /// holds only the dropped items, in slot order.
    /// </summary>
    private List<ShopDropObject> _allObjects = new List<ShopDropObject>();
    /// <summary>
    /// Objects faded out by the latest roll, kept so SkipRoll can finish their fades at once.
    /// </summary>
    private List<ShopDropObject> _fadeObjects = new List<ShopDropObject>();
    /// <summary>
    /// Each state maps to one set of visible buttons in ChangeLootboxState; Rolling and None also
    /// hide the close button.
    /// </summary>
    public enum LootboxStates
    {
        LootboxBuy,
        LootboxFirstRoll,
        LootboxOtherRoll,
        LastLootbox,
        LootboxTakeAll,
        Rolling,
        None
    }

    /// <summary>
    /// Rerolls already paid for on the current chest; it indexes _rerollCosts and is set back to
    /// zero on each first roll.
    /// </summary>
    private int _rerollCounter = 0;
    private int[] _rerollCosts;
    private List<DropModule.DropObject> _allDrop = new List<DropModule.DropObject>();
    private LootboxConfig _currentLootboxConfig;
    private LootboxStates _currentLootboxState;
    /// <summary>
    /// Rewards from the latest roll that are already in mail storage; a reroll takes them back out
    /// before rolling again.
    /// </summary>
    private List<MailObject> _lootboxDrop = new List<MailObject>();

    /// <summary>
    /// Destroy is deferred to the end of the frame, so childCount stays fixed while this loop runs
    /// and every child is reached.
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

    /// <summary>
    /// _rerollCounter is not reset here, so the "left" figure can carry over from an earlier chest
    /// until the next first roll sets it to zero.
    /// </summary>
    public void Show(ShopResource resource, Sprite ribbon, string ribbonText)
    {
        Reset();

        _mailStorageModule = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        _currentLootboxConfig =
            Definitions.GetAll<LootboxConfig>().First(x => x.Id == resource.id);

        _rerollTimes.text = String.Format("{0} : {1}", GameLocalization.Localize("left_key"),
            _currentLootboxConfig.RerollCount - _rerollCounter);
        int count = _mailStorageModule.GetItemCountByID(_currentLootboxConfig.ResID);
        _counterOfChests.text = String.Format("{0} : {1}", GameLocalization.Localize("lootbox_left_key"),
            count);

        _ribbon.sprite = ribbon;
        // The ribbon is shown only when a sprite was passed; OpenFromMail passes null, so no
        // ribbon appears for mail chests.
        _ribbon.gameObject.SetActive(_ribbon.sprite != null);
        _ribbonText.text = ribbonText;

        _chestName.text = GameLocalization.Localize(String.Format("{0}_nameKey", resource.id));
        _chestDescription.text = GameLocalization.Localize(String.Format("{0}_masterpackDescriptionKey", resource.id));

        _chestImage.sprite = GameItem.LoadShopSprite($"{resource.ImageName}");

        ShowPossibleLoot(resource);
        ConfigureButtons(resource);

        _currentLootboxState = LootboxStates.LootboxBuy;
        ChangeLootboxState();
        ShowWindow();
    }

    /// <summary>
    /// The config is looked up by resource.id, but the remaining-reroll and chest counters read
    /// _currentLootboxConfig, so Show must have run first. Its reroll listener replaces the one set
    /// in ConfigureButtons.
    /// </summary>
    public void ConfigureRollButton(ShopResource resource)
    {
        LootboxConfig cfg = Definitions.GetAll<LootboxConfig>().First(x => x.Id == resource.id);

        _rerollTimes.text = String.Format("{0} : {1}", GameLocalization.Localize("left_key"),
            _currentLootboxConfig.RerollCount - _rerollCounter);
        int count = _mailStorageModule.GetItemCountByID(_currentLootboxConfig.ResID);
        _counterOfChests.text = String.Format("{0} : {1}", GameLocalization.Localize("lootbox_left_key"),
            count);

        _rerollCosts = cfg.RerollCosts;

        int finalRerollCost = 0;

        // The cost index is clamped to the last entry: with costs {10, 20, 30}, counter 1 gives 20
        // and counter 5 gives 30; an empty array makes the reroll free.
        if (_rerollCosts.Length > 0)
        {
            finalRerollCost = _rerollCounter < _rerollCosts.Length
                ? _rerollCosts[_rerollCounter]
                : _rerollCosts[_rerollCosts.Length - 1];
        }

        _rerollCostText.text = String.Format("{0}", finalRerollCost);

        _rerollButton.onClick.RemoveAllListeners();
        _rerollButton.onClick.AddListener(() =>
        {
            // The roll happens only if the coins could be spent. The state is set to
            // LootboxOtherRoll first so RollLoot takes back the previous rewards, and the counter
            // rises only after RollLoot, so that call still reports the pre-increment value.
            if (UnitySharedLogic.Instance.SharedLogic.Get<MoneyModule>().SpendMoney((uint) finalRerollCost))
            {
                Debug.LogWarning($"Reroll counter {_rerollCounter}");

                _currentLootboxState = LootboxStates.LootboxOtherRoll;
                ChangeLootboxState();
                RollLoot(resource);
                _rerollCounter++;

                AnalManager.InAppPurchase(_currentLootboxConfig.ResID, "lootboxReroll", 1, finalRerollCost, "Coin");
            }
        });

        _skipButton.onClick.RemoveAllListeners();
        _skipButton.onClick.AddListener(() => { SkipRoll(resource); });
    }

    public void OpenFromMail(ShopResource resource)
    {
        Show(resource, null, String.Empty);
        // Show has just set the buy state; this overrides it so a chest already in storage goes
        // straight to the open button.
        _currentLootboxState = LootboxStates.LootboxFirstRoll;
        ChangeLootboxState();
    }

    /// <summary>
    /// Works out the reroll price and an open index for analytics, swaps out any earlier rewards,
    /// rolls one drop from the first DropId, animates the result, stores the new rewards and starts
    /// the reveal coroutine.
    /// </summary>
    private void RollLoot(ShopResource resource)
    {
        _rerollCosts = _currentLootboxConfig.RerollCosts;

        int rerollPrice = 0;

        if (_rerollCosts.Length > 0)
        {
            rerollPrice = _rerollCounter < _rerollCosts.Length
                ? _rerollCosts[_rerollCounter]
                : _rerollCosts[_rerollCosts.Length - 1];
        }

        // Reported open index: a first roll reports 1 and a reroll reports _rerollCounter + 2, so
        // the first reroll (counter 0) reports 2 and the second reports 3.
        int lootboxWasOpen = _rerollCounter;
        switch (_currentLootboxState)
        {
            case LootboxStates.LootboxFirstRoll:
                // On a first roll, the previous chest's rewards are kept, so they are reported as
                // mailbox rewards before the list is cleared.
                if (_lootboxDrop.Count > 0)
                {
                    foreach (var lootboxDrop in _lootboxDrop)
                    {
                        AnalManager.MailboxLootboxReward(_currentLootboxConfig.ResID, lootboxDrop.ItemId,
                            lootboxDrop.Count.Value);
                    }
                }

                _lootboxDrop = new List<MailObject>();
                _rerollCounter = 0;
                rerollPrice = 0;
                // Runs while the state is still LootboxFirstRoll, replacing the reroll listener
                // with the paid one at cost index 0.
                ConfigureRollButton(resource);
                lootboxWasOpen = 0;
                lootboxWasOpen += 1;
                break;
            case LootboxStates.LootboxOtherRoll:
            case LootboxStates.LootboxTakeAll:
                RemoveRolledItem();
                lootboxWasOpen += 2;
                break;
        }

        // Rebuilding the grid means each roll starts from every possible item again, not from what
        // the last roll left.
        ShowPossibleLoot(resource);

        DropResult drop = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetDrop(resource.DropId[0]);

        var randomedObjects = new List<ShopDropObject>(SomeUtils.RandomChilds(_allObjects));

        float delay = 0.5f;
        _fadeObjects = new List<ShopDropObject>();
        foreach (ShopDropObject obj in randomedObjects)
        {
            // Candidates whose item ID is not in the drop fade out one after another, 0.5 s apart;
            // the running delay later times the fly-ins and the reveal.
            if (!drop.Items.Any(x => x.ID == obj.ItemId))
            {
                obj.FadeOut(delay);
                _allObjects.Remove(obj);

                _fadeObjects.Add(obj);
                delay += 0.5f;
            }
        }

        int counterIndex = 0;

        foreach (ShopDropObject shopObject in _allObjects)
        {
            ShopDropObject objectToComplete = shopObject;

            MailObject mailReward = new MailObject()
            {
                ItemId = objectToComplete.ItemId,
                Count = new SafeInt(),
            };

            // The stored count is the candidate's display count, not an amount from the drop
            // result.
            mailReward.Count.Value = objectToComplete.Counter;

            _lootboxDrop.Add(mailReward);
            // Survivors fly to slots in order, 0.2 s apart after the last fade; the slot transform
            // needs at least as many children as survivors.
            shopObject.FlyTo(_chestContentTransform.GetChild(counterIndex).GetComponent<RectTransform>(), delay);

            counterIndex++;
            delay += 0.2f;
        }

        Dictionary<string, int> parsedRewards = new Dictionary<string, int>();

        foreach (MailObject mailObject in _lootboxDrop)
        {
            // If one item ID appears twice, the later count replaces the earlier one in the
            // analytics map rather than adding to it.
            if (!parsedRewards.ContainsKey(mailObject.ItemId))
            {
                parsedRewards.Add(mailObject.ItemId, mailObject.Count.Value);
            }
            else
            {
                parsedRewards[mailObject.ItemId] = mailObject.Count.Value;
            }
        }

        GiveRolledItem(resource);

        _currentLootboxState = LootboxStates.Rolling;
        // Stopping earlier coroutines keeps an older reveal from changing state after this roll.
        StopAllCoroutines();
        StartCoroutine(ShowFinalUI(delay, resource));

        AnalManager.LootboxOpen(_currentLootboxConfig.ResID, lootboxWasOpen, rerollPrice, parsedRewards);

        Debug.LogWarning(
            $"ResID = {_currentLootboxConfig.ResID} _rerollCounter {lootboxWasOpen} final reroll cost {rerollPrice}");
    }

    /// <summary>
    /// The possible drops of all DropIds are merged and sorted by rarity, and each gets a view
    /// placed at the slot with the same index, so the slot transform must have at least as many
    /// children as there are possible drops.
    /// </summary>
    private void ShowPossibleLoot(ShopResource resource)
    {
        Reset();

        foreach (string dropId in resource.DropId)
        {
            _allDrop.AddRange(UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetAllPossibleDrop(dropId));
        }

        _allDrop.Sort((x, y) => GameItem.RarityComparer(Definitions.TryGet<GameItem>(x.Id),
            Definitions.TryGet<GameItem>(y.Id))
        );


        for (int i = 0; i < _allDrop.Count; i++)
        {
            var itemObject = Instantiate(_chestContentObj, _fakeContentTransform, false);
            GameItem item = Definitions.TryGet<GameItem>(_allDrop[i].Id);
            itemObject.GetComponent<ShopDropObject>().Init(_allDrop[i].Id, _allDrop[i].Count, item);
            itemObject.GetComponent<RectTransform>().anchoredPosition
                = _chestContentTransform.GetChild(i).GetComponent<RectTransform>().anchoredPosition;

            _allObjects.Add(itemObject.GetComponent<ShopDropObject>());
        }
    }

    private void ChangeLootboxState()
    {
        // Every button is hidden and close is shown first, so each state only has to switch on its
        // own buttons.
        _buttonClose.gameObject.SetActive(true);

        _okButton.gameObject.SetActive(false);
        _openButoon.gameObject.SetActive(false);
        _rerollButton.gameObject.SetActive(false);
        _buyButton.gameObject.SetActive(false);
        _skipButton.gameObject.SetActive(false);

        switch (_currentLootboxState)
        {
            case LootboxStates.LootboxBuy:
                _buyButton.gameObject.SetActive(true);
                break;
            case LootboxStates.LootboxFirstRoll:
                _openButoon.gameObject.SetActive(true);
                break;
            case LootboxStates.LootboxOtherRoll:
                // Reroll stays visible only while rerolls remain: with RerollCount 3 and
                // _rerollCounter 3 it is hidden.
                _rerollButton.gameObject.SetActive(_currentLootboxConfig.RerollCount - _rerollCounter > 0);
                _openButoon.gameObject.SetActive(true);
                break;
            case LootboxStates.LootboxTakeAll:
                _okButton.gameObject.SetActive(true);
                _rerollButton.gameObject.SetActive(_currentLootboxConfig.RerollCount - _rerollCounter > 0);
                break;
            case LootboxStates.None:
                _buttonClose.gameObject.SetActive(false);
                break;
            case LootboxStates.Rolling:
                _skipButton.gameObject.SetActive(true);
                _buttonClose.gameObject.SetActive(false);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(_currentLootboxState), _currentLootboxState, null);
        }
    }

    /// <summary>
    /// Shows the current state's buttons during the animation, waits out the delay, then refreshes
    /// counters and the reroll cost and moves to LootboxOtherRoll if chests remain or
    /// LootboxTakeAll if none do.
    /// </summary>
    private IEnumerator ShowFinalUI(float delay, ShopResource resource)
    {
        ChangeLootboxState();
        yield return new WaitForSeconds(delay);
        int count = _mailStorageModule.GetItemCountByID(_currentLootboxConfig.ResID);
        _counterOfChests.text = String.Format("{0} : {1}", GameLocalization.Localize("lootbox_left_key"),
            count);
        ConfigureRollButton(resource);

        _currentLootboxState = count > 0 ? LootboxStates.LootboxOtherRoll : LootboxStates.LootboxTakeAll;
        ChangeLootboxState();

        _chestDescription.text = GameLocalization.Localize("youGet_key");

        StopAllCoroutines();
    }

    /// <summary>
    /// Rewards go into mail storage at once, before the animation ends, with resource.id passed
    /// alongside each item.
    /// </summary>
    private void GiveRolledItem(ShopResource resource)
    {
        foreach (MailObject mailObject in _lootboxDrop)
        {
            _mailStorageModule.AddItem(mailObject.ItemId, mailObject.Count.Value, resource.id);
        }
    }

    /// <summary>
    /// Takes the previous roll's rewards out of mail storage and clears the list so they are not
    /// removed twice.
    /// </summary>
    private void RemoveRolledItem()
    {
        foreach (MailObject mailObject in _lootboxDrop)
        {
            _mailStorageModule.RemoveItem(mailObject.ItemId, mailObject.Count.Value);
        }

        _lootboxDrop = new List<MailObject>();
    }

    public void Hide()
    {
        DisableWindow();
    }

    public void SetEndAction(Action endAction)
    {
    }

    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }

    private void ConfigureButtons(ShopResource resource)
    {
        // Listeners are cleared first because Show runs again for every lootbox and would
        // otherwise stack handlers.
        _buttonClose.onClick.RemoveAllListeners();
        _buttonClose.onClick.AddListener(Hide);
        _buttonClose.onClick.AddListener(PlayGUISound);

        _okButton.onClick.RemoveAllListeners();
        _okButton.onClick.AddListener(() =>
        {
            // Closing with Ok keeps the current rewards, so they are reported as mailbox rewards
            // before hiding.
            if (_lootboxDrop.Count > 0)
            {
                foreach (var lootboxDrop in _lootboxDrop)
                {
                    AnalManager.MailboxLootboxReward(_currentLootboxConfig.ResID, lootboxDrop.ItemId,
                        lootboxDrop.Count.Value);
                }
            }

            Hide();
            PlayGUISound();
        });

        _openButoon.onClick.RemoveAllListeners();
        _openButoon.onClick.AddListener(() =>
        {
            _currentLootboxState = LootboxStates.LootboxFirstRoll;
            ChangeLootboxState();
            // The chest is removed from storage after RollLoot; the count read after the reveal
            // delay then shows one less.
            RollLoot(resource);

            _mailStorageModule.RemoveItem(this._currentLootboxConfig.ResID, 1);
        });

        _rerollButton.onClick.RemoveAllListeners();
        _rerollButton.onClick.AddListener(() =>
        {
            RollLoot(resource);
            PlayGUISound();
        });

        _buyButton.onClick.RemoveAllListeners();
        _buyButton.onClick.AddListener(() =>
        {
            // Purchase goes through the shop window; its callback refreshes the chest counter and
            // switches to the open state.
            _lootboxShopUI.InitWindow(resource, () =>
            {
                int count = _mailStorageModule.GetItemCountByID(_currentLootboxConfig.ResID);
                _counterOfChests.text = String.Format("{0} : {1}", GameLocalization.Localize("lootbox_left_key"),
                    count);

                _currentLootboxState = LootboxStates.LootboxFirstRoll;
                ChangeLootboxState();
            });
        });
        _buyButton.onClick.AddListener(PlayGUISound);

        _costText.text = Store.StoreManager.Instance.GetLocalizedPriceString(resource.InappID.ToLower());
    }

    /// <summary>
    /// State None hides every button, including close; fades and fly-ins are completed at once, and
    /// the reveal is restarted with a fixed one-second wait.
    /// </summary>
    private void SkipRoll(ShopResource resource)
    {
        _currentLootboxState = LootboxStates.None;
        ChangeLootboxState();

        foreach (ShopDropObject obj in _fadeObjects)
        {
            obj.ForceFade();
        }

        int counterIndex = 0;
        foreach (ShopDropObject shopObject in _allObjects)
        {
            shopObject.ForceFlyTo(_chestContentTransform.GetChild(counterIndex).GetComponent<RectTransform>());
            counterIndex++;
        }

        StopAllCoroutines();
        StartCoroutine(ShowFinalUI(1f, resource));
    }
}

namespace ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Config row for one lootbox: Id matches ShopResource.id, ResID is the chest's item ID in mail
    /// storage, and RerollCount with RerollCosts limit and price rerolls.
    /// </summary>
    [GooglePageRef("SHOPLOOTBOX")]
    public class LootboxConfig
    {
        public string Id;
        public int Counter;
        public string InappID;
        public string IconName;
        /// <summary>
        /// Maximum rerolls per chest; the reroll button hides once _rerollCounter reaches it.
        /// </summary>
        public int RerollCount;
        /// <summary>
        /// Price per reroll by index; indexes past the end reuse the last price, and an empty array
        /// means free rerolls.
        /// </summary>
        public int[] RerollCosts;

        public string ResID;
    }
}
