/*
 * Keeps a registry of random islands, each with a lifetime, start time, refresh delay and active
 * flags. SetIsland registers a name once. StartRandomIsland activates the island with a fresh
 * timestamp and creates trade state for trader islands. CheckAllIslands deactivates expired or
 * force-flagged islands, except the raft's destination, clearing their island objects and trader
 * state. AfterSetState builds id and scene lookups from definitions. The module also checks
 * Condition records against the energy, build, experience and statistic modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using SharedLogic;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;
using ConcreteSharedLogic.src.Modules;
using UnityEngine.Events;
using Random = System.Random;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using static StartTripUI;

namespace ConcreteSharedLogic.Modules {
	/// <summary>
	/// The MessagePack keys fix the serialized field order, so changing them alters the saved
	/// format.
	/// </summary>
	[MessagePackObject]
	public class RandomGenIsland {
		[Key(0)] public string Name;
		[Key(1)] public int LifeTime;
		[Key(2)] public long StartTime;
		[Key(3)] public bool IsActive;
		/// <summary>
		/// Seconds after the lifetime ends before the island can spawn again, as GetTimeToSpawnLeft
		/// uses it.
		/// </summary>
		[Key(4)] public long RefreshTimer;
		[Key(5)] public bool ForceDeactivate;
	}

	[MessagePackObject]
	public class RandomIslands {
		/// <summary>
		/// Keys are insertion indexes: 0, 1, 2 in the order islands are registered.
		/// </summary>
		[Key(0)] public Dictionary<int, RandomGenIsland> AllRandomIslands;
	}

	public class RandomIslandsGeneratorModule : ModuleBase<RandomIslands> {
		public Action<string> onIslandShow = s => { };
		public Action<string> onIslandDeactivate = s => { };

		private List<string> _randomIslands;
		private Dictionary<string, string> _islandNameToSceneName;

		private Dictionary<string, Island> _islands;

		public RandomIslandsGeneratorModule(SharedLogicCore sharedLogic) : base(sharedLogic) { }
		
		[SharedLogicCommand]
		private void SetNewIsland(string name) {
			RandomGenIsland island = new RandomGenIsland {
				Name = name,
				LifeTime = 0,
				StartTime = 0,
				IsActive = false,
				RefreshTimer = 0
			};

			// The key is the current count. Dictionary.Add throws if that key already exists.
			State.AllRandomIslands.Add(State.AllRandomIslands.Count, island);
		}

		/// <summary>
		/// Compares against scene names built in AfterSetState, not island ids.
		/// </summary>
		public bool IsSceneRandomIsland(string sceneName) {
			for (int i = 0; i < _randomIslands.Count; i++) {
				var isl = _randomIslands[i];
				if (isl == sceneName) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Registers the name only if no entry already has it, so repeated calls add nothing.
		/// </summary>
		public void SetIsland(string name) {
			foreach (var pair in State.AllRandomIslands) {
				if (pair.Value.Name == name) {
					return;
				}
			}

			SetNewIsland(name);
		}

		public void StartRandomIsland(string name, int lifetime, int refreshTimer) {
			foreach (var pair in State.AllRandomIslands) {
				if (pair.Value.Name != name) {
					continue;
				}

				pair.Value.LifeTime = lifetime;
				pair.Value.StartTime = SharedTime.GetTimestamp();
				// A trade is created only when the island goes from inactive to active, so
				// restarting an active trader island keeps its trade.
				if (!pair.Value.IsActive &&
				    _islands.ContainsKey(name) && _islands[name].IslandType == IslandType.TraderIsland) {
					this.SharedLogic.Get<TradeIslandModule>().CreateNew();
				}

				pair.Value.IsActive = true;
				pair.Value.RefreshTimer = refreshTimer;

				onIslandShow.Invoke(name);
				// Only the first entry with the name is updated.
				break;
			}
		}

		private void DeactivateRandomIsland(string name) {
			foreach (var pair in State.AllRandomIslands) {
				if (pair.Value.Name != name) {
					continue;
				}

				pair.Value.IsActive = false;
				pair.Value.ForceDeactivate = false;

				onIslandDeactivate.Invoke(name);

				// The indexer throws KeyNotFoundException for a name missing from the random
				// island configs.
				SharedLogic.Get<IslandObjectsModule>().RemoveIslandInfo(_islandNameToSceneName[name], true);
				if (_islands.ContainsKey(name) && _islands[name].IslandType == IslandType.TraderIsland) {
					this.SharedLogic.Get<TradeIslandModule>().ForceDisable();
				}

				break;
			}
		}

		public void CheckAllIslands() {
			foreach (var pair in State.AllRandomIslands) {
				// An island is deactivated once GetTimeLeft reaches 0, which includes the forced
				// flag. The raft's To is skipped, and because To stays set after arrival, the
				// island the player is on also stays active.
				if (GetTimeLeft(pair.Value.Name) <= 0 && pair.Value.IsActive &&
				    this.SharedLogic.Get<RaftTravelModule>().GetToTravel() != pair.Value.Name) {
					DeactivateRandomIsland(pair.Value.Name);
				}
			}
		}

		internal void DeactivateTraderIslands() {
			var answer = _islands.Where(c => c.Value.IslandType == IslandType.TraderIsland);

			foreach (var island in answer) {
				ForceDeactivateIsland(island.Value.Id);
			}
		}

		public void ForceDeactivateIsland(string name) {
			// With no matching name, FirstOrDefault returns a default pair whose Value is null,
			// and the assignment throws NullReferenceException. The flag takes effect at the next
			// CheckAllIslands.
			State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name).Value.ForceDeactivate = true;
		}

		public bool GetIslandActive(string name) {
			var island = State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name);
			return island.Value.IsActive;
		}

		public int GetAcitveIslandCount() {
			var countCriterion = State.AllRandomIslands.Where(x => x.Value.IsActive);
			return countCriterion.Count();
		}

		public int GetTimeLeft(string name) {
			var islandPair = State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name);

			// A forced flag reports zero time left, so CheckAllIslands will deactivate the island.
			if (!GetIslandActive(islandPair.Value.Name) || islandPair.Value.ForceDeactivate) {
				return 0;
			}

			var startTime = islandPair.Value.StartTime;
			var endTime = startTime + islandPair.Value.LifeTime * 1000;

			if (endTime > SharedTime.GetTimestamp()) {
				// For example, StartTime 10000 and LifeTime 60 give an end of 70000. At 40500 this
				// returns 29500 / 1000 = 29.
				return (int)(endTime - SharedTime.GetTimestamp()) / 1000;
			}

			return 0;
		}

		public int GetTimeToSpawnLeft(string name) {
			var islandPair = State.AllRandomIslands.FirstOrDefault(x => x.Value.Name == name);
			var island = islandPair.Value;

			// The spawn wait runs from the end of the lifetime. StartTime 0, LifeTime 60 and
			// RefreshTimer 120 give 180000 ms, which is 180 s at time 0.
			var endTime = island.StartTime + island.LifeTime * 1000;
			var endTimeRefresh = endTime + island.RefreshTimer * 1000;

			Debug.Log($" cannot spawn island {name} {endTimeRefresh > SharedTime.GetTimestamp()} and timer is {(int)(endTimeRefresh - SharedTime.GetTimestamp()) / 1000}");
			if (endTimeRefresh > SharedTime.GetTimestamp()) {
				return (int)(endTimeRefresh - SharedTime.GetTimestamp()) / 1000;
			}

			return 0;
		}

		public bool CheckConditionByType(Condition cond) {
			// A None compare type makes every condition false, whatever its type.
			if (cond.CompareType == ConfigUtils.CompareType.None) {
				return false;
			}

			switch (cond.ConditionType) {
				case ActionType.PlayerEnergy:
					return ConfigUtils.CompareByType(cond.CompareType, SharedLogic.Get<EnergyModule>().GetCurrentEnergy(),
						cond.Counter);
				case ActionType.Buildings: {
					var containers = SharedLogic.Get<BuildModule>().GetContainers().ToList();
					// Ignores CompareType and is true when any container's BuildID equals Counter.
					return containers.Exists(x => x.BuildID == cond.Counter);
				}
				case ActionType.PlayerLevel:
					return ConfigUtils.CompareByType(cond.CompareType, SharedLogic.Get<ExperienceModule>().GetLvl(),
						cond.Counter);
				case ActionType.QuestComplete:
					return false;
				case ActionType.Travel:
					return ConfigUtils.CompareByType(cond.CompareType,
						SharedLogic.Get<StatisticModule>().GetStatisticCount(ActionType.Travel, cond.CompareId),
						cond.Counter);
				case ActionType.Interact:
				case ActionType.Use:
				case ActionType.Harvest:
				case ActionType.Get:
				case ActionType.Build:
				case ActionType.Kill:
				case ActionType.Craft:
				case ActionType.SpendEnergy:
				case ActionType.Smelt:
					return ConfigUtils.CompareByType(cond.CompareType,
						SharedLogic.Get<StatisticModule>().GetStatisticCount(cond.ConditionType, cond.CompareId),
						cond.Counter);
				case ActionType.None:
				case ActionType.Equip:
				case ActionType.OfferShow:
				case ActionType.OpenRegion:
				case ActionType.SessionCount:
				case ActionType.ItemBought:
					return false;
				// Compares the number of currently active random islands with Counter.
				case ActionType.EventIslandCounter:
					return ConfigUtils.CompareByType(cond.CompareType,
						GetAcitveIslandCount(),
						cond.Counter);
				default:
					// Any ActionType not listed above throws.
					throw new Exception($"Condition Type {cond.ConditionType} is not valid!");
			}
		}

		public bool CheckTemporaryByType(Condition cond) {
			if (cond.TemporaryTypes == TemporaryStats.None) {
				return false;
			}

			switch (cond.TemporaryTypes) {
				// LastIsland is the only temporary stat handled, and every other non-None value
				// throws.
				case TemporaryStats.LastIsland:
					return SharedLogic.Get<StatisticModule>()
						.GetTempStats(TemporaryStats.LastIsland, cond.CompareId);
				default:
					throw new Exception($"TemporaryTypes Condition Type {cond.TemporaryTypes} is not valid!");
			}
		}

		[SharedLogicCommand]
		internal void Reset() {
			MakeDefaultStateProtected();
		}

		/// <summary>
		/// _islands is rebuilt on each state set, and Add throws on a duplicate island Id. The
		/// scene lookups are built only the first time, while _randomIslands is null.
		/// </summary>
		protected override void AfterSetState() {
			var allIslands = Definitions.GetAll<Island>();
			_islands = new Dictionary<string, Island>();

			foreach(var island in allIslands) {
				_islands.Add(island.Id, island);
			}

			if (_randomIslands == null) {
				_randomIslands = new List<string>();
				_islandNameToSceneName = new Dictionary<string, string>();
				var allConfigs = Definitions.GetAll<RandomIslandConfig>();
				var config = Definitions.GetAll<Island>();

				foreach (RandomIslandConfig randomIslandConfig in allConfigs) {
					// Find returns null when no Island id matches the config, and reading
					// SceneName then throws.
					string scene = config.Find(c => c.Id == randomIslandConfig.IslandName).SceneName;
					_randomIslands.Add(scene);

					_islandNameToSceneName.Add(randomIslandConfig.IslandName, scene);
				}
			}
		}

		protected override void MakeDefaultStateProtected() {
			State = new RandomIslands {
				AllRandomIslands = new Dictionary<int, RandomGenIsland>()
			};
		}
	}
}
