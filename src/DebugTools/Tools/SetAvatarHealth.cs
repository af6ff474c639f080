/*
 * Sets the avatar entity's health to the entered number; the health object is captured when
 * Execute runs.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class SetAvatarHealth : DebugTool
    {
        public override string name { get => "Set Avatar Health" ; }
        public override bool isToggle { get => false; }

        public SetAvatarHealth(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            viewController.ShowValuePopup().Then(FightManager.I.avatar.entity.health.SetAmount);
        }
    }
}
