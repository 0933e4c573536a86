/*
 * Checks small visual and sound components: a Billboard matching the camera's orientation, and an
 * axe blow on a palm showing a pooled impact effect that turns off a second later. It also checks
 * ReverseNormals flipping a mesh and giving it to its MeshCollider, and SoundStorage playing its
 * clip on a one-shot AudioSource. Objects are made directly or through the GameRig and Fields
 * helpers. World.Frames steps frames so that per-frame behaviour can run.
 */
using System.Linq;
using ConcreteSharedLogic.src.Modules;
using Core.Character;
using Core.Sounds;
using Effects;
using GALMEZA;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Tests.Interactions;
using Tests.Interface;
using UnityEngine;
using Xunit;

namespace Tests.Vfx
{
    public class EffectsTests
    {
        // A billboard turns to the camera's rotation every frame.
        [Fact]
        public void Billboard_TurnsToFaceTheCamera()
        {
            using (new World())
            {
                var camera = new GameObject("Camera", typeof(Camera));
                // The tag lets Camera.main find this camera.
                camera.tag = "MainCamera";
                camera.transform.rotation = Quaternion.Euler(30f, 45f, 0f);
                var label = new GameObject("label", typeof(Billboard));
                label.transform.position = new Vector3(5f, 1f, 5f);

                // One frame gives the billboard its update before the check.
                World.Frames(1);
                AssertFacing(camera.transform, label.transform);

                // A second rotation shows the billboard keeps following, not just set once.
                camera.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
                World.Frames(1);
                AssertFacing(camera.transform, label.transform);
            }
        }

        private static void AssertFacing(Transform camera, Transform label)
        {
            // Matching forward and up within 0.001 fixes the whole rotation.
            Assert.True(Vector3.Distance(camera.forward, label.forward) < 0.001f);
            Assert.True(Vector3.Distance(camera.up, label.up) < 0.001f);
        }

        // The axe's blow on a palm shows the palm's impact effect where it hit, back in its pool a second later.
        [Fact]
        public void AnImpact_ShowsItsEffectWhereItHit_AndPoolsItAgainASecondLater()
        {
            using (new World())
            {
                // Player at z = −10 and the palm at z = −8.5 put the tree 1.5 units in front.
                var player = GameRig.AtHome(new Vector3(0f, 0f, -10f));
                var inventory = GameRig.Get<PlayerInventoryModule>();
                inventory.Add("tool_axe_stone", 1);
                GameRig.Get<EquipmentModule>().EquipWeapon(0, inventory.GetIndexOf("tool_axe_stone"));
                Object.Instantiate(Resources.Load<GameObject>("IslandObjects/tree_palm"), new Vector3(0f, 0f, -8.5f), Quaternion.identity);
                // 15 frames let the equip and the new palm settle before the attack.
                World.Frames(15);

                // Starts the attack as if the input were pressed; 20 frames let the blow land.
                player.GetComponent<CharacterAttacker>().SetUseInputs();
                World.Frames(20);
                // Exactly one pooled effect must exist, the palm's hit effect.
                var effect = Object.FindObjectsOfType<EffectPoolObject>().Single();
                Assert.Equal("TreeHit(Clone)", effect.name);
                Assert.True(effect.gameObject.activeSelf);
                // At the height of the head the blow starts from.
                Assert.True(Vector3.Distance(new Vector3(0f, 1.6f, -8.9f), effect.transform.position) < 0.001f);

                // 30 more frames, one second at a thirtieth of a second each.
                World.Frames(30);
                Assert.False(effect.gameObject.activeSelf);
            }
        }

        // The mesh is turned inside out and given to the collider.
        [Fact]
        public void ReverseNormals_FlipsTheNormalsAndTheWinding_AndGivesTheMeshToTheCollider()
        {
            using (new World())
            {
                // One triangle, all normals up, so the flip is easy to read.
                var mesh = new Mesh
                {
                    vertices = new[] { Vector3.zero, Vector3.right, Vector3.forward },
                    normals = new[] { Vector3.up, Vector3.up, Vector3.up },
                    triangles = new[] { 0, 1, 2 }
                };
                var sphere = new GameObject("sky");
                // Kept inactive while components are added, so ReverseNormals starts only once the
                // filter and collider exist.
                sphere.SetActive(false);
                sphere.AddComponent<MeshFilter>().mesh = mesh;
                var collider = sphere.AddComponent<MeshCollider>();
                sphere.AddComponent<ReverseNormals>();
                sphere.SetActive(true);

                var reversed = sphere.GetComponent<MeshFilter>().mesh;
                Assert.All(reversed.normals, n => Assert.Equal(Vector3.down, n));
                // The first two indices are swapped: 0,1,2 becomes 1,0,2.
                Assert.Equal(new[] { 1, 0, 2 }, reversed.GetTriangles(0));
                // The collider must hold the same reversed mesh instance, not the original.
                Assert.Same(reversed, collider.sharedMesh);
            }
        }

        // A stored sound plays its clip where it is asked to, in 3D unless stereo, and a one-shot goes away.
        [Theory]
        [InlineData(false, 1f)]
        [InlineData(true, 0f)]
        public void SoundStorage_PlaysItsClipAtThePosition_AndTheOneShotGoesAway(bool stereo, float spatialBlend)
        {
            using (new World())
            {
                var clip = Resources.Load<AudioClip>("Sounds/chop");
                // Fields.Add is given the field names _audioClip and _isStereo with their values;
                // the storage is then used through ISoundable.
                Core.Pooling.ISoundable storage = Fields.Add<SoundStorage>("storage", "_audioClip", clip, "_isStereo", stereo);
                storage.PlaySound(new Vector3(1f, 2f, 3f));

                var source = Object.FindObjectsOfType<AudioSource>().Single();
                Assert.Same(clip, source.clip);
                Assert.Equal(new Vector3(1f, 2f, 3f), source.transform.position);
                // 1 for 3D sound, 0 when stereo, as in the InlineData pairs.
                Assert.Equal(spatialBlend, source.spatialBlend);
                Assert.False(source.loop);

                World.Frames(1);
                // After one frame, no AudioSource remains.
                Assert.Empty(Object.FindObjectsOfType<AudioSource>());
            }
        }
    }
}
