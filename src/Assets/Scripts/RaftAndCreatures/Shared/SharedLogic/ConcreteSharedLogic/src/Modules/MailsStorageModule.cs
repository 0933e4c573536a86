/*
 * Keeps a player's mailbox of item entries as serializable state, with per-entry expiry. Public
 * methods build or look up MailObject entries and pass them to the command-attributed private
 * AddItem and RemoveObject, which alone change State.MailObjects. Most public changes then raise
 * onMailStorageUpdate. Timing compares each entry's StartTime plus lifeTime seconds against
 * SharedTime timestamps, and a lifeTime of -1 marks a shop entry that CheckAllItems never expires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Anal;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject]
    public class MailObject
    {
        [Key(0)] public string ItemId;
        [Key(1)] public SafeInt Count;
        /// <summary>
        /// GetTimeLeft treats this as milliseconds, since lifeTime is multiplied by 1000 before
        /// being added to it.
        /// </summary>
        [Key(2)] public long StartTime;
        [Key(3)] public long lifeTime;
        /// <summary>
        /// Set true whenever lifeTime is -1; CheckAllItems skips such entries and
        /// GetTimeLeft(MailObject) returns -1 for them.
        /// </summary>
        [Key(4)]public bool IsFromShop;
        /// <summary>
        /// In this file only AddLootbox sets this, and only AddLootbox merges counts into an
        /// existing entry that has it.
        /// </summary>
        [Key(5)] public bool IsLootBox = false;
    }

    [MessagePackObject]
    public class MailStorageObject
    {
        [Key(0)] public List<MailObject> MailObjects;
    }

    public class MailStorageModule : ModuleBase<MailStorageObject>
    {
        public Action onMailStorageUpdate;

        public MailStorageModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        [SharedLogicCommand]
        void AddItem(MailObject mailObject)
        {
            // Overwrites any StartTime the caller set, so the stamp comes from when the command
            // runs.
            mailObject.StartTime = SharedTime.GetTimestamp();
            State.MailObjects.Add(mailObject);
        }

        [SharedLogicCommand]
        void RemoveObject(MailObject mailObject)
        {
            State.MailObjects.Remove(mailObject);
        }

        /// <summary>
        /// The default lifeTime of 2592000 seconds is 30 days. isFromLootbox only suppresses the
        /// analytics call; the entry's IsLootBox stays false.
        /// </summary>
        public void AddItem(string itemId, int count, string source, bool isFromLootbox = false, long lifeTime = 2592000)
        {
            if (itemId == "coins")
            {
                // Coins are credited directly, so no mail entry is created and no update event
                // fires.
                SharedLogic.Get<MoneyModule>().AddMoney((uint) count);
                return;
            }

            var item = new MailObject()
            {
                ItemId = itemId, Count = new SafeInt(), StartTime = SharedTime.GetTimestamp(),
                lifeTime = lifeTime,
                IsFromShop = lifeTime == -1,
                IsLootBox = false
            };

            item.Count.Value = count;
            AddItem(item);
            OnMailStorageUpdate();
            if (isFromLootbox)
            {
                return;
            }
            AnalManager.MailObjectAdded(itemId, count, source, SharedLogic.Get<ExperienceModule>().GetLvl());
        }

        public List<MailObject> GetAllItems()
        {
            // Returns the live list, so edits made through it bypass the commands and the update
            // event.
            return State.MailObjects;
        }

        public void CheckAllItems()
        {
            for (int i = 0; i < State.MailObjects.Count; i++)
            {
                var item = State.MailObjects[i];
                if (GetTimeLeft(item.StartTime, item.lifeTime) <= 0 && !item.IsFromShop)
                {
                    RemoveItem(item);
                    // Stepping back keeps the index on the entry that shifted into slot i after
                    // the removal.
                    i--;
                    OnMailStorageUpdate();
                }
            }
        }

        public void RemoveItem(MailObject mailObject)
        {
            RemoveObject(mailObject);
            OnMailStorageUpdate();
        }

        /// <summary>
        /// Consumes the count across entries with this id in list order. Example: entries of 3 and
        /// 5, removing 4 drops the 3-entry, leaving count 1, then the 5-entry becomes 4. If the
        /// entries hold less than requested, all of them are removed.
        /// </summary>
        public void RemoveItem(string itemId, int count)
        {
            var itemToDelte = State.MailObjects.FirstOrDefault(x => x.ItemId == itemId);
            while (itemToDelte != null)
            {
                if (itemToDelte.Count.Value - count <= 0)
                {
                    count -= itemToDelte.Count.Value;
                    RemoveItem(itemToDelte);
                    if (count <= 0)
                    {
                        // The per-entry RemoveItem call already raised the update event, so
                        // returning here skips only the final raise.
                        return;
                    }
                    itemToDelte = State.MailObjects.FirstOrDefault(x => x.ItemId == itemId);
                }
                else
                {
                    itemToDelte.Count.Value -= count;
                    break;
                }
            }

            OnMailStorageUpdate();
        }

        public int GetItemCountByID(string itemId)
        {
            var items = State.MailObjects.Where(x => x.ItemId == itemId);
            int count = 0;
            foreach (var item in items)
            {
                count += item.Count.Value;
            }

            return count;
        }

        /// <summary>
        /// An existing lootbox entry keeps its own StartTime and lifeTime; only its count grows.
        /// </summary>
        public void AddLootbox(string itemId, int count, string source, bool isLootbox, long lifeTime = 2592000)
        {
            if (State.MailObjects.Exists(x => x.ItemId == itemId && x.IsLootBox))
            {
                var addItem = State.MailObjects.First(x => x.ItemId == itemId && x.IsLootBox);
                addItem.Count.Value += count;
            }
            else
            {
                var item = new MailObject()
                {
                    ItemId = itemId, Count = new SafeInt(), StartTime = SharedTime.GetTimestamp(),
                    lifeTime = lifeTime,
                    IsFromShop = lifeTime == -1,
                    IsLootBox = isLootbox
                };

                item.Count.Value = count;
                AddItem(item);
            }

            OnMailStorageUpdate();
        }

        public long GetTimeLeft(MailObject mailObject)
        {
            if (mailObject.IsFromShop)
            {
                return -1;
            }

            return GetTimeLeft(mailObject.StartTime, mailObject.lifeTime);
        }

        public long GetTimeLeft(long startTime, long itemDurationSec)
        {
            // Example: start 1000000, lifetime 60 gives an end of 1060000; at 1030000 the result
            // is 30 seconds, with integer division truncating partial seconds.
            var timeOfEnding = startTime + itemDurationSec * 1000;
            var currentTime = SharedTime.GetTimestamp();
            if (currentTime >= timeOfEnding)
            {
                return 0;
            }

            return (timeOfEnding - currentTime) / 1000;
        }

        public void OnMailStorageUpdate()
        {
            onMailStorageUpdate?.Invoke();
        }

        protected override void MakeDefaultStateProtected()
        {
            // State must exist before the seeding calls, which go through the public AddItem and
            // so also raise the update event and analytics.
            State = new MailStorageObject {MailObjects = new List<MailObject>()};
            AddItem("res_wood", 10, "startState"); 
            AddItem("res_grass", 4, "startState"); 
        }
    }
}
