/*
 * Fills one mail row and lets the player claim it. InitItem shows the item's name, count and icon,
 * plus its remaining time from MailStorageModule; the timer is hidden for mail that came from the
 * shop. Loot box mail shows only the open button, which passes the matching shop resource to the
 * loot box buy window. Other mail shows only the get button, which moves the items into the
 * inventory, calls takeAction and plays a sound. If the inventory takes fewer items than the mail
 * holds, AddItems mails the remainder back with the same time left.
 */
using System;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src;
using DarkTonic.MasterAudio;
using SimpleUI.YesNoDialog;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MailShopObject: MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _itemName;
    [SerializeField] private Image _itemImage;
    [SerializeField] private TextMeshProUGUI _itemCounter;
    [SerializeField] private TextMeshProUGUI _timeLeft;
    [SerializeField] private GameObject _timer;
    [SerializeField] private Button _getButton;
    [SerializeField] private Button _openButton;

    public Button GetButton => _getButton;
    
    private MailStorageModule _mailStorageModule;

    public void InitItem(MailObject mailObject, Action takeAction)
    {
        _mailStorageModule = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
        _itemName.text = $"{GameLocalization.Localize($"{mailObject.ItemId}_key")}";
        _itemCounter.text = $"{mailObject.Count.Value}";
        _itemImage.sprite = GameItem.LoadIcon($"{mailObject.ItemId}_icon");
        _timer.SetActive(!mailObject.IsFromShop);

        // GetTimeLeft is treated as seconds, so 93,780 becomes 1563 minutes, shown as "1d 2h 3m".
        long minutes = _mailStorageModule.GetTimeLeft(mailObject) / 60;
        long days = minutes / 1440;
        long hours = ( minutes % 1440 ) / 60;
        long minutesLeft = minutes % 60;
        _timeLeft.text = $"{days}d {hours}h {minutesLeft}m";

        if (mailObject.IsLootBox)
        {
            Debug.Log(mailObject.ItemId);
            // First throws if no LootboxConfig has this ResID or no ShopResource has that config's
            // Id.
            LootboxConfig correctConfig = Definitions.GetAll<LootboxConfig>().First(x => x.ResID == mailObject.ItemId);
            ShopResource correctShopConfig = Definitions.GetAll<ShopResource>().First(x => x.id == correctConfig.Id);
            
            _getButton.gameObject.SetActive(false);
            _openButton.gameObject.SetActive(true);
            
            // Listeners are cleared first so that a reused row does not fire handlers left over
            // from an earlier item.
            _openButton.onClick.RemoveAllListeners();
            _openButton.onClick.AddListener((() =>
            {
                ShopManagerUI.Instance.LootboxBuyWindowUI.OpenFromMail(correctShopConfig);
            }));

        }
        else
        {
            _getButton.onClick.RemoveAllListeners();
            _getButton.onClick.AddListener(() =>
            {
                // The mail is removed before the items are added, so any leftover that AddItems
                // mails back becomes a separate new entry.
                _mailStorageModule.RemoveItem(mailObject);
                AddItems(mailObject);
                takeAction();
                PlayGUISound();
            });
            
            _getButton.gameObject.SetActive(true);
            _openButton.gameObject.SetActive(false);
        }
    }

    private void AddItems(MailObject mailObject)
    {
        PlayerInventoryModule inventoryModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
        // Add returns how many were actually stored. For a mail of 10 where 7 fit, analytics
        // receives 7 and 3, and 3 are mailed back.
        int count = inventoryModule.Add(mailObject.ItemId, mailObject.Count.Value);
        Anal.AnalManager.MailObjectGet(mailObject.ItemId,count,mailObject.Count.Value-count,UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl());
        if (count != mailObject.Count.Value)
        {
            _mailStorageModule.AddItem(mailObject.ItemId, mailObject.Count.Value - count, "notEnougSpace", false, _mailStorageModule.GetTimeLeft(mailObject));
            YesNoDialog.Show(GameLocalization.Localize("not_enough_space_title_key"), GameLocalization.Localize("not_enough_space_description_key"), GameLocalization.Localize("ok_key"));
        }
    }
    
    private void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }
}
