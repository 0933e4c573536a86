/*
 * Turns string-based condition configs into typed Condition records on an IslandCondition.
 * AddToList parses the enum names, appends the result to Conditions and copies the config's
 * cooldown into RefreshTimer.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;

namespace ConcreteSharedLogic.Modules {
	[Serializable]
	public class IslandCondition {
		public string ConditionId;
		public int RefreshTimer;
		public List<Condition> Conditions;
		public string[] IslandPool;

		public void AddToList(ConditionConfig config) {
			if (Conditions == null) {
				Conditions = new List<Condition>();
			}

			// Enum.Parse is case-sensitive here and throws ArgumentException when a config string
			// names no member, so one bad config stops the whole add.
			Condition conditionStruct = new Condition {
				CompareType = (ConfigUtils.CompareType)Enum.Parse(typeof(ConfigUtils.CompareType),
					config.CompareType),
				ConditionType = (ActionType)Enum.Parse(typeof(ActionType), config.ConditionType),
				TemporaryTypes = (TemporaryStats)Enum.Parse(typeof(TemporaryStats), config.TemporaryType),
				Counter = config.Counter,
				CompareId = config.ItemId
			};
			// Each added config overwrites RefreshTimer, so the cooldown of the last config added
			// is the one kept.
			RefreshTimer = config.ConditionCooldown;
			Conditions.Add(conditionStruct);
		}
	}

	public class Condition {
		public ActionType ConditionType;
		public ConfigUtils.CompareType CompareType;
		public TemporaryStats TemporaryTypes;
		public int Counter;
		public string CompareId;
	}
}
