// Stand-in for the Galnefen framework's pause menu (framework not available here): ResolvePause waits until the menu
// action or cancel resumes, or a button of the game's menu unpauses it with a custom request, and returns that request.
using System.Threading.Tasks;
using UnityEngine;

namespace Galnefen
{
    public enum UnpauseType
    {
        Resume,
        Custom
    }

    public class UnpauseRequest
    {
        public UnpauseType type;
        public string customType;

        public UnpauseRequest(UnpauseType type, string customType = null)
        {
            this.type = type;
            this.customType = customType;
        }
    }

    public class PauseMenuController : MonoBehaviour
    {
        public bool warnOnQuit;
        public string unsavedAlertContent;

        private TaskCompletionSource<UnpauseRequest> pause;
        private int openedFrame;

        // Opens the menu; the task ends with the request that closed it.
        public Task<UnpauseRequest> ResolvePause(bool canQuit)
        {
            pause = new TaskCompletionSource<UnpauseRequest>();
            openedFrame = Time.frameCount;
            gameObject.SetActive(true);
            Debug.Log("Pause menu opened");
            return pause.Task;
        }

        // The menu action (or cancel) resumes; the press that opened the menu does not count.
        private void Update()
        {
            if (pause != null && Time.frameCount > openedFrame
                && (GalnefenInput.I.IsActionTriggered("UI/Menu") || GalnefenInput.I.IsCancelButtonDown()))
            {
                Unpause(new UnpauseRequest(UnpauseType.Resume));
            }
        }

        public void Unpause(UnpauseRequest request)
        {
            if (pause == null)
            {
                return;
            }

            TaskCompletionSource<UnpauseRequest> closing = pause;
            pause = null;
            gameObject.SetActive(false);
            Debug.Log("Pause menu closed: " + (request.type == UnpauseType.Custom ? request.customType : request.type.ToString()));
            closing.SetResult(request);
        }
    }
}
