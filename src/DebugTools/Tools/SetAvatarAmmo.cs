/*
 * Sends the entered number to the avatar's ammo SetAmount, with the ammo object captured when
 * Execute runs.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class SetAvatarAmmo : DebugTool
    {
        public override string name { get => "Set Avatar Ammo" ; }
        public override bool isToggle { get => false; }

        public SetAvatarAmmo(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            viewController.ShowValuePopup().Then(FightManager.I.avatar.ammo.SetAmount);
        }
    }
}
