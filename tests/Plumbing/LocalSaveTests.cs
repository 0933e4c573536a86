/*
 * Checks two save paths of UnitySharedLogic. Pausing writes save.bin under the World's data path,
 * and CreateNewSharedLogic can rebuild the game from it. A tampered protected count makes reading
 * it throw, turns off saving and opens the cheater dialog.
 */
using System;
using System.IO;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.YesNoDialog;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Plumbing
{
    /// <summary>Saving beyond the boot round trip: saving on pause and the cheat dialog.</summary>
    public class LocalSaveTests
    {
        [Fact]
        public void PausingTheApp_WritesTheSave()
        {
            using (var world = new World())
            {
                UnitySharedLogic.Instance.SharedLogic.Get<PlayerInventoryModule>().Add("res_wood", 5);

                Engine.Pause(true);

                // The save is read back with the same builder the game uses, so the 5 wood must
                // survive a full round trip.
                var saved = ConcreteSLCreater.CreateNewSharedLogic(File.ReadAllBytes(Path.Combine(world.DataPath, "save.bin")));
                Assert.Equal(5, saved.Get<StoragesModule>().Count(PlayerInventoryModule.PlayerInventoryId, "res_wood"));
            }
        }

        [Fact]
        public void TamperedNumber_ShowsTheCheaterDialog_AndForbidsSaving()
        {
            using (new World())
            {
                var unitySharedLogic = UnitySharedLogic.Instance;
                World.Frames(1);
                var inventory = unitySharedLogic.SharedLogic.Get<PlayerInventoryModule>();
                inventory.Add("res_wood", 5);
                var stack = inventory.GetPocketElements()[0];
                // XOR with a nonzero mask changes one byte of the stack's encrypted count: the
                // byte named first in its Order.
                stack.SafeCount.Crypto.Data[stack.SafeCount.Crypto.Order[0]] ^= 0x7f;

                Assert.Throws<Exception>(() => stack.Count);

                // The failed read alone forbids saving and opens the YesNoDialog, with no further
                // frame.
                Assert.False(unitySharedLogic.CanSave);
                var dialog = SimpleUI.SimpleUI.Instance.Get<YesNoDialog>();
                Assert.True(dialog.gameObject.activeSelf);
                Assert.Contains(dialog.GetComponentsInChildren<TextMeshProUGUI>(), t => t.text == GameLocalization.Localize("cheater_title"));
            }
        }
    }
}
