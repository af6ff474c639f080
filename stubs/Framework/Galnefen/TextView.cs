// Stand-in for the studio framework's localized text view (framework not available here): keeps the text set on it.
using System;
using UnityEngine;

namespace Galnefen.Localization
{
    // A UI text whose string is a localization entry, optionally formatted with arguments.
    // Headless there is no localization: the entry is the text. It keeps what is set on it.
    public class TextView : MonoBehaviour
    {
        private string entry;
        private object[] arguments;

        public string text { get; private set; }

        public string localizedString
        {
            get => entry;
            set
            {
                entry = value;
                Refresh();
            }
        }

        public void SetString(string value)
        {
            localizedString = value;
        }

        public void SetArguments(params object[] arguments)
        {
            this.arguments = arguments;
            Refresh();
        }

        private void Refresh()
        {
            if (entry == null || arguments == null || arguments.Length == 0)
            {
                text = entry;
                return;
            }

            try
            {
                text = string.Format(entry, arguments);
            }
            catch (FormatException)
            {
                text = entry;
            }
        }
    }
}
