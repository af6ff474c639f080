using System.Collections.Generic;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.Animations.Rigging;

namespace Host
{
    // The frog (`--beast frog`), built as the game's prefab.
    //   frog  FrogBrain: a vital Belly core, two eye cores that blink when hit, a front foot and two hind feet
    //         (cores) and two croaker scales. Spits a field when none is out, HopDown from the North/South
    //         triangle followed by AttackSide, else AttackSide (SideSwipe once the front foot is dead, Croak once
    //         all feet are); Croak as its belly falls under 60%, 30% and 10%. Its flip constraint mirrors the whole
    //         pose towards the avatar; the croakers come back after every beast turn.
    public static partial class Beasts
    {
        private static GameObject BuildFrog(Prefabs prefabs)
        {
            GameObject beastObj = BeastPrefab(prefabs, "Frog");
            FrogBrain brain = beastObj.AddComponent<FrogBrain>();
            Beast beast = Body(prefabs, beastObj, new Vector2(-1800f, 0f));

            // Facing east: the belly in the middle, the head and eyes east, the hind feet west, a croaker each side.
            var cores = new Dictionary<Vector2Int, string> { { new Vector2Int(0, 0), "Belly" }, { new Vector2Int(2, 1), "Eye L" },
                { new Vector2Int(2, -1), "Eye R" }, { new Vector2Int(1, -1), "Front Foot" }, { new Vector2Int(-1, 1), "Hind Foot L" },
                { new Vector2Int(-1, -1), "Hind Foot R" } };
            var scales = new[] { new Vector2Int(1, 0), new Vector2Int(2, 0), new Vector2Int(1, 1), new Vector2Int(-1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1) };
            Dictionary<Vector2Int, Tile> tiles = Tiles(prefabs, beastObj, cores, scales);
            TileData At(int x, int y) => tiles[new Vector2Int(x, y)].GetComponent<TileData>();
            brain.mainCore = At(0, 0);
            brain.mainCore.baseHealth = 10;
            brain.leftEye = At(2, 1);
            brain.rightEye = At(2, -1);
            brain.attackSideFoot = At(1, -1);
            brain.sideSwipeFootL = At(-1, 1);
            brain.sideSwipeFootR = At(-1, -1);
            brain.croakers = new List<TileData> { At(0, 1), At(0, -1) };
            At(0, 1).name = "Croaker L";
            At(0, -1).name = "Croaker R";
            beast.vitals.Add(brain.mainCore);
            brain.mainCore.gameObject.AddComponent<BeastBreaker.Pickups.MoteDropper>();
            brain.tooltipData = ScriptableObject.CreateInstance<TooltipData>();
            brain.tooltipData.shortName = "Blink";

            // Unflipped: the side attack and the swipe east, the hop south, the spit north-east; the croak around the
            // frog while both croakers live. The flip constraint mirrors the pose (FlipPose, Beasts.Octopus.cs).
            brain.flipConstraint = beastObj.Add<FlipConstraint>("Flip");
            Zone(beastObj, "Side", new Vector2(1875f, 0f), new Vector2(1250f, 4000f), brain.attackSideFoot);
            Zone(beastObj, "Swipe", new Vector2(1500f, 0f), new Vector2(2000f, 2400f), brain.sideSwipeFootL, brain.sideSwipeFootR);
            Zone(beastObj, "Hop", new Vector2(0f, -1500f), new Vector2(5000f, 1000f), brain.mainCore);
            Zone(beastObj, "Croak", Vector2.zero, new Vector2(2500f, 2000f), brain.croakers.ToArray());
            FieldZone(prefabs, beastObj, "Spit", new Vector2(1500f, 800f), 1000f, brain.mainCore);

            // Between the poses the tiles fly back into place, spinning through an axis whose flip changed.
            beast.tileTransitioner = beastObj.AddComponent<BeastTileTransitioner>()
                .Set("delayCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Set("movementCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));

            RuntimeAnimatorController controller = BeastAnimations.Common();
            // The eyes' triggers drive a layer of their own in the game; the one-layer stand-in keeps them as parameters.
            foreach (string eye in new[] { "Open Left", "Open Right", "Blink Left", "Blink Right" })
            {
                controller.parameters.Add(new AnimatorControllerParameter { name = eye, type = AnimatorControllerParameterType.Trigger });
            }
            controller.animationClips.Add(PosedAttack("Play AttackSide", "Side"));
            controller.animationClips.Add(PosedAttack("Play SideSwipe", "Swipe"));
            controller.animationClips.Add(PosedAttack("Play HopDown", "Hop"));
            controller.animationClips.Add(PosedAttack("Play Croak", "Croak"));
            controller.animationClips.Add(PosedAttack("Play Spit", "Spit"));
            beastObj.GetComponent<Animator>().runtimeAnimatorController = controller;
            beastObj.AddComponent<FlipPose>().flipConstraint = brain.flipConstraint;
            return beastObj;
        }
    }
}
