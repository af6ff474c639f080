using System.IO;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // Runs the start with a play script, as `dotnet run --project host` does.
    public static class Play
    {
        public static (Session.Result result, string log) Run(string script, float maxSeconds = 120f, string weapon = "Sword", int level = 1, string intro = "none", string quest = "none", string tutorial = null, string beast = "starter",
            string[] companions = null, string[] consumables = null, string essence = null, string armor = null)
        {
            var output = new StringWriter();
            var options = new Options { weapon = weapon, level = level, maxSeconds = maxSeconds, intro = intro, quest = quest, tutorial = tutorial, beast = beast, essence = essence, armor = armor };
            options.companions.AddRange(companions ?? new string[0]);
            options.consumables.AddRange(consumables ?? new string[0]);
            Session.Result result = new Session(options, new StringReader(script), output).Run();
            return (result, output.ToString());
        }
    }
}
