/*
 * Returns the generator's soft outline, copied into a new list, as the only outline, so the
 * pattern is a single scale.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker.Beasts.ScalePattern
{
    public class ScalePattern_Single : ScalePattern
    {
        public override List<List<Vector2>> GenerateOutlines(ScalePatternGenerator generator)
        {
            List<List<Vector2>> result = new List<List<Vector2>>();
            result.Add(new List<Vector2>(generator.softOutline.points));
            return result;
        }
    }
}
