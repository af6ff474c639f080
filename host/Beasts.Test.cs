using System.Collections.Generic;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;

namespace Host
{
    // The test beast (`--beast test`), built as the game's prefab.
    //   test  TestBrain: a vital Core inside eight scales. Plans AttackCenter from the center, AttackLeft from the
    //         West/East triangles, AttackDown otherwise, turned around in the East/North (its triggers are
    //         "Play <plan>").
    public static partial class Beasts
    {
        private static GameObject BuildTest(Prefabs prefabs)
        {
            GameObject beastObj = BeastPrefab(prefabs, "Test Beast");
            beastObj.AddComponent<TestBrain>();
            Beast beast = Body(prefabs, beastObj, new Vector2(-1800f, 0f));

            var cores = new Dictionary<Vector2Int, string> { { Vector2Int.zero, "Core" } };
            var scales = new List<Vector2Int>();
            for (int x = -1; x <= 1; x++)
            {
                for (int y = -1; y <= 1; y++)
                {
                    if (x != 0 || y != 0)
                    {
                        scales.Add(new Vector2Int(x, y));
                    }
                }
            }
            TileData core = Tiles(prefabs, beastObj, cores, scales.ToArray())[Vector2Int.zero].GetComponent<TileData>();
            beast.vitals.Add(core);

            Zone(beastObj, "Center", Vector2.zero, new Vector2(2500f, 2000f), core);
            Zone(beastObj, "Left", new Vector2(-1875f, 0f), new Vector2(1250f, 4000f), core);
            Zone(beastObj, "Down", new Vector2(0f, -1500f), new Vector2(5000f, 1000f), core);

            RuntimeAnimatorController controller = Turning(beastObj, "Turned Around");
            foreach (string attack in new[] { "Center", "Left", "Down" })
            {
                controller.animationClips.Add(PosedAttack("Play Attack" + attack, attack));
            }
            return beastObj;
        }
    }
}
