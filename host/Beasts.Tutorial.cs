using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Battle.Tutorial;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;

namespace Host
{
    // The beast of Tutorial 1 (`--beast tutorial`), built as the game's prefab.
    //   tutorial  TutorialBrain: a Head core and a vital Heart core. While the head lives it only strikes a pose
    //             (TutPose by the avatar's West/East area, TutPoseUp otherwise; nothing lands); once the head is
    //             broken it attacks (SideAttack, UpAttack), turned around in the East/South. Its tile highlight
    //             data hides the heart's part while tutorial 1 points out the head's core and scale.
    public static partial class Beasts
    {
        private static GameObject BuildTutorial(Prefabs prefabs)
        {
            GameObject beastObj = BeastPrefab(prefabs, "Tutorial Beast");
            TutorialBrain brain = beastObj.AddComponent<TutorialBrain>();
            Beast beast = Body(prefabs, beastObj, new Vector2(-1800f, 0f));

            // The head two tiles west of the heart, a scale in front of each.
            var cores = new Dictionary<Vector2Int, string> { { new Vector2Int(-2, 0), "Head" }, { new Vector2Int(0, 0), "Heart" } };
            var scales = new[] { new Vector2Int(-3, 0), new Vector2Int(-1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1), new Vector2Int(1, 0) };
            Dictionary<Vector2Int, Tile> tiles = Tiles(prefabs, beastObj, cores, scales);
            brain.headCore = tiles[new Vector2Int(-2, 0)].GetComponent<TileData>();
            TileData heart = tiles[new Vector2Int(0, 0)].GetComponent<TileData>();
            beast.vitals.Add(heart);
            beastObj.AddComponent<TutorialBeastTileHighlightData>()
                .Set("bodyPartsToHide", tiles.Where(t => t.Key.x >= -1).Select(t => t.Value.gameObject).ToArray());

            // The attacks, which only come once the head is broken, are the heart's.
            Zone(beastObj, "Side", new Vector2(-1875f, 0f), new Vector2(1250f, 4000f), heart);
            Zone(beastObj, "Up", new Vector2(0f, 1500f), new Vector2(5000f, 1000f), heart);

            RuntimeAnimatorController controller = Turning(beastObj, "TurnAround");
            controller.animationClips.Add(Posing("TutPose", "Side"));
            controller.animationClips.Add(Posing("TutPoseUp", "Up"));
            controller.animationClips.Add(PosedAttack("SideAttack", "Side"));
            controller.animationClips.Add(PosedAttack("UpAttack", "Up"));
            return beastObj;
        }

        // A pose that holds out a zone and lands nothing.
        private static AnimationClip Posing(string trigger, string attackName)
        {
            return BeastAnimations.Clip(trigger, 3f, BeastAnimations.Event(0f, nameof(BeastPose.Pose), attackName),
                BeastAnimations.Event(1f, "Signal_TurnSetUp"), BeastAnimations.Event(2.5f, "Signal_TurnResolved"));
        }
    }
}
