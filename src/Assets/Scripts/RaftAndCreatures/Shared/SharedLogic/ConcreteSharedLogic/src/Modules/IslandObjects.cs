/*
 * Tracks per-island world state for the player: the objects generated in each sphere of an island,
 * when each island was last entered, left or died on, and a single corpse record (DieInfo) whose
 * storage holds the items dropped on death. A death starts an unfinished DieInfo, and a
 * resurrection then either clears it for a black mark or moves inventory and equipment into a new
 * corpse storage. Island data is discarded when the player travels elsewhere and again before
 * every save, except for the home location, random islands (unless forced), and an island whose
 * corpse is still inside the reset window. AfterSetState resolves any unfinished death left in
 * loaded state and then drops expired corpses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.src.Modules;
using MessagePack;
using SharedLogic;
using ConcreteSharedLogic.Modules;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    public class IslandObjectsModule : ModuleBase<IslandObjectState>
    {
        public Action OnDeathRegistration = delegate{};
        /// <summary>
        /// Reset window in milliseconds, 10 * 60 * 1000 = 600000; GetSecondsForCorpAlive divides by
        /// 1000, so timestamps are treated as milliseconds.
        /// </summary>
        public const long IslandResetTime = 10 * 60 * 1000;

        public IslandObjectsModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        internal void RegisterDeath(SharedVector3 coords)
        {
            OnDeathRegistration?.Invoke();
            State.TimeStamps[State.CurrentIsland] = SharedTime.GetTimestamp();
            // A new death replaces the earlier corpse, so its storage is released first;
            // InventoryId 0 means no storage was ever created for it.
            if (State.DieInfo != null && State.DieInfo.InventoryId != 0)
            {
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(State.DieInfo.InventoryId);
            }

            State.DieInfo = null;
            // NotFinished marks a death not yet resolved by either resurrection method;
            // InventoryId stays 0 until RessurectForFree creates the corpse storage.
            State.DieInfo = new PlayerDieInfo()
            {
                InventoryId = 0, DieCoords = coords, IslandName = State.CurrentIsland,
                TimeStamp = SharedTime.GetTimestamp(), NotFinished = true
            };
        }

        internal bool RessurectByBlackLabel()
        {
            Debug.Log("Res by black mark " + State.DieInfo);
            // The || chain short-circuits, so a mark is only spent when there is an unfinished
            // death to resolve.
            if (State.DieInfo == null || !State.DieInfo.NotFinished ||
                !SharedLogic.Get<BlackMarkModule>().SpendMarks(1))
            {
                return false;
            }

            // Clearing DieInfo here means no corpse storage is created and the inventory stays
            // with the player.
            State.DieInfo = null;
            return true;
        }

        internal void RessurectForFree()
        {
            if (State.DieInfo == null || !State.DieInfo.NotFinished)
            {
                return;
            }

            State.CurrentIsland = null;

            // Capacity 50 is trimmed to the number of moved stacks by the Resize call below.
            var storageId = SharedLogic.Get<StoragesModule>().RegisterStorage(50);
            int currentId = 0;
            var stacks = SharedLogic.Get<PlayerInventoryModule>().GetAllElements();
            for (int i = 0; i < stacks.Count; i++)
            {
                var stack = stacks[i];
                if (stack.IsEmpty())
                {
                    continue;
                }

                // Moves each non-empty stack from slot i of storage 0 into the next free corpse
                // slot, so the corpse is packed from slot 0 with no gaps; for example, stacks at
                // 0, 3 and 7 land in slots 0, 1 and 2.
                SharedLogic.Get<StoragesModule>().Swap(storageId, 0, currentId++, i);
            }

            var equipm = SharedLogic.Get<EquipmentModule>().GetInfo();
            foreach (var key in SharedLogic.Get<EquipmentModule>().EquipKeys)
            {
                if (equipm.GetEquip(key).IsEmpty())
                {
                    continue;
                }

                // Equipment slots, read from storage 1 by their key, continue the numbering after
                // the inventory stacks.
                SharedLogic.Get<StoragesModule>().Swap(1, storageId, (byte) key, currentId++);
            }

            // With nothing to drop there is no corpse at all, so the storage and the death record
            // are both discarded.
            if (currentId == 0)
            {
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(storageId);
                State.DieInfo = null;
            }
            else
            {
                SharedLogic.Get<StoragesModule>().Resize(storageId, currentId);
                State.DieInfo.InventoryId = storageId;
                State.DieInfo.NotFinished = false;
            }

            SharedLogic.Get<PlayerInventoryModule>().OnBugChange();
            SharedLogic.Get<EquipmentModule>().RecalcStats();
            SharedLogic.Get<RaftTravelModule>().Reset();
        }

        public int GetSecondsForCorpAlive()
        {
            if (State.DieInfo == null)
            {
                return 0;
            }

            // Example: a death 120000 ms ago gives 600000 - 120000 = 480000 ms, returned as 480
            // seconds; once the window has passed it stays at 0.
            var secondsAlive = IslandResetTime - (SharedTime.GetTimestamp() - State.DieInfo.TimeStamp);
            if (secondsAlive < 0)
            {
                secondsAlive = 0;
            }

            return (int) (secondsAlive / 1000);
        }

        [SharedLogicCommand]
        internal void EnterIsland(string islandName)
        {
            // Arriving at an island other than the raft's current scene discards that island's
            // saved objects, subject to the guards in RemoveIslandInfo.
            if (SharedLogic.Get<RaftTravelModule>().CurrentSceneName() != islandName)
            {
                RemoveIslandInfo(islandName);
            }

            State.CurrentIsland = islandName;
            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Travel, islandName, 1);
        }

        internal void RemoveIslandInfo(string islandName, bool force = false)
        {
            bool isRandomIsland = SharedLogic.Get<RandomIslandsGeneratorModule>().IsSceneRandomIsland(islandName);
            // The home location is never cleared, and random islands are cleared only when force
            // is true.
            if (islandName == "HomeLocation" || (isRandomIsland && force == false))
            {
                return;
            }

            // Keeps an island the player died on while the corpse is younger than IslandResetTime,
            // so the corpse and its objects survive a return trip.
            if (!force && !isRandomIsland && State.DieInfo != null && State.DieInfo.IslandName == islandName &&
                SharedTime.GetTimestamp() - State.DieInfo.TimeStamp < IslandResetTime)
            {
                return;
            }

            Debug.Log("Removing island info " + islandName);
            if (State.Info.ContainsKey(islandName) && State.Info[islandName] != null)
            {
                foreach (var sphere in State.Info[islandName])
                {
                    foreach (var obj in sphere.Value.IslandObjects)
                    {
                        // Storage ids 0 and 1 are never released here; only higher ids belong to
                        // island objects.
                        if (obj != null && obj.InventoryId > 1)
                        {
                            SharedLogic.Get<StoragesModule>().UnRegisterStorage(obj.InventoryId);
                        }
                    }
                }
            }

            if (State.DieInfo != null && State.DieInfo.IslandName == islandName)
            {
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(State.DieInfo.InventoryId);
                State.DieInfo = null;
            }

            // The key is kept with a null value; GetIslandInfo then returns null and
            // RegisterSphereInfo recreates the dictionary.
            State.Info[islandName] = null;
        }

        public Dictionary<int, SphereInfo> GetIslandInfo(string islandName)
        {
            if (State.Info.ContainsKey(islandName))
            {
                return State.Info[islandName];
            }

            return null;
        }

        [SharedLogicCommand]
        internal void RegisterSphereInfo(string islandName, int sphereIndex, int seed, IslandObject[] objects)
        {
            if (!State.Info.ContainsKey(islandName))
            {
                State.Info.Add(islandName, new Dictionary<int, SphereInfo>());
            }
            else if (State.Info[islandName] == null)
            {
                State.Info[islandName] = new Dictionary<int, SphereInfo>();
            }

            // Registering a sphere again replaces its seed and object array completely.
            State.Info[islandName][sphereIndex] = new SphereInfo {Seed = seed, IslandObjects = objects};
        }

        [SharedLogicCommand]
        internal void UpdateObjectInfo(string islandName, int sphereIndex, int objectIndex, IslandObject objec)
        {
            if (objec == null)
            {
                Debug.LogError($"Trying update null objec {islandName} {sphereIndex} {objectIndex}");
                return;
            }

            int objectInListIndex = -1;
            // Requires the island and sphere to be registered already, or the dictionary lookup
            // throws KeyNotFoundException.
            for (int i = 0; i < State.Info[islandName][sphereIndex].IslandObjects.Length; i++)
            {
                var obj = State.Info[islandName][sphereIndex].IslandObjects[i];
                if (obj.Id == objectIndex)
                {
                    objectInListIndex = i;
                    break;
                }
            }

            if (objectInListIndex == -1)
            {
                // An object Id not yet in the array is appended by growing it by one; a known Id
                // is overwritten in place.
                Array.Resize(ref State.Info[islandName][sphereIndex].IslandObjects, State.Info[islandName][sphereIndex].IslandObjects.Length + 1);
                State.Info[islandName][sphereIndex].IslandObjects[State.Info[islandName][sphereIndex].IslandObjects.Length - 1] = objec;
            }
            else
            {
                State.Info[islandName][sphereIndex].IslandObjects[objectInListIndex] = objec;
            }
        }

        [SharedLogicCommand]
        internal void ExitIsland(string islandName)
        {
            State.FirstIslandExited = true;
            State.TimeStamps[islandName] = SharedTime.GetTimestamp();
            State.CurrentIsland = null;
        }

        protected override void BeforeSerialize()
        {
            var currentIsland = SharedLogic.Get<RaftTravelModule>().CurrentSceneName();
            CheckCorp();
            // Keys are copied with ToArray because RemoveIslandInfo assigns into State.Info while
            // the loop runs.
            foreach (var islandName in State.Info.Keys.ToArray())
            {
                if (currentIsland != islandName)
                {
                    RemoveIslandInfo(islandName);
                }
            }
        }

        internal void CheckCorp()
        {
            // A corpse expires only when it is off the home location, the player is not on its
            // island, its storage still holds items and more than IslandResetTime has passed.
            if (State.DieInfo != null && State.DieInfo.IslandName != "HomeLocation" &&
                State.CurrentIsland != State.DieInfo.IslandName &&
                !SharedLogic.Get<StoragesModule>().IsEmpty(State.DieInfo.InventoryId) &&
                SharedTime.GetTimestamp() - State.DieInfo.TimeStamp > IslandResetTime)
            {
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(State.DieInfo.InventoryId);
                State.DieInfo = null;
            }
        }

        protected override void AfterSetState()
        {
            base.AfterSetState();
            // A loaded state never starts inside an island, which also keeps CheckCorp from
            // treating the player as standing at the corpse.
            State.CurrentIsland = null;
            if (State.DieInfo != null && State.DieInfo.NotFinished)
            {
                // Runs before CheckCorp so that a death left unfinished gets its corpse storage
                // before expiry is checked.
                RessurectForFree();
            }

            CheckCorp();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new IslandObjectState
            {
                Info = new Dictionary<string, Dictionary<int, SphereInfo>>(),
                TimeStamps = new Dictionary<string, long>(),
                CurrentIsland = null
            };
        }

        public PlayerDieInfo GetDieInfo()
        {
            return State.DieInfo;
        }

        internal void SetDieInfoNull()
        {
            State.DieInfo = null;
        }

        public bool IsFirstIslandExitted()
        {
            return State.FirstIslandExited;
        }
    }
}
