using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The octopus, the test beast and the tutorial beast (host/Beasts.Octopus.cs, Beasts.Test.cs, Beasts.Tutorial.cs):
    // each brain's plan across the avatar's arena areas over a sequence of rounds, with its mirrored or turned-around
    // attacks landing where the avatar stands. The debug tools move the avatar and kill tentacles or the head between plans.
    public class OctopusTests
    {
        private const int KillBeastTile = 14, MoveAvatar = 15;

        [Fact]
        public void TheOctopusAlternatesSideAndTopAttacksMirroredTowardTheAvatar()
        {
            // West edge; moved south; stays; moved to the center; L1 and L2 killed and moved west-north; stays twice.
            string script = Open + Click(MoveAvatar, (0, -1700)) + EndTurn + EndTurn + Click(MoveAvatar, (0, 800)) + EndTurn
                + Click(KillBeastTile, (-300, -300), (-600, -300)) + Click(MoveAvatar, (-1800, 500)) + EndTurn + EndTurn + EndTurn;
            var (_, log) = Play.Run(script, maxSeconds: 60f, level: 3, beast: "octopus");

            // Side: AttackLeft (dodged). Top: AttackTop mirrored south, lands. Side from the south: AttackRight (dodged).
            // Center: AttackCenter (dodged). Side from the West without L1/L2: AttackRight mirrored west, lands.
            // Top without L1: AttackBackup mirrored from the south-east to the north-west, lands.
            AssertInOrder(log, "== Round 1", "Beast plan: AttackLeft", "== Round 2", "Beast plan: AttackTop", "Avatar(Clone): health 10 -> 7",
                "== Round 3", "Beast plan: AttackRight", "== Round 4", "Beast plan: AttackCenter", "Tentacle L1: health 2 -> 0", "Tentacle L2: health 2 -> 0",
                "== Round 5", "Beast plan: AttackRight", "Avatar(Clone): health 7 -> 4", "== Round 6", "Beast plan: AttackBackup", "Avatar(Clone): health 4 -> 1");
            Assert.Equal(3, Regex.Matches(log, "Avatar\\(Clone\\): health").Count);
        }

        [Fact]
        public void TheTestBeastPlansByTheAvatarsAreaAndTurnsAroundInTheEastAndNorth()
        {
            // West edge, moved east; stays; moved north; moved into the center.
            string script = Open + Click(MoveAvatar, (1800, 0)) + EndTurn + EndTurn + Click(MoveAvatar, (0, 1700)) + EndTurn
                + Click(MoveAvatar, (-900, 0)) + EndTurn;
            var (_, log) = Play.Run(script, maxSeconds: 45f, level: 4, beast: "test");

            // West and East: AttackLeft, turned around in the East where it lands; North: AttackDown; center: AttackCenter.
            AssertInOrder(log, "== Round 1", "Beast plan: AttackLeft", "== Round 2", "Avatar(Clone): health 10 -> 6", "== Round 3",
                "== Round 4", "Beast plan: AttackDown", "== Round 5", "Beast plan: AttackCenter");
            Assert.Single(Regex.Matches(log, "Avatar\\(Clone\\): health"));
            Assert.Single(Regex.Matches(log, "Beast plan: AttackLeft"));
        }
    
        [Fact]
        public void TheTutorialBeastPosesUpUntilItsHeadBreaksThenAttacksUpTurnedAroundInTheSouth()
        {
            // Moved south; the head killed; stays; moved north; stays.
            string script = Open + Click(MoveAvatar, (0, -1700)) + EndTurn + Click(KillBeastTile, (-600, 0)) + EndTurn + EndTurn
                + Click(MoveAvatar, (0, 1700)) + EndTurn + EndTurn;
            var (_, log) = Play.Run(script, maxSeconds: 45f, level: 4, beast: "tutorial");

            // TutPoseUp lands nothing. UpAttack turned onto the South lands, misses the avatar moved north, then faces
            // north and lands.
            AssertInOrder(log, "== Round 2", "Beast plan: TutPoseUp", "Head: health 2 -> 0", "== Round 3", "Beast plan: UpAttack",
                "Avatar(Clone): health 10 -> 6", "== Round 4", "== Round 5", "Avatar(Clone): health 6 -> 2");
            Assert.Equal(2, Regex.Matches(log, "Avatar\\(Clone\\): health").Count);
        }
    }
}
