/*
 * Kills every living vital tile of the current beast, then ends the avatar's turn.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class InstantWin : DebugTool
    {
        public override string name { get => "Instant Win" ; }
        public override bool isToggle { get => false; }

        public InstantWin(DebugToolViewController viewController) : base(viewController){}

        public override async void Execute() 
        {
            // The panel is hidden before the awaited deaths run.
            BattleDebugTools.I.Dismiss();

            Beasts.Beast beast = FightManager.I.beast;

            foreach (Beasts.Tiles.TileData tileData in beast.vitals)
            {
                // Tiles that are already dead are skipped, and each Die is awaited, so tiles die
                // one after another.
                if (tileData.entity.isAlive)
                {
                    await tileData.entity.Die(null, false);
                }
            }
            // Runs only after every death has finished.
            await FightManager.I.avatar.weapon.EndTurn();
        }
    }
}
