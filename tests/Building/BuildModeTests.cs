/*
 * Tests build mode on a Site: the build button opening and closing it and saving the pieces, the
 * distance checks, which open panel sets the interaction type, where the ghost stands, the Grid's
 * cell maths, the PrePlacing colours, how stability holds pieces or brings them down, the save
 * round trip, and a new piece's blend-in effect. Most tests click the build button, step a frame
 * or two, then read components and the shared logic's BuildModule. Notice reads the text of the
 * first notification view of a type and is also used by BuildEditTests.
 */
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using Core.Building;
using Core.Character;
using Core.Interactions;
using SimpleUI;
using SimpleUI.Craft.CraftNotifications;
using Tests.Controls;
using Tests.TutorialFlow;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Building
{
    public class BuildModeTests
    {
        /// <summary>
        /// First throws when no view of that type exists, so a missing notice fails the test here.
        /// </summary>
        internal static string Notice(NotifType type)
        {
            return Object.FindObjectsOfType<NotificationView>().First(v => v.NotifType == type)
                .GetComponentInChildren<TMPro.TextMeshProUGUI>().text;
        }

        [Fact]
        public void BuildButton_AtTheSite_OpensBuildMode_AndAgainClosesItAndSavesThePieces()
        {
            using (new World())
            {
                // Only the Site's position differs from the test where the build button is pressed
                // far from the site.
                var site = new Site(new Vector3(2, 0, 2));
                var builds = site.Child("Builds").GetComponent<BuildManager>();

                site.ClickBuildButton();
                World.Frames(1);
                Assert.Equal(BuildingUIState.Show, site.Shower.GetBuildingUIState());
                Assert.True(builds.enabled);
                // While build mode is open there is one PreBuilding ghost under Builds; closing
                // removes it.
                Assert.Single(builds.GetComponentsInChildren<PreBuilding>());
                Assert.Equal(MoveStyle.Walk, site.Player.GetComponent<MoveStyleManager>().GetMoveStyle());

                site.ClickBuildButton();
                World.Frames(1);
                Assert.Equal(BuildingUIState.Hide, site.Shower.GetBuildingUIState());
                Assert.False(builds.enabled);
                Assert.Empty(builds.GetComponentsInChildren<PreBuilding>());
                var saved = UnitySharedLogic.Instance.SharedLogic.Get<BuildModule>().GetContainers();
                // Closing saves both site pieces, 1 and 2; piece 2, the wall, is held by piece 1,
                // with stability 50, local height 1 and level 1.
                Assert.Equal(new[] { 1, 2 }, saved.Select(c => c.BuildID).OrderBy(i => i));
                var wall = saved.Single(c => c.BuildID == 2);
                Assert.Equal(1, wall.BuildParentID);
                Assert.Equal(50f, wall.Stability);
                Assert.Equal(1f, wall.LocalPositionY);
                Assert.Equal(1, wall.Level);
            }
        }

        [Fact]
        public void PreFoundationMeshes_AreShownInBuildModeOnly()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var mesh = GameObject.FindWithTag("AnchorFound").GetComponentInChildren<MeshRenderer>();
                // No frame passes between the clicks and these checks, so each click switches the
                // pre-foundation mesh at once.
                Assert.False(mesh.enabled);

                site.ClickBuildButton();
                Assert.True(mesh.enabled);

                site.ClickBuildButton();
                Assert.False(mesh.enabled);
            }
        }

        [Fact]
        public void BuildButton_FarFromTheSite_ShowsTheWayThereInstead()
        {
            using (new World())
            {
                // At 30 along z the site is too far: build mode stays hidden, a WayNotifier
                // appears and the big notice points the way.
                var site = new Site(new Vector3(0, 0, 30));

                site.ClickBuildButton();
                World.Frames(1);

                Assert.Equal(BuildingUIState.Hide, site.Shower.GetBuildingUIState());
                Assert.NotNull(Object.FindObjectOfType<WayNotifier>());
                Assert.Equal(GameLocalization.Localize("goto_buildingSite"), Notice(NotifType.Big));
            }
        }

        [Fact]
        public void WalkingAwayFromTheSite_ClosesBuildMode()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                site.ClickBuildButton();
                World.Frames(1);

                // Moving the player 26 units along x closes build mode within one frame.
                site.Player.transform.position = new Vector3(26, 0, 0);
                World.Frames(1);

                Assert.Equal(BuildingUIState.Hide, site.Shower.GetBuildingUIState());
                Assert.False(site.Child("Builds").GetComponent<BuildManager>().enabled);
            }
        }

        /// <summary>
        /// Each panel, active alone, sets the private _interactionType of the player's
        /// InteractionDetector, read here by reflection.
        /// </summary>
        [Theory]
        [InlineData("Builds", InteractionType.Default)]
        [InlineData("Upgrades", InteractionType.Upgrade)]
        [InlineData("Removals", InteractionType.Destroy)]
        public void InBuildMode_TheOpenPanelChoosesWhatTheInteractButtonDoes(string panel, InteractionType expected)
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                site.ClickBuildButton();
                // Builds and Furnitures are switched off first so the chosen panel is the only one
                // active.
                site.Child("Builds").SetActive(false);
                site.Child("Furnitures").SetActive(false);
                site.Child(panel).SetActive(true);
                World.Frames(1);

                var detector = site.Player.GetComponent<InteractionDetector>();
                var type = typeof(InteractionDetector).GetField("_interactionType",
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                Assert.Equal(expected, type.GetValue(detector));
            }
        }

        [Fact]
        public void Ghost_WithNothingInSight_FloatsThirtyMetresBeforeTheCamera()
        {
            using (new World())
            {
                // Here the ghost has nothing to snap to, so it floats 30 units along the camera's
                // forward axis with zero stability.
                var site = new Site(new Vector3(-20, 0, 0));
                site.ClickBuildButton();
                var ghost = site.Child("Builds").GetComponentInChildren<PreBuilding>();

                World.Frames(1);

                var camera = Camera.main.transform;
                Assert.InRange(Vector3.Distance(camera.position + camera.forward * 30, ghost.transform.position), 0f, 0.001f);
                Assert.Equal(0f, ghost.GetComponent<Stability>().GetStability());
            }
        }

        [Fact]
        public void Build_WithAnAnchorInSight_PlacesTheNextLevelBesideIt_HeldByTheAnchorsPiece()
        {
            using (new World())
            {
                var site = new Site(new Vector3(0, 0, -5));
                // With this view the ghost snaps to (0, 0, -2), beside an anchor, with 50
                // stability; after tapping Build the placed piece keeps that position and
                // stability under BuildID 3 in the foundation.
                Hands.Look(new Vector3(0, 0, -1));
                site.ClickBuildButton();
                World.Frames(2);
                var ghost = site.Child("Builds").GetComponentInChildren<PreBuilding>();
                // The message prints the actual position when the check fails.
                Assert.True(ghost.transform.position == new Vector3(0, 0, -2), ghost.transform.position.ToString());
                Assert.Equal(50f, ghost.GetComponent<Stability>().GetStability());

                Hud.Tap("Build");
                World.Frames(2);

                var placed = site.Foundation.GetComponentsInChildren<Stability>().Single(s => s.GetBuildID() == 3);
                Assert.True(placed.transform.position == new Vector3(0, 0, -2), placed.transform.position.ToString());
                Assert.Equal(50f, placed.GetStability());
            }
        }

        /// <summary>
        /// Cells are 2 wide from the origin, so each index is the coordinate divided by 2, floored:
        /// 2.9 gives 1, -0.1 gives -1, -2 gives -1, 1.99 gives 0 and 4 gives 2; a cell's centre is
        /// index * 2 + 1, so index -1 has its centre at -1.
        /// </summary>
        [Theory]
        [InlineData(0.5f, 0.5f, 0.5f, 0, 0, 0)]
        [InlineData(2.9f, 0.1f, -0.1f, 1, 0, -1)]
        [InlineData(-2f, 1.99f, 4f, -1, 0, 2)]
        public void Grid_MapsAPointToItsCell_AndTheCellToItsCentre(float x, float y, float z, int ix, int iy, int iz)
        {
            var grid = new Core.Building.Grid { CellSizeX = 2, CellSizeY = 2, CellSizeZ = 2, StartPoint = new Vector3(0, 0, 0) };

            Assert.Equal(new Vector3Int(ix, iy, iz), grid.GetIdx(new Vector3(x, y, z)));
            Assert.Equal(new Vector3(ix * 2 + 1, iy * 2 + 1, iz * 2 + 1), grid.GetWorldPositionFrom(new Vector3(x, y, z)));
        }

        [Fact]
        public void PlacingPrototype_WithNothingInSight_FloatsBeforeTheCamera_AndShowsTheZeroStabilityColour()
        {
            using (new World())
            {
                // A main camera at the origin, pitched 20 degrees down and turned 90 degrees about
                // y.
                new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
                Camera.main.transform.eulerAngles = new Vector3(20, 90, 0);
                // PrePlaceColor shows Red for stability 0 to 10 and Green for 90 to 100.
                var ghost = Hud.Build("""
                    { "name": "Ghost", "components": [ { "type": "Core.Building.PrePlacing", "fields": { "_place": {} } },
                      { "type": "Core.Building.PrePlaceColor", "fields": { "_colorUnits": [
                        { "_colorObject": { "ref": "Red" }, "_minStability": 0, "_maxStability": 10 },
                        { "_colorObject": { "ref": "Green" }, "_minStability": 90, "_maxStability": 100 } ] } } ],
                      "children": [ { "name": "Red" }, { "name": "Green" } ] }
                    """);

                World.Frames(2);

                // With the camera at the origin, the ghost is expected 30 units along its forward
                // axis; only x and y are compared.
                var expected = Camera.main.transform.forward * 30;
                Assert.Equal(expected.x, ghost.transform.position.x, 3);
                Assert.Equal(expected.y, ghost.transform.position.y, 3);
                // The ghost takes the camera's yaw of 90 degrees but not its pitch.
                Assert.Equal(90f, ghost.transform.eulerAngles.y, 2);
                Assert.Equal(0f, ghost.transform.eulerAngles.x, 2);
                // Zero stability shows Red, the first child, and hides Green.
                Assert.True(ghost.transform.GetChild(0).gameObject.activeSelf);
                Assert.False(ghost.transform.GetChild(1).gameObject.activeSelf);
            }
        }

        [Fact]
        public void ImmortalPiece_HasFullStability_OnItsOwnParent()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var foundation = site.Foundation.GetComponent<Stability>();

                // The immortal foundation ends at 100 stability and stays under the raft, as both
                // its parent fields show.
                foundation.CalculateStability(true);
                World.Frames(1);

                Assert.Equal(100f, foundation.GetStability());
                Assert.Equal(site.Raft.transform, foundation.GetParent());
                Assert.Equal(site.Raft.transform, site.Foundation.parent);
            }
        }

        [Fact]
        public void PieceWithNothingHoldingIt_FallsAndLeavesDebris()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var floor = site.Floor().GetComponent<Stability>();
                // At 10 along z nothing holds the floor, so after the check and a frame it is
                // destroyed and leaves one active Debris object where it stood.
                floor.transform.position = new Vector3(0, 0, 10);

                floor.CalculateStability(true);
                World.Frames(1);

                Assert.True(floor == null);
                var debris = GameObject.FindGameObjectsWithTag("Debris").Single(d => d.activeInHierarchy);
                Assert.Equal(new Vector3(0, 0, 10), debris.transform.position);
            }
        }

        [Fact]
        public void RemovingAPiece_DetachesIt_AndBringsDownWhatItHeld()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var wall = site.Wall.gameObject;
                var foundation = site.Foundation;

                // Removing the foundation detaches it, leaving no parent and zero stability, and
                // destroys the wall it held.
                foundation.GetComponent<Stability>().Remove();
                World.Frames(1);

                Assert.True(wall == null);
                Assert.Null(foundation.parent);
                Assert.Equal(0f, foundation.GetComponent<Stability>().GetStability());
            }
        }

        [Fact]
        public void Building_CalcStability_KeepsTheImmortalFoundation_AndTheWallItHolds()
        {
            using (new World())
            {
                var site = new Site(Vector3.zero);
                var wall = site.Wall.gameObject;

                // Recalculating the whole building keeps the wall under the foundation at 50 and
                // the foundation at 100.
                site.Raft.GetComponent<Core.Building.Building>().CalcStability();
                World.Frames(1);

                Assert.Same(site.Foundation, wall.transform.parent);
                Assert.Equal(50f, wall.GetComponent<Stability>().GetStability());
                Assert.Equal(100f, site.Foundation.GetComponent<Stability>().GetStability());
            }
        }

        [Fact]
        public void BuildModule_KeepsThePiecesInTheSave_AndResetEmptiesIt()
        {
            using (new World())
            {
                new Site(Vector3.zero);
                // The pieces are saved, the state serialised, and a new shared logic built from
                // it; that logic must hold pieces 1 and 2 until Reset empties it.
                BuildManager.SaveBuilds();
                var saved = UnitySharedLogic.Instance.SharedLogic;
                saved.UpdateSerializedState();

                var loaded = ConcreteSharedLogic.ConcreteSLCreater.CreateNewSharedLogic(saved.SerialisedState);
                var module = loaded.Get<BuildModule>();
                Assert.Equal(new[] { 1, 2 }, module.GetContainers().Select(c => c.BuildID).OrderBy(i => i));

                module.Reset();
                Assert.Empty(module.GetContainers());
            }
        }

        [Fact]
        public void NewPiece_BlendsIn_ThenHidesItsBlendMesh_AndGetsATinyTilt()
        {
            using (new World())
            {
                // Blend carries a MeshRenderer and a PretyBuilder; Plank carries a SimpleRotator.
                var piece = Hud.Build("""
                    { "name": "Piece", "children": [
                      { "name": "Blend", "components": [ { "type": "UnityEngine.MeshRenderer" }, { "type": "Core.Building.PretyBuilder" } ] },
                      { "name": "Plank", "components": [ { "type": "Core.Building.SimpleRotator" } ] } ] }
                    """);
                var blend = piece.transform.GetChild(0).gameObject;
                World.Frames(1);
                var material = blend.GetComponent<MeshRenderer>().material;
                // After one frame the blend has started, between 0.01 and 0.2; after 40 more it
                // reaches 1 and the Blend object is switched off.
                Assert.InRange(material.GetFloat("_preBuildBlend"), 0.01f, 0.2f);

                World.Frames(40);

                Assert.False(blend.activeSelf);
                Assert.Equal(1f, material.GetFloat("_preBuildBlend"));
                var tilt = piece.transform.GetChild(1).localEulerAngles;
                foreach (var angle in new[] { tilt.x, tilt.y, tilt.z })
                {
                    // DeltaAngle turns an angle such as 359.95 into -0.05, so tilts on either side
                    // of zero count within 0.1 degrees.
                    Assert.InRange(Mathf.DeltaAngle(0, angle), -0.1f, 0.1f);
                }
            }
        }
    }
}
