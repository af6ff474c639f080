/*
 * Builds scale patterns through PatternPreview and checks the scale shapes they make against their
 * outlines, then checks a played fight where a broken tile loses its collider. CheckShapes does
 * the shared checks. Each shape must reach the generator's minimum area and lie inside the hard
 * outline, its inner outline must be smaller and inside it, and its outer outline larger and
 * around it. The preview must also have one child per shape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Beasts.ScalePattern;
using BeastBreaker.Beasts.Tiles;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PatternTests
    {
        [Theory]
        [InlineData("Single")]
        [InlineData("Grid")]
        [InlineData("Hex")]
        [InlineData("Circles")]
        [InlineData("PenroseP3")]
        public void ShowPreviewMakesScalesInsideTheHardOutlineAndAboveTheMinimumArea(string pattern)
        {
            var output = new StringWriter();

            // A nonzero code fails the test, and the captured output becomes the failure message.
            int code = PatternPreview.Run(new Options { pattern = pattern }, output);

            Assert.True(code == 0, output.ToString());
            // Single() fails if Run left no generator, or more than one, in the scene.
            ScalePatternGenerator generator = UnityEngine.Object.FindObjectsOfType<ScalePatternGenerator>().Single();
            CheckShapes(generator, output.ToString());
        }

        // The outlines as a designer may draw them, clockwise: the expansions must still grow outward and shrink inward.
        [Theory]
        [InlineData("Grid")]
        [InlineData("Hex")]
        public void ClockwiseOutlinesGiveTheSameScales(string pattern)
        {
            // The world is reset and the engine loop installed by hand, since PatternPreview.Run
            // is not called here.
            EngineLoop.ResetWorld();
            EngineLoop.Install();
            ScalePatternGenerator generator = PatternPreview.Build(pattern);
            // Reversing the point order only flips the winding, so the same scales must come out.
            // Both outlines are reversed so they keep matching.
            generator.softOutline.points = generator.softOutline.points.Reverse().ToArray();
            generator.hardOutline.points = generator.hardOutline.points.Reverse().ToArray();

            PatternPreview.ShowPreview(generator);

            // With no captured output here, the pattern name serves as the failure context.
            CheckShapes(generator, pattern);
        }

        [Fact]
        public void AGridNotAlignedToTheCornerCentresItsFirstCellOnTheOrigin()
        {
            EngineLoop.ResetWorld();
            EngineLoop.Install();
            ScalePatternGenerator generator = PatternPreview.Build("Grid");
            generator.gridAlignToCorner = false;

            // Corners 0 and 2 of the first cell are taken as opposite corners. For a unit square
            // (0,0),(1,0),(1,1),(0,1) their midpoint is its centre (0.5,0.5).
            List<Vector2> first = new ScalePattern_Grid().GenerateOutlines(generator)[0];

            Assert.True(Vector2.Distance(generator.origin, (first[0] + first[2]) / 2) < 0.01f);
        }

        private static void CheckShapes(ScalePatternGenerator generator, string context)
        {
            var hard = new List<Vector2>(generator.hardOutline.points);
            // The shapes are read by field name and cast, as the test reads them without a public
            // accessor.
            var shapes = (List<ScaleShape>)generator.Get("shapes");
            Assert.NotEmpty(shapes);
            foreach (ScaleShape shape in shapes)
            {
                float area = VoHelp2D.GetArea(shape.baseOutline);
                Assert.True(area >= generator.minArea, $"area {area}\n{context}");
                Assert.True(PatternPreview.IsInside(shape.baseOutline, hard), context);
                Assert.True(VoHelp2D.GetArea(shape.innerOutline) < area, context);
                Assert.True(VoHelp2D.GetArea(shape.outerOutline) > area, context);
                Assert.True(PatternPreview.IsInside(shape.innerOutline, shape.baseOutline), context);
                Assert.True(PatternPreview.IsInside(shape.baseOutline, shape.outerOutline), context);
            }

            // One object per scale, with the outer outline as its collider and the two meshes.
            Transform preview = generator.generatedPreview.transform;
            // Children are compared to shapes by index, so they must come in the same order.
            Assert.Equal(shapes.Count, preview.childCount);
            for (int i = 0; i < shapes.Count; i++)
            {
                Transform scale = preview.GetChild(i);
                Vector2[] path = scale.GetComponent<PolygonCollider2D>().points;
                // Areas rather than points are compared, with a tolerance of 0.5.
                Assert.Equal(VoHelp2D.GetArea(shapes[i].outerOutline), VoHelp2D.GetArea(path), 0.5);
                Assert.Equal(2, scale.GetComponentsInChildren<MeshGenerator>().Length);
            }
        }

        [Fact]
        public void DyingTileTurnsItsColliderOff()
        {
            var (result, log) = Play.Run("ability 1\naim 0 0\nfire\nwait 2", maxSeconds: 12f);

            Assert.Contains("Scale -1,0: health 1 -> 0", log);
            Assert.Null(result.scene);
            // Only the beast in the scene: its prefab (inactive) has tiles of the same names.
            Tile[] tiles = UnityEngine.Object.FindObjectsOfType<Tile>();
            Tile dead = tiles.Single(t => t.name == "Scale -1,0");
            // The broken scale must be at zero health with its collider off, while the core beside
            // it keeps its collider.
            Assert.Equal(0, dead.GetComponent<Entity>().health.amount);
            Assert.False(dead.collider.enabled);
            Assert.Contains(tiles, t => t.name == "Core" && t.collider.enabled);
        }
    }
}
