using System.Collections.Generic;
using Galnefen;
using Promises;
using UnityEngine;

namespace BeastBreaker.DebugTools
{
    // The battle debug panel: a list of tools and the value and choice popups they open.
    // Headless, the player answers through the game input: the float value of chooseToolAction,
    // when it is triggered, picks a tool by index; the value of submitAction answers the open popup
    // (the number, or the index of the choice).
    public class DebugToolViewController : MonoBehaviour
    {
        public const string chooseToolAction = "Debug/Choose Tool";
        public const string submitAction = "Debug/Submit";

        public readonly List<DebugTool> tools = new List<DebugTool>();

        // The toggle tool that is switched on, if any.
        public DebugTool activeTool { get; private set; }

        private Promise<int> openPopup;

        private void Update()
        {
            if (openPopup != null)
            {
                if (GalnefenInput.I.IsActionTriggered(submitAction))
                {
                    // Cleared first: the answer's callbacks may open the next popup.
                    Promise<int> popup = openPopup;
                    openPopup = null;
                    int value = Mathf.RoundToInt(GalnefenInput.I.GetActionFloat(submitAction));
                    Debug.Log($"Debug popup answered: {value}");
                    popup.Resolve(value);
                }
            }
            else if (GalnefenInput.I.IsActionTriggered(chooseToolAction))
            {
                ChooseTool(Mathf.RoundToInt(GalnefenInput.I.GetActionFloat(chooseToolAction)));
            }

            activeTool?.Update();
        }

        // A one-shot tool runs at once; a toggle tool is switched on (and runs Execute) or, if it
        // was on, switched off.
        public void ChooseTool(int index)
        {
            if (index < 0 || index >= tools.Count)
            {
                Debug.LogWarning($"Debug tool {index} does not exist ({tools.Count} tools)");
                return;
            }

            DebugTool tool = tools[index];
            if (tool.isToggle && activeTool == tool)
            {
                Debug.Log($"Debug tool off: {tool.name}");
                activeTool = null;
                return;
            }

            Debug.Log($"Debug tool: {tool.name}");
            if (tool.isToggle)
                activeTool = tool;
            tool.Execute();
        }

        public IPromise<int> ShowValuePopup(int defaultValue = 0)
        {
            Debug.Log($"Debug popup: enter a value (default {defaultValue})");
            return OpenPopup();
        }

        public IPromise<int> ShowChoicePopup(string[] choices)
        {
            List<string> lines = new List<string>();
            for (int i = 0; i < choices.Length; i++)
                lines.Add($"{i}: {choices[i]}");
            Debug.Log("Debug popup: choose one of " + string.Join(", ", lines));
            return OpenPopup();
        }

        private IPromise<int> OpenPopup()
        {
            openPopup = new Promise<int>();
            return openPopup;
        }
    }
}
