/*
 * Tests the raft's trips in the shared logic alone, with no scene loaded. The tests cover the cost
 * of starting a trip, a refused start, an unknown island, a trip that ends when its time runs out,
 * fast travel and its energy, and route lookup. Each test uses a fresh World, so inventory, energy
 * and trip state start anew. Elapse moves the saved trip start back, so time passes without any
 * waiting.
 */
using System;
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using Xunit;

namespace Tests.WorldMap
{
    public class RaftTravelModuleTests
    {
        private static SharedLogicCore Logic => UnitySharedLogic.Instance.SharedLogic;

        /// <summary>Moves the trip's start back, as if that many seconds had gone by since it began.</summary>
        internal static void Elapse(RaftTravelModule travel, int seconds)
        {
            // StartTime is in milliseconds, so 719 s becomes 719,000. The long literal keeps the
            // product a long.
            Scene.State<RaftTravelPositions>(travel).StartTime -= seconds * 1000L;
        }

        [Fact]
        public void StartTravelTo_PaysTheIslandsRequirements_AndEndTravelReachesIt()
        {
            using (new World())
            {
                var travel = Logic.Get<RaftTravelModule>();
                var inventory = Logic.Get<PlayerInventoryModule>();
                // Three are added so the test can see the forest trip take one, leaving 2.
                inventory.Add("food_water", 3);
                var events = new List<string>();
                travel.onStateChanged += b => events.Add("travel " + b);
                travel.onIslandReached += s => events.Add("reached " + s);

                Assert.True(travel.StartTravelTo("region1_forest"));

                Assert.Equal(2, inventory.Count("food_water"));
                Assert.True(travel.GetIsTravel());
                Assert.Equal("region1_home", travel.GetFromTravel());
                Assert.Equal("region1_forest", travel.GetToTravel());
                Assert.Equal(600, travel.GetTotalTime());
                Assert.InRange(travel.GetTimeLeft(), 599, 600);
                Assert.Equal("ForestIsland", travel.CurrentSceneName());

                travel.EndTravel();

                Assert.False(travel.GetIsTravel());
                Assert.Equal("region1_forest", travel.GetFromTravel());
                // Starting the trip fires the state change with true. EndTravel fires it with
                // false, and only then fires the reached event.
                Assert.Equal(new[] { "travel True", "travel False", "reached region1_forest" }, events);
            }
        }

        [Fact]
        public void StartTravelTo_IsRefusedWhileTravelling_AndThrowsForAnUnknownIsland()
        {
            using (new World())
            {
                var travel = Logic.Get<RaftTravelModule>();
                // The trader trip starts with nothing added to the inventory. The second start
                // then returns false and leaves the trader as the target.
                travel.StartTravelTo("region1_trader");

                Assert.False(travel.StartTravelTo("region1_forest"));
                Assert.Equal("region1_trader", travel.GetToTravel());

                travel.EndTravel();
                // An island id with no entry throws ArgumentException instead of returning false.
                Assert.Throws<ArgumentException>(() => travel.StartTravelTo("region9_nowhere"));
            }
        }

        [Fact]
        public void ATripEnds_WhenItsTimeHasGone_AndResetTakesTheRaftHome()
        {
            using (new World())
            {
                var travel = Logic.Get<RaftTravelModule>();
                travel.StartTravelTo("region1_trader");
                // The trader trip lasts 720 s, so with 719 s gone less than a second is left:
                // between 1 and 1000 ms.
                Elapse(travel, 719);
                Assert.True(travel.GetIsTravel());
                Assert.InRange(travel.GetRemainedTravelTimeInMS(), 1, 1000);

                // Two more seconds pass the end of the trip. GetIsTravel reads false with no
                // EndTravel call, and both time reads stop at 0.
                Elapse(travel, 2);
                Assert.False(travel.GetIsTravel());
                Assert.Equal(0, travel.GetTimeLeft());
                Assert.Equal(0, travel.GetRemainedTravelTimeInMS());

                // Reset puts both ends of the trip back at home.
                travel.Reset();
                Assert.Equal("region1_home", travel.GetFromTravel());
                Assert.Equal("region1_home", travel.GetToTravel());
            }
        }

        [Fact]
        public void SetFastTravel_BeforeTheTrip_SpendsTheEnergyAndRunsNinetyTimesFaster()
        {
            using (new World())
            {
                var travel = Logic.Get<RaftTravelModule>();
                var energy = Logic.Get<EnergyModule>();

                // Fast travel is set before the trip starts. Once the trip is under way, 10 of the
                // 100 energy are gone, and the 720 s trip takes 720 / 90 = 8 s.
                travel.SetFastTravel(10);
                travel.StartTravelTo("region1_trader");

                Assert.Equal(90, energy.GetCurrentEnergy());
                Assert.True(travel.GetIsFastTravel());
                Assert.Equal(720 / 90, travel.GetTotalTime());
                Assert.InRange(travel.GetTimeLeft(), 7, 8);

                travel.EndTravel();
                Assert.False(travel.GetIsFastTravel());
            }
        }

        [Fact]
        public void SetFastTravel_WithTooLittleEnergy_ChangesNothing()
        {
            using (new World())
            {
                var travel = Logic.Get<RaftTravelModule>();
                var energy = Logic.Get<EnergyModule>();
                // Spending 95 leaves 5 energy, less than the 10 asked for, so the call leaves the
                // energy, the flag and the trip's 720 s unchanged.
                energy.SpendEnergy(95);
                travel.StartTravelTo("region1_trader");

                travel.SetFastTravel(10);

                Assert.Equal(5, energy.GetCurrentEnergy());
                Assert.False(travel.GetIsFastTravel());
                Assert.InRange(travel.GetTimeLeft(), 719, 720);
            }
        }

        [Fact]
        public void SetFastTravel_HalfwayThroughATrip_LeavesTheRestOfItNinetyTimesShorter()
        {
            using (new World())
            {
                var travel = Logic.Get<RaftTravelModule>();
                Logic.Get<PlayerInventoryModule>().Add("food_water", 1);
                travel.StartTravelTo("region1_forest");
                Elapse(travel, 300);

                travel.SetFastTravel(5);

                // 300 s of 600 remain; at 90 times the speed that is 3.3 s, not 300/90 s more than the fast trip's 6 s.
                Assert.True(travel.GetIsTravel());
                Assert.InRange(travel.GetTimeLeft(), 2, 3);
            }
        }

        [Fact]
        public void GetRoute_FindsARouteInEitherDirection()
        {
            using (new World())
            {
                var travel = Logic.Get<RaftTravelModule>();

                // The route between the forest and the rocks reads 480 in both directions. An
                // unknown end gives null rather than an exception.
                Assert.Equal(480, travel.GetRoute("region1_forest", "region1_rocks").Distance);
                Assert.Equal(480, travel.GetRoute("region1_rocks", "region1_forest").Distance);
                // TravelRoute is given only the target island; the trader's route needs 12 energy.
                Assert.Equal(12, travel.TravelRoute("region1_trader").EnergyNeeded);
                Assert.Null(travel.GetRoute("region1_forest", "region1_nowhere"));
            }
        }
    }
}
