/*
 * Reads the command line into an Options object, then either runs a pattern preview or plays one
 * Session from a play script read from a file or stdin. The process exit code reports whether the
 * game left the Battle scene.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Host
{
    // The start: plays the engine's part for the Battle scene. Usage:
    //   dotnet run --project host -- [--weapon Sword|Bow|Dagger|Hammer|Spellbook] [--intro none|ambush] [--level N] [--quest none|single|chained]
    //                                [--max-seconds N] [play-script-file]   (the script is read from stdin without a file)
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Options();
            string scriptPath = null;
            // Each flag that takes a value reads it by advancing i past it, so the loop resumes at
            // the next flag.
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--weapon": options.weapon = args[++i]; break;
                    case "--intro": options.intro = args[++i]; break;
                    case "--max-seconds": options.maxSeconds = float.Parse(args[++i]); break;
                    case "--level": options.level = int.Parse(args[++i]); break;
                    case "--quest": options.quest = args[++i]; break;
                    case "--beast": options.beast = args[++i]; break;
                    case "--companion": options.companions.Add(args[++i]); break;
                    case "--consumable": options.consumables.Add(args[++i]); break;
                    case "--essence": options.essence = args[++i]; break;
                    case "--modifier": options.modifier = args[++i]; break;
                    case "--loot": options.loot = args[++i]; break;
                    case "--armor": options.armor = args[++i]; break;
                    case "--tutorial": options.tutorial = args[++i]; break;
                    case "--pattern": options.pattern = args[++i]; break;
                    // --dialogue is the only flag without a value, so i is not advanced.
                    case "--dialogue": options.dialogue = true; break;
                    case "--field": options.field = args[++i]; break;
                    // Any argument that matches no flag becomes the script path, including unknown
                    // words starting with "--"; if there are several, the last one is kept.
                    default: scriptPath = args[i]; break;
                }
            }
            // A --pattern run skips the Session entirely and never opens the script.
            if (options.pattern != null)
            {
                return PatternPreview.Run(options, Console.Out);
            }
            TextReader script = scriptPath != null ? new StreamReader(scriptPath) : Console.In;
            Session.Result result = new Session(options, script, Console.Out).Run();
            // Exit code 0 only when the game moved to a scene other than Battle; running out of
            // time gives 1.
            return result.scene != null ? 0 : 1;
        }
    }

    /// <summary>
    /// Values that are null or false mean the flag was not given; the collection flags can repeat
    /// and add one entry each.
    /// </summary>
    public class Options
    {
        public string weapon = "Sword";
        public string intro = "none";
        /// <summary>
        /// This becomes a frame budget in Session: 600 s at 1/60 s per frame is 36000 frames.
        /// </summary>
        public float maxSeconds = 600f;
        public int level = 1;
        public string quest = "none";
        public string beast = "starter";
        public List<string> companions = new List<string>();
        public List<string> consumables = new List<string>();
        public string essence;
        public string modifier;
        public string loot;
        public string armor;
        public string tutorial;
        public string pattern;
        public bool dialogue;
        public string field;
    }
}
