using System;

namespace BeastBreaker.Data
{
    // A number an ability counts up or down while it runs; Reset returns it to startValue.
    [Serializable]
    public class AbilityCounter
    {
        public string id;
        public int startValue;

        [NonSerialized]
        private int? current;

        public int value
        {
            get => current ?? startValue;
            set => current = value;
        }

        public void Reset()
        {
            current = null;
        }
    }
}
