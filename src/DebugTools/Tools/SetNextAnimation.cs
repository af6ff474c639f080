/*
 * Lists the beast animator's trigger parameters, stores the chosen name as the beast's plan
 * override and ends the avatar's turn.
 */
using System.Collections.Generic;

namespace BeastBreaker.DebugTools.Tools
{
    public class SetNextAnimation : DebugTool
    {
        public override string name { get => "Play Animation" ; }
        public override bool isToggle { get => false; }

        public SetNextAnimation(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            Beasts.Beast beast = FightManager.I.beast;

            List<string> choices = new List<string>();
            // Only Trigger parameters are offered; bool, float and int parameters are skipped.
            foreach (var param in beast.animator.parameters)
            {
                if (param.type == UnityEngine.AnimatorControllerParameterType.Trigger)
                {
                    choices.Add(param.name);
                }
            }

            viewController.ShowChoicePopup(choices.ToArray()).Then(async choice => 
            {
                beast.planOverride = choices[choice];
                // Runs after the override is stored, so the next beast turn can see it; the turn
                // end is not awaited.
                Galnefen.AsyncUtils.FireAndForget(()=> FightManager.I.avatar.weapon.EndTurn());
            });
        }
    }
}
