using Galnefen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace BeastBreaker.DebugTools
{
    // One entry of the battle debug panel. Choosing it runs Execute; a toggle tool also gets
    // Update every frame while it is the active tool.
    public abstract class DebugTool
    {
        // Pointer click in the game's input (the host feeds it like any other action).
        public const string clickAction = "UI/Click";

        protected readonly DebugToolViewController viewController;

        public abstract string name { get; }
        public abstract bool isToggle { get; }

        protected DebugTool(DebugToolViewController viewController)
        {
            this.viewController = viewController;
        }

        public virtual void Execute()
        {
        }

        public virtual void Update()
        {
        }

        // The pointer's position in the world.
        protected Vector2 cursorPosition => (Vector2)WorldCamera.I.GetWorldPos(Mouse.current.position.ReadValue());

        protected bool IsClicked()
        {
            return GalnefenInput.I.IsActionTriggered(clickAction);
        }

        protected bool IsMouseOverUI()
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }
    }
}
