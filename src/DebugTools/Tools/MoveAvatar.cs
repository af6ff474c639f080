/*
 * A toggle tool that, on each click not over UI, moves the avatar by setting its transform
 * position directly to the cursor.
 */
namespace BeastBreaker.DebugTools.Tools
{
    public class MoveAvatar : DebugTool
    {
        public override string name { get => "Move Avatar" ; }
        public override bool isToggle { get => true; }

        public MoveAvatar(DebugToolViewController viewController) : base(viewController){}

        public override void Update() 
        {
            if (IsClicked() && !IsMouseOverUI())
            {
                FightManager.I.avatar.transform.position = cursorPosition;
            }
        }
    }
}
