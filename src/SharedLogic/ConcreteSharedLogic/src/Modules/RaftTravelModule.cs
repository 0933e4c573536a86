/*
 * Tracks a raft trip between islands as From, To and StartTime in module state. A trip counts as
 * under way while From differs from To and the current timestamp is before StartTime plus the
 * route duration. StartTravelTo takes the required items, moves the previous destination into
 * From, clears that island's objects and stamps the start. EndTravel sets From to To, which stops
 * the trip. Route Distance is in seconds, timestamps are in milliseconds, and fast travel divides
 * the duration by FAST_TRAVEL_MULTIPLIER.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.src.Modules;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace ConcreteSharedLogic.Modules {
	public class RaftTravelModule : ModuleBase<RaftTravelPositions> {
		private readonly List<Route> _allRoutes;
		/// <summary>
		/// Static, so it is loaded once when the type is first used and shared by every instance.
		/// </summary>
		public static List<Island> _allIslands = Definitions.GetAll<Island>();

		public Action<bool> onStateChanged = b => { };
		public Action<string> onIslandReached = s => { };

		public const int FAST_TRAVEL_MULTIPLIER = 90;

		public RaftTravelModule(SharedLogicCore sharedLogic) : base(sharedLogic) {
			_allRoutes = Definitions.GetAll<Route>();
		}

		[SharedLogicCommand]
		internal bool StartTravelTo(string keyName) {
			if (!GetIsTravel()) {
				Island island = _allIslands.FirstOrDefault(x => x.Id == keyName);

				if (island == null) {
					throw new ArgumentException($"keyname {keyName}");
				}

				// Each requirement pair is passed to the inventory as an item key and an amount.
				foreach (var requirement in island.Requirements) {
					SharedLogic.Get<PlayerInventoryModule>().Remove(requirement.Key, requirement.Value);
				}

				// Once a trip has arrived, To is the island the raft is on, so it becomes the new
				// origin.
				State.From = State.To;
				// First throws InvalidOperationException if the origin id matches no island.
				var fromIsland = _allIslands.First(x => x.Id == State.From);
				SharedLogic.Get<IslandObjectsModule>().RemoveIslandInfo(fromIsland.SceneName);

				State.To = keyName;
				State.StartTime = SharedTime.GetTimestamp();
				OnStateChanged(true);
				return true;
			}

			return false;
		}

		public string CurrentSceneName() {
			return _allIslands.Find(c => c.Id == State.To).SceneName;
		}

		[SharedLogicCommand]
		internal void EndTravel() {
			// Setting From to To makes GetIsTravel return false right away, whatever time remains.
			State.From = State.To;
			OnStateChanged(false);
			State.IsFastTravel = false;
			OnIslandReached(State.To);
		}

		[SharedLogicCommand]
		internal void SetFastTravel(int energyNeeded = 0) {
			// Energy is spent first, and a failed spend leaves all state unchanged.
			if (!SharedLogic.Get<EnergyModule>().SpendEnergy(energyNeeded)) {
				return;
			}

			if (GetIsTravel()) {
				// GetTimeLeft still uses normal speed here because IsFastTravel is set only
				// afterwards. For example, with Distance 900 and 600 s left, speedTime is 300000
				// ms. StartTime moves forward by 300000 and back by 3333, so the 300 s already
				// travelled count as about 3.3 s of fast travel, and 600/90 ≈ 6.7 s remain.
				var speedTime = (GetRoute(GetFromTravel(), GetToTravel()).Distance - GetTimeLeft()) * 1000L;
				State.StartTime += speedTime;
				State.StartTime -= speedTime / FAST_TRAVEL_MULTIPLIER;
			}

			State.IsFastTravel = true;
		}

		public bool GetIsFastTravel() {
			return State.IsFastTravel;
		}

		public int GetTotalTime() {
			int multi = (State.IsFastTravel) ? FAST_TRAVEL_MULTIPLIER : 1;
			// Integer division truncates: a Distance of 100 under fast travel gives 1 s.
			return GetRoute(State.From, State.To).Distance / multi;
		}

		public long GetTimeLeft() {
			int multi = (State.IsFastTravel) ? FAST_TRAVEL_MULTIPLIER : 1;
			// Dividing by multi before multiplying by 1000 keeps the same truncation as
			// GetTotalTime.
			var endTime = State.StartTime + GetRoute(State.From, State.To).Distance / multi * 1000;
			var currentTimeStamp = SharedTime.GetTimestamp();
			if (currentTimeStamp > endTime) {
				return 0L;
			}

			// The result is in whole seconds, and a partial second is dropped.
			return (endTime - currentTimeStamp) / 1000L;
		}

		public string GetFromTravel() {
			return State.From;
		}

		public string GetToTravel() {
			return State.To;
		}

		public long GetRemainedTravelTimeInMS() {
			var currentTimeStamp = SharedTime.GetTimestamp();
			var endTime = State.StartTime + GetTotalTime() * 1000;
			var left = endTime - currentTimeStamp;
			return left <= 0 ? 0L : left;
		}

		public bool GetIsTravel() {
			// From equal to To means the raft is at rest.
			if (State.To == State.From) {
				return false;
			}

			var endTime = State.StartTime + GetTotalTime() * 1000;
			return SharedTime.GetTimestamp() < endTime;
		}

		public Route GetRoute(string from, string to) {
			// A route matches in either direction. The result is null when no route joins the two
			// ids.
			Route route = _allRoutes.Where(x => x.From == from).FirstOrDefault(x => x.To == to)
			              ?? _allRoutes.Where(x => x.To == from).FirstOrDefault(x => x.From == to);
			return route;
		}

		public Route TravelRoute() {
			var route = _allRoutes.Where(x => x.From == State.From).FirstOrDefault(x => x.To == State.To)
			            ?? _allRoutes.Where(x => x.To == State.From).FirstOrDefault(x => x.From == State.To);
			return route;
		}

		public Route TravelRoute(string to) {
			Route route = _allRoutes.Where(x => x.From == State.From).FirstOrDefault(x => x.To == to)
			              ?? _allRoutes.Where(x => x.To == State.From).FirstOrDefault(x => x.From == to);
			return route;
		}

		private void OnStateChanged(bool isTravel) {
			onStateChanged(isTravel);
		}

		private void OnIslandReached(string island) {
			onIslandReached?.Invoke(island);
		}

		internal void Reset() {
			MakeDefaultStateProtected();
		}

		/// <summary>
		/// The default state places the raft at rest on its home island.
		/// </summary>
		protected override void MakeDefaultStateProtected() {
			State = new RaftTravelPositions {
				From = "region1_home",
				To = "region1_home",
				StartTime = 0
			};
		}
	}
}
