/*
 * Sends the entered number to the avatar's charge SetAmount, with the charge object captured when
 * Execute runs.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class SetAvatarCharge : DebugTool
    {
        public override string name { get => "Set Avatar Charge" ; }
        public override bool isToggle { get => false; }

        public SetAvatarCharge(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            viewController.ShowValuePopup().Then(FightManager.I.avatar.charge.SetAmount);
        }
    }
}
