using BeastBreaker;
using Xunit;

namespace Game.Tests
{
    public class QuestTests
    {
        private const string WinInTwoTurns = "ability 1\naim 0 0\nfire\nability 1\naim 0 0\nfire\nability 1\naim 0 0\nfire\nability 1\naim 0 0\nfire\nwait-end\nconfirm-all";

        [Fact]
        public void ChainedQuestGoesOnToItsNextBattle()
        {
            var (result, log) = Play.Run(WinInTwoTurns, maxSeconds: 40f, quest: "chained");

            Assert.Contains("Quest \"Hunt\" completed", log);
            Assert.Equal(2, log.Split("Transition to scene Battle\n").Length - 1);
            Assert.Equal("Second Hunt", GlobalGameData.I.selectedExpedition.quest.name);
            Assert.Null(result.scene);
        }

        [Fact]
        public void LostQuestIsLeftUncompleted()
        {
            var (result, log) = Play.Run("end\nend\nend\nwait-end\nconfirm-all", level: 4, quest: "single");

            Assert.Equal(EndCondition.AVATAR_DIED, result.endCondition);
            Assert.Contains("Quest \"Hunt\" not completed", log);
            Assert.False(GlobalGameData.I.questManager.IsQuestComplete(GlobalGameData.I.selectedExpedition.quest));
            Assert.Equal(SceneID.Town, result.scene);
        }
    }
}
