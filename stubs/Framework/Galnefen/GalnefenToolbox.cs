// Stand-in for the Galnefen framework's toolbox (framework not available here): the cross-scene services object the
// game's BBToolbox derives from. It opens the pause menu from pauseMenuPrefab (set by the host), once.
using System.Threading.Tasks;
using UnityEngine;

namespace Galnefen
{
    public class GalnefenToolbox : MonoBehaviour
    {
        public PauseMenuController pauseMenuPrefab;

        private PauseMenuController pauseMenu;

        public Task<PauseMenuController> GetPauseMenu()
        {
            if (pauseMenu == null)
            {
                pauseMenu = Instantiate(pauseMenuPrefab, transform);
            }
            return Task.FromResult(pauseMenu);
        }
    }
}
