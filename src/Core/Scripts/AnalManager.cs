/*
 * Static facade of analytics events: every public method forwards its event name and arguments to
 * Log, which writes one Debug.Log line, so no event is stored or sent. Dictionary arguments are
 * first flattened into text. Inited only records that Init was called; no method checks it.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Anal
{
    /// <summary>
    /// Фасад аналитики игры. Сервис аналитики за ним не подключён: каждое событие пишется в лог.
    /// </summary>
    public static class AnalManager
    {
        /// <summary>
        /// Set by Init and never reset; the event methods do not require it.
        /// </summary>
        public static bool Inited { get; private set; }

        public static void Init()
        {
            Inited = true;
            // Init logs with no values, so the line reads Analytics Init ().
            Log("Init");
        }

        public static void AdShowFroShop(int playerLevel, string shopResourceId)
        {
            Log("AdShowFroShop", playerLevel, shopResourceId);
        }

        public static void BlackMarkGet(string source, string inappId, int count, byte marksTotal, int playerLevel, string sceneName)
        {
            // Example: BlackMarkGet("shop", "pack", 2, 7, 10, "Island") logs Analytics
            // BlackMarkGet (shop, pack, 2, 7, 10, Island).
            Log("BlackMarkGet", source, inappId, count, marksTotal, playerLevel, sceneName);
        }

        public static void BlackMarkSpend(byte marksLeft, int playerLevel, string sceneName)
        {
            // marksLeft is a byte, so it is logged as a number from 0 to 255.
            Log("BlackMarkSpend", marksLeft, playerLevel, sceneName);
        }

        public static void InAppPurchase(string item, string kind, int amount, int price, string currency)
        {
            // All five purchase fields are logged in parameter order, with amount and price as
            // plain integers.
            Log("InAppPurchase", item, kind, amount, price, currency);
        }

        public static void LootboxGet(string source, string lootboxId, int count, int countInMail)
        {
            Log("LootboxGet", source, lootboxId, count, countInMail);
        }

        public static void LootboxOpen(string resId, int openIndex, int rerollPrice, Dictionary<string, int> rewards)
        {
            // Rewards go through Join; for example { wood: 3, stone: 1 } becomes wood: 3, stone:
            // 1, in the dictionary's enumeration order.
            Log("LootboxOpen", resId, openIndex, rerollPrice, Join(rewards));
        }

        public static void MailObjectAdded(string itemId, int count, string source, int playerLevel)
        {
            // Mail additions and takings, below, are separate events, each logged with its own
            // counts.
            Log("MailObjectAdded", itemId, count, source, playerLevel);
        }

        public static void MailObjectGet(string itemId, int takenCount, int leftCount, int playerLevel)
        {
            Log("MailObjectGet", itemId, takenCount, leftCount, playerLevel);
        }

        public static void MailboxLootboxReward(string resId, string itemId, int count)
        {
            Log("MailboxLootboxReward", resId, itemId, count);
        }

        public static void MobDie(int playerLevel, string sceneName, string mobId)
        {
            Log("MobDie", playerLevel, sceneName, mobId);
        }

        public static void OnBuild(string itemId, int playerLevel, string sceneName)
        {
            Log("OnBuild", itemId, playerLevel, sceneName);
        }

        public static void OnBuildShow(bool shown, int playerLevel, string sceneName)
        {
            // A bool is written through its ToString, as True or False.
            Log("OnBuildShow", shown, playerLevel, sceneName);
        }

        public static void OnCraft(string productId, int count, int playerLevel, string sceneName)
        {
            Log("OnCraft", productId, count, playerLevel, sceneName);
        }

        public static void OnCraftOpen(int playerLevel, string sceneName)
        {
            Log("OnCraftOpen", playerLevel, sceneName);
        }

        public static void OnEnterIsland(string sceneName, int playerLevel)
        {
            Log("OnEnterIsland", sceneName, playerLevel);
        }

        public static void OnFBClick()
        {
            Log("OnFBClick");
        }

        public static void OnFastTravel(string from, string to, int energyNeeded, int currentEnergy)
        {
            Log("OnFastTravel", from, to, energyNeeded, currentEnergy);
        }

        public static void OnFastTravelForMoney(int energyBought, int currentEnergy)
        {
            Log("OnFastTravelForMoney", energyBought, currentEnergy);
        }

        public static void OnGraphChange(int level)
        {
            // Settings changes log only the new integer value; the previous one is not passed in.
            Log("OnGraphChange", level);
        }

        public static void OnLanguageChange(int language)
        {
            Log("OnLanguageChange", language);
        }

        public static void OnSensChange(int sensitivity)
        {
            Log("OnSensChange", sensitivity);
        }

        public static void OnInteracted(string objectId, string itemId, int count, int playerLevel, string sceneName)
        {
            Log("OnInteracted", objectId, itemId, count, playerLevel, sceneName);
        }

        public static void OnInventoryOpen(int playerLevel, string sceneName)
        {
            Log("OnInventoryOpen", playerLevel, sceneName);
        }

        public static void OnOfferShow(string offerId, int playerLevel)
        {
            Log("OnOfferShow", offerId, playerLevel);
        }

        public static void OnQuestDone(string questId, int playerLevel, string sceneName)
        {
            Log("OnQuestDone", questId, playerLevel, sceneName);
        }

        public static void OnQuestOpen(int activeQuestCount, int playerLevel, string sceneName)
        {
            Log("OnQuestOpen", activeQuestCount, playerLevel, sceneName);
        }

        public static void OnQuestTaken(string questId, int playerLevel, string sceneName)
        {
            Log("OnQuestTaken", questId, playerLevel, sceneName);
        }

        public static void OnRemove(string itemId, int playerLevel, string sceneName)
        {
            Log("OnRemove", itemId, playerLevel, sceneName);
        }

        public static void OnSettingsOpen(int playerLevel, string sceneName)
        {
            Log("OnSettingsOpen", playerLevel, sceneName);
        }

        public static void OnUpgrade(string itemId, int playerLevel, string sceneName)
        {
            Log("OnUpgrade", itemId, playerLevel, sceneName);
        }

        public static void PlayerDied(int playerLevel, string cause, string sceneName)
        {
            Log("PlayerDied", playerLevel, cause, sceneName);
        }

        public static void PushLvlUp(int playerLevel, long money)
        {
            // The long money value is logged as is, after the level.
            Log("PushLvlUp", playerLevel, money);
        }

        public static void RealPayment(string transactionId, decimal localizedPrice, string productId, string isoCurrencyCode)
        {
            // The decimal price is written with its default string form, which follows the current
            // culture.
            Log("RealPayment", transactionId, localizedPrice, productId, isoCurrencyCode);
        }

        public static void TradeEnded(string tradeId, int playerLevel, Dictionary<string, int> rewards)
        {
            // Unlike TradeStarted, the rewards here are logged as key-value pairs.
            Log("TradeEnded", tradeId, playerLevel, Join(rewards));
        }

        public static void TradeStarted(string tradeId, int playerLevel, Dictionary<int, TradeIteInfo> info)
        {
            // Only the keys of info are logged and the TradeIteInfo values are left out; for
            // example, keys 0 and 2 give 0, 2.
            Log("TradeStarted", tradeId, playerLevel, string.Join(", ", info.Keys));
        }

        public static void TutorialSteps(TutorialStep step)
        {
            // The step is written through its ToString.
            Log("TutorialSteps", step);
        }

        private static string Join(Dictionary<string, int> values)
        {
            // Formats each pair as key: value joined by commas; an empty dictionary gives an empty
            // string, and a null one makes Select throw.
            return string.Join(", ", values.Select(pair => pair.Key + ": " + pair.Value));
        }

        private static void Log(string eventName, params object[] values)
        {
            // Joins all values with commas inside parentheses; for example, MobDie(3, "Island",
            // "wolf") logs Analytics MobDie (3, Island, wolf).
            Debug.Log("Analytics " + eventName + " (" + string.Join(", ", values) + ")");
        }
    }
}
