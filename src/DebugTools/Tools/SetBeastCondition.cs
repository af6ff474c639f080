/*
 * Asks for a condition type and an amount, then adds that much buildup of the condition to the
 * current beast.
 */
using BeastBreaker.Data;
using System.Linq;

namespace BeastBreaker.DebugTools.Tools
{
    public class SetBeastCondition : DebugTool
    {
        public override string name { get => "Set Beast Condition" ; }
        public override bool isToggle { get => false; }

        public SetBeastCondition(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            // Popup labels come from these enum names in this order, so the returned index maps
            // back into this same array.
            BeastConditionType[] choices = new BeastConditionType[]
            {
                BeastConditionType.Anger,
                BeastConditionType.Scar,
                BeastConditionType.Stun,
                BeastConditionType.Weak
            };
            viewController.ShowChoicePopup(choices.Select(x => x.ToString()).ToArray()).Then(choice => 
            {
                viewController.ShowValuePopup().Then(value => 
                {
                    // Started through FireAndForget rather than awaited, so the callback returns
                    // at once; e.g. index 2 with value 10 adds 10 Stun buildup.
                    Galnefen.AsyncUtils.FireAndForget(()=> FightManager.I.beast.AddConditionBuildup(choices[choice], value));
                });
            });
        }
    }
}
