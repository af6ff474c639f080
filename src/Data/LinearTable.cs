using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Data
{
    // A list of values by index (for example the experience needed for each level). Past the last
    // entry the table goes on in a straight line with the step between the last two entries.
    [CreateAssetMenu]
    public class LinearTable : ScriptableObject
    {
        public List<int> values = new List<int>();

        public int GetValue(int index)
        {
            if (values.Count == 0)
            {
                return 0;
            }
            if (index < 0)
            {
                return values[0];
            }
            if (index < values.Count)
            {
                return values[index];
            }
            int last = values[values.Count - 1];
            int step = values.Count >= 2 ? last - values[values.Count - 2] : 0;
            return last + step * (index - (values.Count - 1));
        }
    }
}
