/*
 * Checks SharedLogicCore's module registry and state bytes. Get returns one instance per module
 * type, and UpdateSerializedState refreshes SerialisedState and SerializesHash. A core built from
 * those bytes holds the same data. An unknown type throws ModuleNotFoundException, and saving
 * records a module created only while another module was being created.
 */
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Exceptions;
using Xunit;

namespace Tests.Plumbing
{
    /// <summary>The core, its module registry and its state bytes.</summary>
    public class SharedLogicCoreTests
    {
        [Fact]
        public void Core_CreatesEachModuleOnce_FromTheSavedStateOrADefault()
        {
            using (new World())
            {
                var core = UnitySharedLogic.Instance.SharedLogic;
                var money = core.Get<MoneyModule>();
                Assert.Same(money, core.Get<MoneyModule>());
                money.AddMoney(25);
                core.UpdateSerializedState();
                // The hash is taken after the first update, so adding 1 coin and updating again
                // must change it.
                var hash = core.SerializesHash;

                var loaded = ConcreteSLCreater.CreateNewSharedLogic(core.SerialisedState);
                Assert.Equal(money.GetMoneyAmount(), loaded.Get<MoneyModule>().GetMoneyAmount());
                money.AddMoney(1);
                core.UpdateSerializedState();
                Assert.NotEqual(hash, core.SerializesHash);

                // string is no module type, so Get throws instead of returning null.
                Assert.Throws<ModuleNotFoundException>(() => core.Get(typeof(string)));
            }
        }

        [Fact]
        public void Saving_AModuleThatCreatesAnotherBeforeItIsSerialized_SavesBoth()
        {
            using (new World())
            {
                var core = ConcreteSLCreater.CreateNewSharedLogic();
                // Only IslandObjectsModule is asked for, yet RaftTravelModule's key must appear in
                // the saved dictionary.
                core.Get<IslandObjectsModule>();

                core.UpdateSerializedState();

                // The saved state is a dictionary from each module's type hash, as given by
                // HashMaps.TypeToHashMap, to that module's state bytes.
                var saved = SharedLogic.Serializer.Deserialize<System.Collections.Generic.Dictionary<int, byte[]>>(core.SerialisedState);
                Assert.True(saved.ContainsKey(core.HashMaps.TypeToHashMap[typeof(ConcreteSharedLogic.Modules.RaftTravelModule)]));
            }
        }
    }
}
