/*
 * Sets the avatar entity's block to the entered number; the block object is captured when Execute
 * runs.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class SetAvatarBlock : DebugTool
    {
        public override string name { get => "Set Avatar Block" ; }
        public override bool isToggle { get => false; }

        public SetAvatarBlock(DebugToolViewController viewController) : base(viewController){}

        public override void Execute() 
        {
            viewController.ShowValuePopup().Then(FightManager.I.avatar.entity.block.SetAmount);
        }
    }
}
