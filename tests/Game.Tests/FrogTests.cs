using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The frog (host/Beasts.Frog.cs): a vital Belly core at the origin, its front foot at (300, -300), a croaker
    // at (0, 300); the avatar starts at (-1800, 0). The debug tools stand in for the player where aiming would be long-winded.
    public class FrogTests
    {
        private const int SetBeastTileHealth = 13, KillBeastTile = 14, MoveAvatar = 15;


        [Fact]
        public void TheFrogPlansByTheAvatarsAreaItsFieldItsFeetAndItsBelly()
        {
            // Moved east, south, stays, front foot killed and moved west, belly set to 5 of 10.
            string script = Open + Click(MoveAvatar, (1800, 0)) + EndTurn + Click(MoveAvatar, (0, -1700)) + EndTurn + EndTurn
                + Click(KillBeastTile, (300, -300)) + Click(MoveAvatar, (-1800, 600)) + EndTurn
                + $"set {SetBeastTileHealth} Debug/Choose Tool\npress Debug/Choose Tool\nset 5 Debug/Submit\npress Debug/Submit\naim 0 0\npress UI/Click\nwait 0.5\n" + EndTurn;
            var (_, log) = Play.Run(script, maxSeconds: 45f, level: 3, beast: "frog");

            // No field out: Spit; from the East edge: AttackSide; from the South: HopDown, which lands; after it
            // AttackSide; from the West without the front foot its SideSwipe, flipped west, lands; under 60%: Croak.
            AssertInOrder(log, "== Round 1", "Beast plan: Spit", "== Round 2", "Beast plan: AttackSide", "== Round 3", "Beast plan: HopDown",
                "Avatar(Clone): health 10 -> 7", "== Round 4", "Beast plan: AttackSide", "Front Foot: health 2 -> 0", "== Round 5",
                "Belly: health 10 -> 5", "Avatar(Clone): health 7 -> 4", "== Round 6", "Beast plan: Croak");
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log, "Avatar\\(Clone\\): health").Count);
        }

        [Fact]
        public void ABrokenCroakerComesBackRightAfterTheBeastsTurn()
        {
            var (_, log) = Play.Run(Open + "wait 3\n" + Click(KillBeastTile, (0, 300)) + EndTurn, maxSeconds: 15f, level: 3, beast: "frog");

            // Back before the next round's plan, where a popped scale would only start to regrow.
            AssertInOrder(log, "Croaker L: health 1 -> 0", "Phase: Resolve Beast Attack", "Croaker L: health 0 -> 1", "== Round 2");
        }
    }
}
