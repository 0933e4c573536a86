/*
 * Exercises the developer tools: the debug storage and workshops of a new save, the [ContextMenu]
 * actions on several components, the pirate generator and the generator of shared-command code.
 * Context-menu actions are reached through reflection in the Menu helper. The code-generation test
 * needs no World and checks the generated text against the method codes kept in
 * ConcreteSLCreater.ConcretHashMaps.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using ConcreteSharedLogic;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core.Stats;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Tests.DebugTools
{
    public class DebugTests
    {
        /// <summary>What the editor does for a [ContextMenu] entry: calls the method of that menu name.</summary>
        private static void Menu(Component component, string name)
        {
            // Searches public and non-public instance methods; Single throws when no method, or
            // more than one, carries that menu name, and Invoke passes no arguments, so the method
            // must take none.
            component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(m => m.GetCustomAttribute<ContextMenu>()?.menuItem == name)
                .Invoke(component, null);
        }

        // Every new save gets a debug box of 15 slots, a campfire and a sawmill.
        [Fact]
        public void NewSave_HoldsTheDebugStorageAndWorkshops()
        {
            using (new World())
            {
                // A fresh shared logic rather than the running instance, so the check covers what
                // creating a save puts in it.
                var logic = ConcreteSLCreater.CreateNewSharedLogic();
                var info = logic.Get<DebugModule>().GetInfo();

                Assert.Equal(15, logic.Get<StoragesModule>().GetAllElements(info.DebugBoxId).Count);
                Assert.Equal("furniture_campfire", logic.Get<FabriquesModule>().GetConcreteFabriqueinfo(info.DebugOvenId).FactoryId);
                Assert.Equal("furniture_sawmill", logic.Get<FabriquesModule>().GetConcreteFabriqueinfo(info.DebugFactorieId).FactoryId);
            }
        }

        // The developers' context-menu actions.
        [Fact]
        public void ContextMenus_SaveGiveExperienceSpendEnergyAndDamage()
        {
            using (new World())
            {
                var logic = UnitySharedLogic.Instance.SharedLogic;
                // Save must write save.bin under Application.persistentDataPath.
                Menu(UnitySharedLogic.Instance, "Save");
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "save.bin")));

                // The character prefab is instantiated and activated so its SharedLogicXP and
                // SharedLogicPlayerStats components can be used; experience is read before and
                // after to check a rise of exactly 1000.
                var player = Object.Instantiate(Resources.Load<GameObject>("Player/Character"));
                player.SetActive(true);
                var xp = logic.Get<ExperienceModule>().GetXP();
                Menu(player.GetComponent<SharedLogicXP>(), "Give 1000 exp");
                Assert.Equal(xp + 1000, logic.Get<ExperienceModule>().GetXP());

                // The energy manager gets one frame before its menu is used; the action takes 10
                // energy.
                var energyManager = new GameObject("energy", typeof(EnergyManager)).GetComponent<EnergyManager>();
                World.Frames(1);
                var energy = logic.Get<EnergyModule>().GetCurrentEnergy();
                Menu(energyManager, "Spend Energy");
                Assert.Equal(energy - 10, logic.Get<EnergyModule>().GetCurrentEnergy());

                // Die50 leaves health at exactly 50.
                Menu(player.GetComponent<SharedLogicPlayerStats>(), "Die50");
                Assert.Equal(50f, logic.Get<PlayerStatsModule>().GetHealth());
            }
        }

        // A pirate assembled on an empty object from its generator's settings.
        [Fact]
        public void PirateGenerator_AddsAndConfiguresThePiratesParts()
        {
            using (new World())
            {
                var pirate = new GameObject("pirate", typeof(PirateGenerator));
                // Generate is called on an object holding only the generator, so every component
                // checked afterwards comes from that call.
                Menu(pirate.GetComponent<PirateGenerator>(), "Generate");

                var controller = pirate.GetComponent<CharacterController>();
                Assert.Equal(new Vector3(0f, 1.08f, 0f), controller.center);
                Assert.Equal(0.6f, controller.radius);
                var agent = pirate.GetComponent<NavMeshAgent>();
                Assert.True(agent.enabled);
                Assert.Equal(2f, agent.speed);
                Assert.Equal(0.05f, agent.stoppingDistance);
                Assert.NotNull(pirate.GetComponent<Core.Character.AI.HumanoidInput>());
                Assert.NotNull(pirate.GetComponent<Core.Character.DieController>());
                Assert.NotNull(pirate.GetComponent<Core.Environments.IslandMob>());
                Assert.NotNull(pirate.GetComponent<global::Effects.ImpactEffect>());
            }
        }

        // The command wrappers written for each module: one method and one code per command.
        [Fact]
        public void GenerateCodeForSharedCommands_WritesAWrapperPerCommandWithItsCode()
        {
            // The result maps each module name to its generated source; the expected SpendEnergy
            // code is read from the same hash maps, so the test does not fix its value.
            var code = new ConcreteSLCreater().GenerateCodeForSharedCommands();
            var energy = code["EnergyModule"];
            var hashMaps = ConcreteSLCreater.ConcretHashMaps;
            var spend = hashMaps.TypeToMethodCode[typeof(EnergyModule)]
                .Single(c => hashMaps.MethodCodeToMethdoInfo[c].Name == "SpendEnergy");

            Assert.Contains("public static class EnergyModuleCommands", energy);
            Assert.Contains("public const ushort SpendEnergyCode = " + spend + ";", energy);
            Assert.Contains("public static CommandData SpendEnergy(global::System.Int32 energy)", energy);
            Assert.Contains("Params = Serializer.Serialize(new object[] { energy })", energy);
            // There is one generated entry for each module that has method codes.
            Assert.Equal(hashMaps.TypeToMethodCode.Count, code.Count);
        }
    }
}
