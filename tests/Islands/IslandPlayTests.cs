/*
 * Plays islands end to end through simulated touches on the HUD controls, with positions checked
 * against the ground found by GameRig.Ground. The first test reaches ForestIsland from the home
 * scene, opens a chest's storage and walks onto the raft spawn to get the leave dialog. The second
 * equips a wooden spear and waits for a boar to wander. It then hunts the boar with the joystick
 * and a held Attack while watching for the Flee state, and finally loots the corpse and waits for
 * it to be removed.
 */
using System.Linq;
using ConcreteSharedLogic.src.Modules;
using Core.Character.AI;
using Core.Environments;
using Core.Interactions.Concrete;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using Tests.Controls;
using Tests.Interactions;
using Tests.TutorialFlow;
using UnityEngine;
using Xunit;

namespace Tests.Islands
{
    /// <summary>An island played from the loader's load, on its generated ground, by touches.</summary>
    public class IslandPlayTests
    {
        private static bool OnTheGround(Transform body)
        {
            // A body counts as grounded when its y is within 0.001 of the ground below it.
            return Mathf.Abs(GameRig.Ground(body.position).y - body.position.y) < 0.001f;
        }

        [Fact]
        public void OnTheForest_ReachedFromHome_ThePlayerWalksTheGroundToTheChestAndOpensIt_AndWalkingOntoTheRaftAsksToLeave()
        {
            using (new World())
            {
                // Home first: the HUD lives on, and the Interact button answers the player of the next scene.
                GameRig.CompleteTutorial();
                World.Load(SceneNames.HomeScene);
                World.Load("ForestIsland");
                var chest = Object.FindObjectOfType<IslandBox>().transform;

                Hands.WalkTo(chest.position, 2.5f);
                Assert.True(OnTheGround(Hands.Player));
                Hands.Look(chest.position + Vector3.up * 0.4f);
                Hands.Tap(Hands.Control("Interact"));
                var view = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
                Hands.Until(() => view.gameObject.activeSelf);
                Assert.Equal(InventoryViewContext.OtherStorage, view.CurrentContext);
                // The view opens in the OtherStorage context on the chest's own storage id.
                Assert.Equal(chest.GetComponent<BoxInteraction>().Id, view.GetOtherInventoryIndex());
                Hands.Tap(view.GetCloseBtnRect());

                Hands.WalkTo(GameObject.FindWithTag("RaftSpawn").transform.position, 1f);
                var dialog = SimpleUI.SimpleUI.Instance.Get<SimpleUI.YesNoDialog.YesNoDialog>();
                // The dialog must exist and be shown, and its title must match the localised
                // back_to_worldmap_title.
                Assert.True(dialog != null && dialog.gameObject.activeSelf);
                Assert.Equal(GameLocalization.Localize("back_to_worldmap_title"), WorldMap.Scene.Text(dialog.gameObject, "Panel/Title"));
            }
        }

        [Fact]
        public void AForestBoar_WandersOnTheGround_RunsOffWhenTheSpearHitsIt_AndTheSpearKillsIt()
        {
            using (new World())
            {
                GameRig.CompleteTutorial();
                var inventory = GameRig.Get<PlayerInventoryModule>();
                inventory.Add("weapon_spear_wood", 1);
                GameRig.Get<EquipmentModule>().EquipWeapon(0, inventory.GetIndexOf("weapon_spear_wood"));
                World.Load("ForestIsland");
                // The boar is the IslandMob nearest the player among those with a SafetyInput.
                var boar = Object.FindObjectsOfType<IslandMob>().Where(m => m.GetComponent<SafetyInput>() != null)
                    .OrderBy(m => Vector3.Distance(m.transform.position, Hands.Player.position)).First();
                var ai = boar.GetComponent<SafetyInput>();

                // Twenty seconds of waiting, then strolls (to a point drawn within 5 m, so one may be short) on the ground.
                var start = boar.transform.position;
                var walked = false;
                // Frames are stepped until the boar is 0.5 from where it started or 3000 frames
                // pass, noting whether it was ever in Walk.
                for (var frame = 0; frame < 3000 && Vector3.Distance(start, boar.transform.position) < 0.5f; frame++)
                {
                    World.Frames(1);
                    walked |= Mobs.MobRig.State<SafetyInput, SafetyInput.States>(ai) == SafetyInput.States.Walk;
                }

                Assert.True(walked);
                Assert.True(Vector3.Distance(start, boar.transform.position) >= 0.5f);
                Assert.True(OnTheGround(boar.transform));

                // The aim on, a thumb on the joystick towards the boar and a finger held on Attack.
                Hands.Tap(Hands.Control("Aiming"));
                var stick = Hud.Centre(Hands.Control("Joystick"));
                var attack = Hud.Centre(Hands.Control("Attack"));
                var fled = false;
                for (var frame = 0; frame < 3000 && boar.Health > 0; frame++)
                {
                    // The boar's position in the player's local frame gives the direction to
                    // steer.
                    var local = Hands.Player.InverseTransformPoint(boar.transform.position);
                    // Beyond 1.2 away, the thumb is pushed 80 pixels toward the boar. Closer than
                    // that, it rests on the stick's centre.
                    var push = local.magnitude > 1.2f ? new Vector2(local.x, local.z).normalized * 80 : Vector2.zero;
                    // Frame 0 starts both fingers. After that the stick finger moves, shifting one
                    // pixel on odd frames so the touch keeps changing even when push is zero,
                    // while the Attack finger stays held.
                    Input.SetTouches(frame == 0
                            ? new Touch { fingerId = 0, position = stick, phase = TouchPhase.Began }
                            : new Touch { fingerId = 0, position = stick + push + new Vector2(frame % 2, 0), phase = TouchPhase.Moved },
                        new Touch { fingerId = 1, position = attack, phase = frame == 0 ? TouchPhase.Began : TouchPhase.Stationary });
                    World.Frames(1);
                    // Flee only counts once the boar's health has fallen below 60.
                    fled |= boar.Health < 60f && Mobs.MobRig.State<SafetyInput, SafetyInput.States>(ai) == SafetyInput.States.Flee;
                }

                // All fingers are lifted before the looting steps.
                Input.SetTouches();
                Assert.True(fled);
                Assert.True(boar.IsDead);
                Assert.True(OnTheGround(boar.transform));

                // The corpse looted by Interact: its raw meat and leather all taken; emptied, it is gone 30 s later.
                Hands.Look(boar.transform.position + Vector3.up * 0.3f);
                Hands.Tap(Hands.Control("Interact"));
                var view = SimpleUI.SimpleUI.Instance.Get<InventoryView>();
                Assert.Equal(InventoryViewContext.OtherStorage, view.CurrentContext);
                Hands.Tap(view.GetTakeAllBtnRect());
                Hands.Tap(view.GetCloseBtnRect());
                // Each count's sign is 1 when at least one unit of that item was taken.
                Assert.Equal(new[] { 1, 1 }, new[] { "res_raw_meat", "res_leather" }.Select(id => System.Math.Sign(inventory.Count(id))));
                World.Frames(31 * 30);
                // Unity's overloaded == reports a destroyed object as null.
                Assert.True(boar == null);
            }
        }
    }
}
