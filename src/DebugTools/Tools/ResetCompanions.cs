/*
 * Clears the used flag on every avatar companion so each one can be used again.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class ResetCompanions : DebugTool
    {
        public override string name { get => "Reset Companions" ; }
        public override bool isToggle { get => false; }

        public ResetCompanions(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            foreach (Battle.Companions.BattleCompanion companion in FightManager.I.avatar.companions)
            {
                companion.isUsed = false;
            }
        }
    }
}
