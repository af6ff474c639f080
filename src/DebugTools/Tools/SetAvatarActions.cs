/*
 * Passes the entered number to the avatar's actions SetAmount; the actions object is captured when
 * Execute runs, not when the popup closes.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class SetAvatarActions : DebugTool
    {
        public override string name { get => "Set Avatar Actions" ; }
        public override bool isToggle { get => false; }

        public SetAvatarActions(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            viewController.ShowValuePopup().Then(FightManager.I.avatar.actions.SetAmount);
        }
    }
}
