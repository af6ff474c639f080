using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using Galnefen;
using BeastBreaker.DebugTools.Tools;
using BeastBreaker.Battle.DebugTools;

namespace BeastBreaker.DebugTools
{
    public class BattleDebugTools : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so if several instances exist the last one to wake is used.
        /// </summary>
        public static BattleDebugTools I;

        [SerializeField] DebugToolViewController viewControllerPrefab;
        [SerializeField] InputAction debugKey;

        DebugToolViewController viewController;

        void Awake ()
        {
            I = this;
        }

        void Update ()
        {
            // Only the action's name is passed, so GalnefenInput decides whether the key fired
            // this frame.
            if (!GalnefenInput.I.IsActionTriggered(debugKey.name))
                return;

            // The panel is made on first use and kept; later presses show it again.
            if (viewController == null)
            {
                viewController = Instantiate(viewControllerPrefab, transform);
                // List order sets each tool's logged index, e.g. InstantWin is 0, KillBeastTile is
                // 14 and SetFrameRate is 18.
                viewController.tools.AddRange(new DebugTool[]
                {
                    new InstantWin(viewController),
                    new ReturnHome(viewController),
                    new SetAvatarHealth(viewController),
                    new SetAvatarBlock(viewController),
                    new SetAvatarActions(viewController),
                    new SetAvatarAmmo(viewController),
                    new SetAvatarCharge(viewController),
                    new SetAvatarEssence(viewController),
                    new AddAvatarStatusEffect(viewController),
                    new ResetCompanions(viewController),
                    new ResetConsumables(viewController),
                    new SetBeastCondition(viewController),
                    new SetBeastRampage(viewController),
                    new SetBeastTileHealth(viewController),
                    new KillBeastTile(viewController),
                    new MoveAvatar(viewController),
                    new SetNextAnimation(viewController),
                    new ToggleAttackZoneVisibility(viewController),
                    new SetFrameRate(viewController)
                });
            }
            viewController.gameObject.SetActive(true);

            // Runs on every press, not just the one that built the panel.
            Debug.Log("Debug tools: " + string.Join(", ", viewController.tools.Select((tool, index) => $"{index}: {tool.name}")));
        }

        public void Dismiss ()
        {
            // Only hides the panel, so tool state is kept; it needs the panel to exist, which
            // takes at least one debug-key press first.
            viewController.gameObject.SetActive(false);
        }
    }
}
