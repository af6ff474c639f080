/*
 * Builds one scale pattern generator around a fixed body outline, runs its "Show Preview" the way
 * the editor would, and prints a report on the scales it made. Run maps the option to a canonical
 * pattern name, resets and installs the engine loop, and hooks the log so that any warning, error
 * or exception counts against the run. Build then wires the generator and ShowPreview invokes its
 * context-menu method by reflection. Run lists each scale's areas and uses IsInside and
 * DistanceToEdge to check every base outline against the hard outline. It returns 0 only when
 * there is at least one scale, all of them lie inside, and nothing but plain Log messages came in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BeastBreaker;
using BeastBreaker.Beasts.ScalePattern;
using UnityEngine;

namespace Host
{
    // The editor's "Show Preview" on a scale pattern generator: `--pattern Single|Grid|Hex|Circles|PenroseP3`.
    public static class PatternPreview
    {
        /// <summary>
        /// These spellings are canonical: Build compares against them with exact case, so Run first
        /// maps whatever case the option used onto an entry here.
        /// </summary>
        public static readonly string[] Patterns = { "Single", "Grid", "Hex", "Circles", "PenroseP3" };

        // A body outline (generator space, the game's pixel units) and the hard limit that trims its right side.
        private static readonly Vector2[] SoftOutline =
        {
            new Vector2(-250, 0), new Vector2(-210, -110), new Vector2(-100, -170), new Vector2(40, -180), new Vector2(170, -130),
            new Vector2(250, -20), new Vector2(230, 100), new Vector2(120, 170), new Vector2(-30, 180), new Vector2(-170, 120)
        };
        /// <summary>
        /// The hard outline is the polygon every generated scale's base outline is checked against
        /// in Run.
        /// </summary>
        private static readonly Vector2[] HardOutline =
        {
            new Vector2(-240, -20), new Vector2(-190, -120), new Vector2(-80, -160), new Vector2(60, -170), new Vector2(180, -100),
            new Vector2(200, 60), new Vector2(110, 150), new Vector2(-40, 170), new Vector2(-180, 100)
        };

        public static int Run(Options options, TextWriter output)
        {
            // The match ignores case, so "hex" becomes "Hex". A null or unlisted option matches
            // nothing, which leaves name null and exits with 1 before any world is set up.
            string name = Patterns.FirstOrDefault(p => string.Equals(p, options.pattern, StringComparison.OrdinalIgnoreCase));
            if (name == null)
            {
                output.WriteLine($"Unknown pattern '{options.pattern}' (use {string.Join(", ", Patterns)})");
                return 1;
            }

            EngineLoop.ResetWorld();
            EngineLoop.Install();
            Debug.echoToConsole = false;
            int errors = 0;
            // Every type other than Log, warnings included, adds to errors. Exceptions are printed
            // with their stack trace, and other non-Log types with their type in brackets.
            LogCallback log = (message, stackTrace, type) =>
            {
                if (type != LogType.Log)
                {
                    errors++;
                }
                output.WriteLine(type == LogType.Log ? message : type == LogType.Exception ? $"[{type}] {message}\n{stackTrace}" : $"[{type}] {message}");
            };
            Application.logMessageReceived += log;
            try
            {
                ScalePatternGenerator generator = Build(name);
                ShowPreview(generator);

                List<Vector2> hard = new List<Vector2>(generator.hardOutline.points);
                output.WriteLine($"Pattern {name}: hard outline area {VoHelp2D.GetArea(hard):0.#}, min area {generator.minArea:0.#}");
                // A missing preview object fails the run even if nothing was logged, because the
                // collider and mesh counts below need it.
                if (generator.generatedPreview == null)
                {
                    output.WriteLine("No preview was made");
                    return 1;
                }
                // The generator's shapes field is read through Get, so the cast here depends on
                // that field holding a List<ScaleShape>.
                var shapes = (List<ScaleShape>)generator.Get("shapes");
                output.WriteLine($"Shapes: {shapes.Count}");
                bool allInside = true;
                for (int i = 0; i < shapes.Count; i++)
                {
                    ScaleShape shape = shapes[i];
                    bool inside = IsInside(shape.baseOutline, hard);
                    // Accumulating with &= means one stray scale fails the run, while every scale
                    // is still printed.
                    allInside &= inside;
                    output.WriteLine($"Scale [{i}]: area {VoHelp2D.GetArea(shape.baseOutline):0.#} (inner {VoHelp2D.GetArea(shape.innerOutline):0.#}, outer {VoHelp2D.GetArea(shape.outerOutline):0.#})"
                        + (inside ? "" : " OUTSIDE the hard outline"));
                }
                int colliders = generator.generatedPreview.GetComponentsInChildren<PolygonCollider2D>().Length;
                int meshes = generator.generatedPreview.GetComponentsInChildren<MeshGenerator>().Length;
                output.WriteLine($"Preview: {generator.generatedPreview.transform.childCount} scale objects, {colliders} colliders, {meshes} meshes");
                // For example, 12 shapes that are all inside plus a single logged warning still
                // return 1; so does a pattern that produced no shapes at all.
                return shapes.Count > 0 && allInside && errors == 0 ? 0 : 1;
            }
            finally
            {
                // Removing the handler in finally keeps later log messages out of this run's
                // output and error count, even when Build or ShowPreview throws.
                Application.logMessageReceived -= log;
            }
        }

        // The generator as a designer sets it up on a beast: outlines wired, only the named pattern ticked.
        public static ScalePatternGenerator Build(string pattern)
        {
            var go = new GameObject("Scale Pattern Generator");
            ScalePatternGenerator generator = go.AddComponent<ScalePatternGenerator>();
            generator.softOutline = go.Add<PolygonCollider2D>("SoftOutline");
            generator.softOutline.points = SoftOutline;
            generator.hardOutline = go.Add<PolygonCollider2D>("HardOutline");
            generator.hardOutline.points = HardOutline;
            generator.innerMaterial = new Material((Shader)null) { name = "Inner Scale" };
            generator.outerMaterial = new Material((Shader)null) { name = "Outer Scale" };
            // Exactly one flag ends up true only when pattern is spelled as in Patterns. A caller
            // passing "hex" directly would tick none of them.
            generator.enableSingle = pattern == "Single";
            generator.enableGrid = pattern == "Grid";
            generator.enableHex = pattern == "Hex";
            generator.enableCircles = pattern == "Circles";
            generator.enablePenroseP3 = pattern == "PenroseP3";
            return generator;
        }

        // What the editor does for the component's context menu item.
        public static void ShowPreview(ScalePatternGenerator generator)
        {
            // Methods of any visibility are searched, and the one picked is the first whose
            // ContextMenu attribute's first constructor argument is "Show Preview". First throws
            // if no method carries that menu item.
            MethodInfo method = typeof(ScalePatternGenerator)
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.GetCustomAttributesData().Any(a => a.AttributeType == typeof(ContextMenu)
                    && (string)a.ConstructorArguments[0].Value == "Show Preview"));
            method.Invoke(generator, null);
        }

        // Every point inside the polygon or on its edge (the clipper rounds to a thousandth).
        public static bool IsInside(List<Vector2> shape, List<Vector2> polygon)
        {
            // A point passes if it is inside the polygon, or if it lies within 0.01 of an edge. An
            // empty shape passes.
            foreach (Vector2 p in shape)
            {
                if (!VoHelp2D.IsPointInPolygon(p, polygon) && DistanceToEdge(p, polygon) > 0.01f)
                {
                    return false;
                }
            }
            return true;
        }

        private static float DistanceToEdge(Vector2 p, List<Vector2> polygon)
        {
            float best = float.MaxValue;
            for (int i = 0; i < polygon.Count; i++)
            {
                Vector2 a = polygon[i];
                // The modulo wraps the last vertex back to the first, so the closing edge is
                // measured too.
                Vector2 b = polygon[(i + 1) % polygon.Count];
                Vector2 ab = b - a;
                // t is the projection of p onto the edge, clamped to the segment. For a=(0,0),
                // b=(10,0) and p=(12,3): Dot = 120 and sqrMagnitude = 100, so t = 1.2, clamped to
                // 1. The nearest point is then (10,0), at a distance of about 3.61.
                float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
                best = Mathf.Min(best, Vector2.Distance(p, a + ab * t));
            }
            return best;
        }
    }
}
