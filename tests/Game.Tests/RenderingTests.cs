/*
 * Checks rendering components on fight objects, either after a run has finished or frame by frame
 * while it plays. Fight-based tests start a short fight with Play.Run and then inspect objects
 * reached through FightManager.I. The ColorMesh tests build a bare quad instead. EachFrame hooks a
 * check onto EngineLoop.onUpdate for the length of one run. Tests about destroyed meshes compare
 * with == null, because Unity's equality reports a destroyed object as null while the C# reference
 * itself still exists.
 */
using System;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Appearance;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Rendering;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The rendering helpers on the fight's objects, watched frame by frame.
    public class RenderingTests
    {
        /// <summary>
        /// Runs check on every engine update while run executes. The unsubscribe sits in finally,
        /// so a failing or throwing run cannot leave the check attached for later tests.
        /// </summary>
        private static void EachFrame(Action check, Action run)
        {
            EngineLoop.onUpdate += check;
            try
            {
                run();
            }
            finally
            {
                EngineLoop.onUpdate -= check;
            }
        }

        [Fact]
        public void BeastShadersAreSwitchedOnAndShadeTheScalesWhileTheBeastActs()
        {
            int actingFrames = 0;
            EachFrame(() =>
            {
                // FightManager.I can be null on frames before the fight exists, so the check
                // guards against it instead of throwing inside the update loop.
                Beast beast = FightManager.I == null ? null : FightManager.I.beast;
                // A frame counts only when the beast is not idle and every BeastShaders under it
                // is enabled. All over an empty set is true, so a beast with no BeastShaders would
                // also count here; the NotEmpty check on the scales below catches that case.
                if (beast != null && beast.state != Beast.State.Idle && beast.GetComponentsInChildren<BeastShaders>().All(shaders => shaders.enabled))
                {
                    actingFrames++;
                }
            }, () => Play.Run("end\nwait 6", maxSeconds: 20f));

            Assert.True(actingFrames > 0);
            BeastShaders[] scales = FightManager.I.beast.GetComponentsInChildren<BeastShaders>().Where(shaders => shaders.GetComponent<TileData>().type == TileType.Scale).ToArray();
            Assert.NotEmpty(scales);
            // Every scale tile's inner generator must have vertex colouring on once the run is
            // over.
            Assert.All(scales, shaders => Assert.True(shaders.innerGenerator.colorVertexes));
        }

        [Fact]
        public void AScaleThatGlowsKeepsGlowingOnceFadedIn()
        {
            Play.Run("wait 1", maxSeconds: 5f);
            // First throws if no tile has this name, so a changed beast layout fails here rather
            // than at the assert.
            Tile tile = FightManager.I.beast.GetComponentsInChildren<Tile>().First(t => t.name == "Scale -1,0");

            tile.Glow(Color.white, 0.2f);
            // Thirty frames of 1/60 s give half a second of simulated time after the glow starts.
            for (int i = 0; i < 30; i++) EngineLoop.RunFrame(1f / 60f);

            MaterialPropertyBlock block = new MaterialPropertyBlock();
            tile.GetComponent<BeastShaders>().innerRenderer.GetPropertyBlock(block);
            // The alpha is read back from the inner renderer's property block, and it must have
            // reached full 1.
            Assert.Equal(1f, block.GetFloat("Alpha"));
        }

        [Fact]
        public void ATileKeepsTheFirstMaterialsPropagatedToItAndAppliesThemAgain()
        {
            Play.Run("wait 1", maxSeconds: 5f);
            Tile tile = FightManager.I.beast.GetComponentsInChildren<Tile>().First(t => t.name == "Scale -1,0");
            BeastTileAppearance appearance = tile.gameObject.AddComponent<BeastTileAppearance>();
            BeastAppearanceData data = ScriptableObject.CreateInstance<BeastAppearanceData>();
            // Materials with a null shader are only distinct objects here, used for an identity
            // check with Assert.Same.
            Material first = new Material((Shader)null), second = new Material((Shader)null);

            appearance.OnPropagateMaterials(new BeastTileMaterials { innerMaterial = first }, data);
            appearance.OnPropagateMaterials(new BeastTileMaterials { innerMaterial = second }, data);
            appearance.ApplyMaterials();

            // The second propagation must not replace the first: ApplyMaterials puts the first
            // inner material back on the tile.
            Assert.Same(first, tile.innerTile.material);
        }

        [Fact]
        public void TheSparklesOfTheLastCoresPopsGoBackToTheirOwnPool()
        {
            Play.Run(Play.Script("sword"));

            PrefabPool pool = FightManager.I.effects.omnidirectionalTileSparklesPrefabPool;
            // Sparkle instances made from the pool's prefab still exist in the scene; the true
            // argument includes inactive objects. Yet the pool's GetAll must list none of them.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<ParticleEffect>(true), effect => effect.name.StartsWith(pool.prefab.name));
            Assert.Empty(pool.GetAll<ParticleEffect>());
        }

        [Fact]
        public void APooledFragmentShownAgainDestroysItsPreviousMesh()
        {
            Play.Run("wait 1", maxSeconds: 5f);
            ShatteredTileFragment fragment = FightManager.I.effects.shatteredTileFragmentPrefabPool.Spawn<ShatteredTileFragment>();
            Mesh first = new Mesh();

            fragment.Show(Vector3.zero, first, Vector3.zero);
            fragment.Show(Vector3.zero, new Mesh(), Vector3.zero);
            // The frame runs before the check because Unity's Object.Destroy takes effect only
            // after the current update.
            EngineLoop.RunFrame(1f / 60f);

            Assert.True(first == null);
        }

        [Fact]
        public void APooledAfterImageShownAgainDestroysItsPreviousMesh()
        {
            Play.Run("wait 1", maxSeconds: 5f);
            Tile tile = FightManager.I.beast.GetComponentsInChildren<Tile>().First(t => t.name == "Core");
            TileAfterImage afterImage = FightManager.I.effects.tileAfterImagePrefabPool.Spawn<TileAfterImage>();

            afterImage.Show(tile);
            // The mesh is captured from the first Show so the test can check that the second Show
            // disposed of it.
            Mesh first = afterImage.GetComponent<MeshFilter>().sharedMesh;
            afterImage.Show(tile);
            EngineLoop.RunFrame(1f / 60f);

            Assert.True(first == null);
        }

        // A unit quad (bottom left, top left, top right, bottom right) shaded by a ColorMesh with four corner colours.
        private static ColorMesh Quad()
        {
            GameObject go = new GameObject("Quad");
            // Vertex order is bottom left, top left, top right, bottom right, and the two
            // triangles 0-1-2 and 0-2-3 cover the square between them.
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh
            {
                vertices = new[] { new Vector3(-1f, -1f), new Vector3(-1f, 1f), new Vector3(1f, 1f), new Vector3(1f, -1f) },
                triangles = new[] { 0, 1, 2, 0, 2, 3 },
            };
            go.AddComponent<MeshRenderer>();
            ColorMesh colors = go.AddComponent<ColorMesh>();
            (colors.blColor, colors.tlColor, colors.trColor, colors.brColor) = (Color.red, Color.green, Color.blue, Color.black);
            // The corner colours are set before RebuildColors, so the first stream mesh already
            // carries them.
            colors.RebuildColors();
            return colors;
        }

        [Fact]
        public void AColorMeshGivesEachCornerItsOwnColour()
        {
            ColorMesh colors = Quad();

            // Colour index i belongs to vertex i: red at (-1, -1), green at (-1, 1), blue at (1,
            // 1) and black at (1, -1).
            Assert.Equal(new[] { Color.red, Color.green, Color.blue, Color.black }, colors.meshRenderer.additionalVertexStreams.colors);
        }

        [Fact]
        public void AColorMeshRebuiltDestroysItsPreviousStreamMesh()
        {
            ColorMesh colors = Quad();
            Mesh first = colors.meshRenderer.additionalVertexStreams;

            colors.RebuildColors();

            // No frame runs before this check, so the old stream mesh must already read as
            // destroyed right after the rebuild.
            Assert.True(first == null);
        }

        [Fact]
        public void AColorMeshDisabledMidFlashIsBackOnItsOwnColours()
        {
            ColorMesh colors = Quad();

            colors.Flash(Color.white, 1f);
            colors.gameObject.SetActive(false);

            // Deactivating the object partway through the one-second flash must leave the four
            // stored corner colours as Quad set them.
            Assert.Equal((Color.red, Color.green, Color.blue, Color.black), (colors.blColor, colors.tlColor, colors.trColor, colors.brColor));
        }

        [Fact]
        public void ASlashDrawsATrailThatFollowsItsPath()
        {
            int trailFrames = 0, strayFrames = 0;
            EachFrame(() =>
            {
                ProjectileTrail trail = FightManager.I == null || FightManager.I.avatar == null ? null : FightManager.I.avatar.GetComponentInChildren<ProjectileTrail>();
                // Frames with no trail, fewer than two drawn points or a finished path are skipped
                // and count neither way.
                if (trail == null || trail.line.positionCount < 2 || trail.projectile.movePath.isCompleted)
                {
                    return;
                }
                // Newest point first; the trail is drawn in Update, so the projectile may have taken a step since.
                var history = trail.projectile.movePath.history;
                // Line point i must equal history entry Count-1-lag-i. For example, with 10
                // history entries and 3 line points, lag 0 compares entries 9, 8 and 7, and lag 1
                // compares 8, 7 and 6. The index check rejects a lag that would run before the
                // start of the history.
                bool follows = new[] { 0, 1 }.Any(lag => Enumerable.Range(0, trail.line.positionCount)
                    .All(i => history.Count - 1 - lag - i >= 0 && history[history.Count - 1 - lag - i].position == (Vector2)trail.line.GetPosition(i)));
                if (follows) trailFrames++; else strayFrames++;
            }, () => Play.Run("ability 1\naim 0 0\nfire\nwait 2", maxSeconds: 12f));

            Assert.True(trailFrames > 0);
            // A single frame whose trail matches neither lag fails the test, so the trail must
            // follow the path on every drawn frame.
            Assert.Equal(0, strayFrames);
        }

        [Fact]
        public void TheAvatarsSquashAndStretchSettlesAfterASlash()
        {
            Play.Run("ability 1\naim 0 0\nfire\nwait 2", maxSeconds: 12f);

            // The stretch springs back to the rest scale (1, 1) instead of growing until it overflows.
            Vector3 scale = FightManager.I.avatar.view.root1.localScale;
            // The tolerance allows the spring's small leftover motion around 1.
            Assert.InRange(scale.x, 0.99f, 1.01f);
            Assert.InRange(scale.y, 0.99f, 1.01f);
        }
    }
}
