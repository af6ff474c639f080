using System.IO;
using System.Runtime.CompilerServices;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Runs the start with a play script, as `dotnet run --project host` does.
    public static class Play
    {
        public static (Session.Result result, string log) Run(string script, float maxSeconds = 120f, string weapon = "Sword", int level = 1, string intro = "none", string quest = "none", string tutorial = null, string beast = "starter",
            string[] companions = null, string[] consumables = null, string essence = null, string armor = null, string modifier = null, string loot = null, bool dialogue = false, string field = null)
        {
            var output = new StringWriter();
            var options = new Options { weapon = weapon, level = level, maxSeconds = maxSeconds, intro = intro, quest = quest, tutorial = tutorial, beast = beast, essence = essence, armor = armor, modifier = modifier, loot = loot, dialogue = dialogue, field = field };
            options.companions.AddRange(companions ?? new string[0]);
            options.consumables.AddRange(consumables ?? new string[0]);
            Session.Result result = new Session(options, new StringReader(script), output).Run();
            return (result, output.ToString());
        }

        // The player's first turn has begun by then, and the debug panel opens.
        public const string Open = "wait 2\npress Debug/Open\n";
        // End the player's turn and let the beast's turn pass.
        public const string EndTurn = "end\nwait 6\n";

        // The debug panel's tool by its index in the list, and the answer to its popup.
        public static string Choose(int tool) => $"set {tool} Debug/Choose Tool\npress Debug/Choose Tool\n";
        public static string Submit(int value) => $"set {value} Debug/Submit\npress Debug/Submit\n";

        // Clicks each point with a debug tool, then puts the tool away.
        public static string Click(int tool, params (int x, int y)[] at)
        {
            string clicks = "";
            foreach (var (x, y) in at)
            {
                clicks += $"aim {x} {y}\npress UI/Click\nwait 0.5\n";
            }
            return Choose(tool) + clicks + Choose(tool);
        }

        // A play script beside the host, found from this source file's own path (the build output is elsewhere).
        public static string Script(string name, [CallerFilePath] string here = "")
        {
            return File.ReadAllText(Path.Combine(Path.GetDirectoryName(here), "..", "..", "host", "plays", name + ".txt"));
        }

        public static void AssertInOrder(string log, params string[] parts)
        {
            int at = 0;
            foreach (string part in parts)
            {
                int found = log.IndexOf(part, at, System.StringComparison.Ordinal);
                Assert.True(found >= 0, $"\"{part}\" not found after position {at}");
                at = found + part.Length;
            }
        }
    }
}
