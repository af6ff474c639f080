using Galnefen;
using UnityEngine;

namespace BeastBreaker
{
    // The game's part of the pause menu: the Abandon button, which closes the menu with the custom
    // request "Abandon".
    public class BBPauseMenuController : MonoBehaviour
    {
        [SerializeField] private PauseMenuController pauseMenu;
        [SerializeField] private ToggleButton abandonButton;

        private void Awake()
        {
            if (pauseMenu == null)
                pauseMenu = GetComponent<PauseMenuController>();
        }

        private void OnEnable()
        {
            abandonButton.onConfirm += OnAbandon;
        }

        private void OnDisable()
        {
            abandonButton.onConfirm -= OnAbandon;
        }

        public void ToggleAbandonButton(bool isAvailable)
        {
            abandonButton.gameObject.SetActive(isAvailable);
        }

        private void OnAbandon()
        {
            // A hidden button cannot be pressed.
            if (!abandonButton.gameObject.activeInHierarchy)
                return;

            pauseMenu.Unpause(new UnpauseRequest(UnpauseType.Custom, "Abandon"));
        }
    }
}
