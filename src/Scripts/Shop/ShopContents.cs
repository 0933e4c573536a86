/*
 * Runs the shop's tabbed panel, where each entry links a toggle, a scroll panel and a shop type.
 * Changing a toggle shows only that entry's panel and plays a click sound. Setup runs once, from
 * Start or from the first ShowContent call, and shows the first entry's panel by default.
 * ShowContent switches toggles and panels to a type from outside. UpdateNotifiers refreshes
 * per-tab badge counts from shared logic modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ShopContents : MonoBehaviour
{
    [Serializable]
    private class ToggleObject
    {
        public TMPro.TextMeshProUGUI CountOfNotif;
        public GameObject NotifyGameObject;
        public Toggle CurrentToggle;
        public GameObject ScrollContent;
        public ShopManagerUI.ShopType ShopType;
    }

    /// <summary>
    /// Keeps RegisterToggles to one run whichever of Start or ShowContent comes first; a second run
    /// would add every listener again.
    /// </summary>
    bool _isTogglesRegistrationPassed;

    [SerializeField]
    private ToggleGroup _toggleGroup;
    [SerializeField]
    private List<ToggleObject> _allToggles;

    void Start()
    {
        RegisterToggles();
    }

    private void RegisterToggles()
    {
        if (_isTogglesRegistrationPassed) return;

        foreach (var toggle in _allToggles)
        {
            _toggleGroup.RegisterToggle(toggle.CurrentToggle);

            // The listener ignores the new value, so it shows this entry's panel whether the
            // toggle turns on or off.
            toggle.CurrentToggle.onValueChanged.AddListener((b) => { ActivateContent(toggle); });
            toggle.CurrentToggle.onValueChanged.AddListener(isOn => { PlayGUISound(); });
        }

        SetDefault();

        _isTogglesRegistrationPassed = true;
    }

    private void SetDefault()
    {
        // Throws if _allToggles is empty.
        ActivateContent(_allToggles[0]);
    }

    void ActivateContent(ToggleObject toggle)
    {
        // Compares entries by reference, so exactly the given entry's panel stays active and all
        // others are hidden.
        for (int i = 0; i < _allToggles.Count; i++)
            _allToggles[i].ScrollContent.SetActive((_allToggles[i] == toggle));
    }

    void SetActiveToggle(ToggleObject toggleObject, bool isOn)
    {
        toggleObject.CurrentToggle.isOn = isOn;
    }

    public Transform GetShopContent(ShopManagerUI.ShopType type)
    {

        // Find returns null when no entry has this type, and reading ScrollContent then throws.
        return _allToggles.Find(x => x.ShopType == type)
            .ScrollContent.GetComponent<ScrollRect>().content;
    }

    public void ShowContent(ShopManagerUI.ShopType type)
    {
        // Setting isOn fires listeners only when the value changes, so the panel is also activated
        // directly for a toggle that was already on.
        RegisterToggles();
        SetActiveToggle(type);
        ActivateContent(GetToggleObject(type));
    }

    void SetActiveToggle(ShopManagerUI.ShopType type)
    {
        for (int i = 0; i < _allToggles.Count; i++)
            SetActiveToggle(_allToggles[i],
                (_allToggles[i].ShopType == type));
    }

    void PlayGUISound()
    {
        MasterAudio.PlaySound("GUI (1)");
    }

    ToggleObject GetToggleObject(ShopManagerUI.ShopType type)
    {
        return _allToggles.Find(x => x.ShopType == type);
    }

    public Toggle GetToggle(ShopManagerUI.ShopType type)
    {
        return _allToggles.Find(x => x.ShopType == type).CurrentToggle;
    }

    public ShopManagerUI.ShopType GetActiveShop()
    {
        // Picks the first entry whose panel is active in the hierarchy, so a hidden shop falls
        // through to Best.
        for (int i = 0; i < _allToggles.Count; i++)
            if (_allToggles[i].ScrollContent.activeInHierarchy)
                return _allToggles[i].ShopType;

        return ShopManagerUI.ShopType.Best;
    }

    public void UpdateNotifiers()
    {
        var tutComplete = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic
            .Get<TutorialModule>().IsTutorialCompleted();

        for (int i = 0; i < _allToggles.Count; i++)
        {
            var currToggle = _allToggles[i];
            // Mail badges are skipped and left as they are.
            if (currToggle.ShopType == ShopManagerUI.ShopType.Mail)
            {
                continue;
            }
            if (tutComplete)
            {
                var offersConfigs = Definitions.GetAll<SharedLogic.ConcreteSharedLogic.src.Items.SpecialOfferConfig>();
                var shopResConfigs = Definitions.GetAll<ShopResource>();
                // Ad count is looked up by the enum's name; matching offers add to it, e.g. 2 ads
                // plus one matching offer shows "3".
                var notifyCount = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic
                    .Get<ShopModule>().GetAvailableAdsCount(currToggle.ShopType.ToString());

                var activeSpecialOffers = SingletonMonoBehaviour<UnitySharedLogic>.Instance.SharedLogic
                .Get<SpecialOfferModule>().GetActveOffersIds();
                foreach (var specialOffer in activeSpecialOffers)
                {
                    // An offer counts only if its config is InShop and its shop resource names
                    // this tab's type; First throws if either lookup finds no id.
                    if (offersConfigs
                        .First(x => x.Id == specialOffer).InShop &&
                    shopResConfigs
                            .First(x => x.id == specialOffer).ShopType == currToggle.ShopType.ToString())
                    {
                        notifyCount++;
                    }
                }
                currToggle.NotifyGameObject.SetActive(notifyCount > 0);
                currToggle.CountOfNotif.text = string.Format("{0}", notifyCount);
            }
            else
            {
                // Badges stay hidden until the tutorial is completed.
                currToggle.NotifyGameObject.SetActive(false);
            }
        }

    }
}
