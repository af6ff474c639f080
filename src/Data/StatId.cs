namespace BeastBreaker.Data
{
    // The fight statistics that BattleStatTracker records, and the tracking statistics (Recon, Pool) that arrive
    // with the tracking data.
    public enum StatId
    {
        Rounds,
        CoresDestroyed,
        ConditionsTriggered,
        PickupsCollected,
        RoundsVsPar,
        Recon,
        Pool,
    }
}
