/*
 * Decides which special offers to start and show by rebuilding a condition table from config,
 * testing it against shared-logic modules and spawning HUD entries for active offers.
 * SetSpecialOffers is the entry point: CheckAllConditions refreshes module references and
 * conditions and starts at most one new offer per call, then CreateCorrectSpecialOffers clears and
 * refills the HUD container and opens the offer window for offers allowed to show. Conditions of
 * one offer are combined with AND, checked in config order and stopped at the first that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;
using UnityEngine;

/// <summary>
/// Логика, обработки, показа и контроля достижения и показа спец офферов с проверкой условий
/// </summary>
public class SpecialOfferManager : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Parent whose children are destroyed and rebuilt on every refresh; the prefab below is
    /// instantiated under it and must carry SpecialOfferItemHUD.
    /// </summary>
    [SerializeField] private Transform _specialOfferContent;
    [SerializeField] private GameObject _specialOfferObject;

    /// <summary>
    /// Module references are fetched again by GetAllModules on each check, so they are only set
    /// after the first SetSpecialOffers call.
    /// </summary>
    private EnergyModule _energyModul;
    private BuildModule _buildModul;
    private ExperienceModule _expModul;
    private RaftTravelModule _travelModule;
    private PlayerInventoryModule _inventoryModule;
    private EquipmentModule _equipmentModule;
    private StatisticModule _statisticModule;
    private CraftModule _craftModule;
    private SpecialOfferModule _specialOfferModule;
    /// <summary>
    /// Holds the entry being built inside LoadAllConditions between its lookup and re-insertion.
    /// </summary>
    private SpecialOfferCondition _tempCondition;

    private List<SpecialOfferConditionConfig> _configConditions;
    /// <summary>
    /// Keyed by offer id and rebuilt from scratch by every LoadAllConditions call.
    /// </summary>
    private Dictionary<string, SpecialOfferCondition> _specialOfferConditions;

    /// <summary>
    /// Member names must match the ConditionType strings in config exactly, since they are parsed
    /// with Enum.Parse.
    /// </summary>
    public enum SpecialOfferConditionType
    {
        BlueprintOpen,
        PlayerLevel,
        ItemEquipped,
        InventorySlotsAvaliable,
        SpecialOfferShowed,
        CurrentIsland,
        IslandEntered,
        TimerBetweenShow,
        SpecialOfferActive,
        SpecialOfferBought,
        IsDeadLastTime,
    }

    // внутренний класс для списка и добавления условий
    private class Condition
    {
        /// <summary>
        /// One config row; whether CompareId or CompareCounter is read depends on ConditionType,
        /// and some types use neither.
        /// </summary>
        public SpecialOfferConditionType ConditionType;
        public ConfigUtils.CompareType CompareType;
        public string CompareId;
        public int CompareCounter;
    }

    // внутренний класс для хранения условий спец оффера
    [Serializable]
    class SpecialOfferCondition
    {
        public string ConditionId;
        public List<Condition> Conditions;

        // вспомогательный метод добавления условий
        public void AddToList(SpecialOfferConditionType conditionType, ConfigUtils.CompareType compareType,
            string compareId, int compareCounter)
        {
            // Lazy creation lets a newly constructed condition receive its first row without
            // separate setup.
            if (Conditions == null)
            {
                Conditions = new List<Condition>();
            }

            var newCondition = new Condition
            {
                CompareType = compareType,
                ConditionType = conditionType,
                CompareId = compareId,
                CompareCounter = compareCounter,
            };

            Conditions.Add(newCondition);
        }
    }

    #endregion

    #region PublicMethod
    /// <summary>
    /// Метод, который вызывается каждый раз, когда нужно проверить
    /// условия всех спец  оффероов на показ.
    /// </summary>
    /// <returns>true, если был запущен новый спец оффер</returns>
    public bool SetSpecialOffers()
    {
        // Conditions are checked before the HUD is rebuilt, so an offer started in this call is
        // already active when the HUD entries are built.
        bool hasActiveSpecOffers = CheckAllConditions();
        CreateCorrectSpecialOffers();
        
        return hasActiveSpecOffers;
    }

    #endregion

    #region PrivateMethods
    /// <summary>
    /// Метод, который показывает спец офферы.
    /// </summary>
    private void CreateCorrectSpecialOffers()
    {
        // Child count is read once and children are destroyed by index; Unity defers Destroy to
        // the end of the frame, so the indices stay valid during the loop.
        int childs = _specialOfferContent.childCount;
        for (var i = 0; i < childs; i++)
        {
            GameObject.Destroy(_specialOfferContent.GetChild(i).gameObject);
        }

        List<SpecialOfferConfig> specialOfferConfigs = Definitions.GetAll<SpecialOfferConfig>();
        foreach (var offerId in _specialOfferModule.GetActveOffersIds())
        {
            // Offers whose config Timer is 0 or whose delay has time left get no HUD entry; First
            // throws if an active id has no matching config.
            if (specialOfferConfigs.First(x => x.Id == offerId).Timer == 0 ||
                _specialOfferModule.GetDelayTimerLeft(offerId) > 0) continue;
            var spawnOfferObj = Instantiate(_specialOfferObject, _specialOfferContent, false);
            var specialOfferItemHud = spawnOfferObj.GetComponent<SpecialOfferItemHUD>();
            specialOfferItemHud.StartOnHUDOffer(offerId, () => { });
            // Every eligible offer gets a HUD entry, but the popup opens only when CanShowOffer
            // allows; FirstShowOffer runs before ShowOffer and the shop is flagged to refresh.
            if (!_specialOfferModule.CanShowOffer(offerId)) continue;
            _specialOfferModule.FirstShowOffer(offerId);
            ShopManagerUI.Instance.NeedUpdate = true;
            ShowOffer(offerId);
        }
    }

    /// <summary>
    /// Метод, который вернёт true, если запущен новый спец оффер,
    /// или false, если ни один спец оффер для показа не выбран.
    /// </summary>
    private bool CheckAllConditions()
    {
        // Modules and conditions are reloaded on every call, so config changes are picked up
        // without restarting.
        GetAllModules();
        LoadAllConditions();
        foreach (var specialOfferCondition in _specialOfferConditions)
        {
            var conditionCount = 0;
            // Active offers are skipped so the same offer cannot be started twice.
            if (_specialOfferModule.IsOfferActive(specialOfferCondition.Key))
                continue;
            foreach (var condition in specialOfferCondition.Value.Conditions)
            {
                if (CheckConditionByType(condition.ConditionType, condition.CompareType, condition.CompareId,
                    condition.CompareCounter, specialOfferCondition.Key))
                {
                    conditionCount++;
                }
                else
                {
                    // The first failed condition abandons this offer.
                    break;
                }
                
                // This check runs after each passed condition but only passes once the last one
                // has passed and no cooldown is left: with three conditions, conditionCount
                // reaches 3 after the third and the offer starts. An offer with no conditions
                // never enters this loop, so it never starts.
                if (conditionCount != specialOfferCondition.Value.Conditions.Count ||
                    _specialOfferModule.GetCooldownTimeLeft(specialOfferCondition.Key) > 0) continue;
                _specialOfferModule.StartOffer(specialOfferCondition.Key);
                // Returning here starts at most one offer per call, the first qualifying one in
                // dictionary order.
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Доп.метод для открытия окошка спец офера
    /// </summary>
    private void ShowOffer(string offerId)
    {
        var specialOfferUI = SingletonMonoBehaviour<SimpleUI.SimpleUI>.Instance.GetOrCreate<SpecialOfferUI>();
        specialOfferUI.Show(offerId);
    }

    /// <summary>
    /// Вытаскивает из SharedLogic все нужные модули
    /// </summary>
    private void GetAllModules()
    {
        _energyModul = UnitySharedLogic.Instance.SharedLogic.Get<EnergyModule>();
        _buildModul = UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>();
        _expModul = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>();
        _travelModule = UnitySharedLogic.Instance.SharedLogic.Get<RaftTravelModule>();
        _inventoryModule = UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>();
        _statisticModule = UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>();
        _craftModule = UnitySharedLogic.Instance.SharedLogic.Get<CraftModule>();
        _equipmentModule = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
        _specialOfferModule = UnitySharedLogic.Instance.SharedLogic.Get<SpecialOfferModule>();
    }

    // загрузка всех условий для спец оффера
    private void LoadAllConditions()
    {
        // Each config row is one condition, and rows sharing an OfferId are merged into one
        // SpecialOfferCondition.
        _configConditions = Definitions.GetAll<SpecialOfferConditionConfig>();
        _specialOfferConditions = new Dictionary<string, SpecialOfferCondition>();

        foreach (var offerCond in _configConditions)
        {
            // Enum.Parse throws on a string that names no enum member, which stops the load with
            // the dictionary only partly filled.
            var conditionType = (SpecialOfferConditionType) Enum.Parse(typeof (SpecialOfferConditionType),
                offerCond.ConditionType);
            var compareType =
                (ConfigUtils.CompareType) Enum.Parse(typeof (ConfigUtils.CompareType), offerCond.CompareType);

            // проверка для оферов, в которых есть несколько айдишек оффера спец условия
            if (_specialOfferConditions.ContainsKey(offerCond.OfferId) &&
                _specialOfferConditions[offerCond.OfferId] != null)
            {
                // An existing entry is extended, and the remove-then-add below puts the same
                // object back, so two rows for offer A give one entry holding both conditions in
                // config order.
                _tempCondition = _specialOfferConditions.First(x => x.Key == offerCond.OfferId).Value;
            }
            else
            {
                _tempCondition = new SpecialOfferCondition();
            }

            _tempCondition.AddToList(conditionType, compareType, offerCond.CompareId, offerCond.CompareCounter);
            _specialOfferConditions.Remove(offerCond.OfferId);
            _specialOfferConditions.Add(offerCond.OfferId, _tempCondition);
        }
    }

    /// <summary>
    /// Проверяет условия у оффера по его типу
    /// </summary>
    private bool CheckConditionByType(SpecialOfferConditionType conditionType, ConfigUtils.CompareType compareType,
        string compareId,
        int compareCounter, string offerId)
    {
        // compareId and compareCounter mean different things per type; offerId is used only by
        // TimerBetweenShow.
        switch (conditionType)
        {
            case SpecialOfferConditionType.BlueprintOpen:
                return _craftModule.IsRecipeOpened(compareId);
            case SpecialOfferConditionType.PlayerLevel:
                return ConfigUtils.CompareByType(compareType, _expModul.GetLvl(), compareCounter);
            case SpecialOfferConditionType.ItemEquipped:
                // ItemEquipped, CurrentIsland and SpecialOfferActive only handle Equal and
                // NotEqual; any other compare type breaks out and the method returns false.
                switch (compareType)
                {
                    case ConfigUtils.CompareType.Equal:
                        return _equipmentModule.IsEquiped(compareId);
                    case ConfigUtils.CompareType.NotEqual:
                        return !_equipmentModule.IsEquiped(compareId);
                }
                break;
            case SpecialOfferConditionType.InventorySlotsAvaliable:
                return ConfigUtils.CompareByType(compareType, _inventoryModule.GetFreeStacksCount(), compareCounter);
            case SpecialOfferConditionType.SpecialOfferShowed:
                return ConfigUtils.CompareByType(compareType,
                    _statisticModule.GetStatisticCount(ActionType.OfferShow, compareId), compareCounter);
            case SpecialOfferConditionType.CurrentIsland:
                switch (compareType)
                {
                    case ConfigUtils.CompareType.Equal:
                        // False while travelling for both Equal and NotEqual; otherwise the travel
                        // destination is taken as the current island.
                        return _travelModule.GetIsTravel() == false && _travelModule.GetToTravel() == compareId;
                    case ConfigUtils.CompareType.NotEqual:
                        return _travelModule.GetIsTravel() == false && _travelModule.GetToTravel() != compareId;
                }
                break;
            case SpecialOfferConditionType.IslandEntered:
                return ConfigUtils.CompareByType(compareType,
                    _statisticModule.GetStatisticCount(ActionType.Travel, compareId), compareCounter);
            case SpecialOfferConditionType.TimerBetweenShow:
                // Passes when the offer has no timer object or its cooldown has run out;
                // compareType, compareId and compareCounter are ignored.
                SpecialOffer specialOffer = _specialOfferModule.GetTimerObject(offerId);
                return specialOffer == null || _specialOfferModule.GetCooldownTimeLeft(specialOffer.OfferId) <= 0;
            case SpecialOfferConditionType.SpecialOfferActive:
                switch (compareType)
                {
                    case ConfigUtils.CompareType.Equal:
                        return _specialOfferModule.IsOfferActive(compareId);
                    case ConfigUtils.CompareType.NotEqual:
                        return !_specialOfferModule.IsOfferActive(compareId);
                }
                break;
            case SpecialOfferConditionType.SpecialOfferBought:
                return ConfigUtils.CompareByType(compareType,
                    _statisticModule.GetStatisticCount(ActionType.ItemBought, compareId), compareCounter);
            case SpecialOfferConditionType.IsDeadLastTime:
                // compareCounter is passed as a string key and compareType is ignored.
                return _statisticModule.GetTempStats(TemporaryStats.IsDeadLastTime,compareCounter.ToString());
            default:
                // An enum member without a case throws here, so each new SpecialOfferConditionType
                // needs a case.
                throw new ArgumentOutOfRangeException(nameof(conditionType), conditionType, null);
        }

        return false;
    }
    #endregion
}
