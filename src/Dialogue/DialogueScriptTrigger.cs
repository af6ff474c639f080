namespace BeastBreaker.Dialogue
{
    // The game events that can start dialogue scripts.
    public enum DialogueScriptTrigger
    {
        OnFightFirstPlayerTurn,
        OnFightWin,
        OnFightQuestFailed,
        TookDamage,
        GainedCondition,
        CoreDied,
        BattleScreenShown
    }

    // Where a conversation is shown.
    public enum DialogueBackground
    {
        Battle,
        Town
    }
}
