/*
 * Clears usedThisTurn on every avatar consumable so each one can be used again within the current
 * turn.
 */
using BeastBreaker.Battle.Consumables;

namespace BeastBreaker.DebugTools.Tools
{
    public class ResetConsumables : DebugTool
    {
        public override string name { get => "Reset Consumables" ; }
        public override bool isToggle { get => false; }

        public ResetConsumables(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            foreach (Consumable consumable in FightManager.I.avatar.consumables)
            {
                consumable.usedThisTurn = false;
            }
        }
    }
}
