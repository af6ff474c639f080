using System.Collections.Generic;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Tiles;
using UnityEngine;
using UnityEngine.Animations.Rigging;

namespace Host
{
    // The octopus (`--beast octopus`), built as the game's prefab.
    //   octopus  OctopusBrain: a vital Head core with three tentacle cores hanging on each side (L1/R1 innermost).
    //            Its plans alternate side and top turns: AttackCenter from the center while both third tentacles
    //            live; on side turns AttackLeft/AttackRight toward the avatar's side (the other side's mirrored
    //            when that side's first two tentacles are dead); on top turns AttackTop while both first tentacles
    //            live (mirrored south when the avatar is there); else AttackBackup, mirrored to the avatar's
    //            quadrant. Its flip constraint mirrors the pose; the tile transitioner spins the flipped tiles.
    public static partial class Beasts
    {
        private static GameObject BuildOctopus(Prefabs prefabs)
        {
            GameObject beastObj = BeastPrefab(prefabs, "Octopus");
            OctopusBrain brain = beastObj.AddComponent<OctopusBrain>();
            Beast beast = Body(prefabs, beastObj, new Vector2(-1800f, 0f));

            // The head over a row of tentacles: L1-L3 going west, R1-R3 going east.
            var cores = new Dictionary<Vector2Int, string> { { new Vector2Int(0, 0), "Head" } };
            for (int i = 1; i <= 3; i++)
            {
                cores[new Vector2Int(-i, -1)] = "Tentacle L" + i;
                cores[new Vector2Int(i, -1)] = "Tentacle R" + i;
            }
            var scales = new[] { new Vector2Int(-1, 0), new Vector2Int(1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1) };
            Dictionary<Vector2Int, Tile> tiles = Tiles(prefabs, beastObj, cores, scales);
            TileData head = tiles[new Vector2Int(0, 0)].GetComponent<TileData>();
            beast.vitals.Add(head);
            brain.tentacleL1 = tiles[new Vector2Int(-1, -1)].GetComponent<TileData>();
            brain.tentacleL2 = tiles[new Vector2Int(-2, -1)].GetComponent<TileData>();
            brain.tentacleL3 = tiles[new Vector2Int(-3, -1)].GetComponent<TileData>();
            brain.tentacleR1 = tiles[new Vector2Int(1, -1)].GetComponent<TileData>();
            brain.tentacleR2 = tiles[new Vector2Int(2, -1)].GetComponent<TileData>();
            brain.tentacleR3 = tiles[new Vector2Int(3, -1)].GetComponent<TileData>();
            brain.flipConstraint = beastObj.Add<FlipConstraint>("Flip");

            // Each side's first two tentacles sweep their edge (either one suffices); the third pair clamps the
            // center; the first pair slams the north band; the head's backup lunges into the south-east quadrant.
            Zone(beastObj, "Left", new Vector2(-1875f, 0f), new Vector2(1250f, 4000f), brain.tentacleL1, brain.tentacleL2).numAttackingEntitiesNecessary = 1;
            Zone(beastObj, "Right", new Vector2(1875f, 0f), new Vector2(1250f, 4000f), brain.tentacleR1, brain.tentacleR2).numAttackingEntitiesNecessary = 1;
            Zone(beastObj, "Center", Vector2.zero, new Vector2(2500f, 2000f), brain.tentacleL3, brain.tentacleR3);
            Zone(beastObj, "Top", new Vector2(0f, 1500f), new Vector2(5000f, 1000f), brain.tentacleL1, brain.tentacleR1);
            Zone(beastObj, "Backup", new Vector2(1250f, -1000f), new Vector2(2500f, 2000f), head);

            RuntimeAnimatorController controller = BeastAnimations.Common();
            foreach (string attack in new[] { "Center", "Left", "Right", "Top", "Backup" })
            {
                controller.animationClips.Add(PosedAttack("Attack" + attack, attack));
            }
            beastObj.GetComponent<Animator>().runtimeAnimatorController = controller;
            beastObj.AddComponent<FlipPose>().flipConstraint = brain.flipConstraint;
            beast.tileTransitioner = beastObj.AddComponent<BeastTileTransitioner>()
                .Set("delayCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("movementCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            return beastObj;
        }
    }

    // BeastPose for a rig with a flip constraint: the pose holds out one attack zone, mirrored across the beast's
    // vertical and/or horizontal axis as the constraint says.
    public class FlipPose : MonoBehaviour
    {
        public FlipConstraint flipConstraint;
        private readonly Dictionary<BeastAttack, Vector3> rest = new Dictionary<BeastAttack, Vector3>();

        private void Awake()
        {
            foreach (BeastAttack attack in GetComponentsInChildren<BeastAttack>(true))
            {
                rest[attack] = attack.transform.localPosition;
            }
        }

        public void Pose(string attackName)
        {
            FlipConstraintData flip = flipConstraint.data;
            foreach (var pair in rest)
            {
                pair.Key.gameObject.SetActive(pair.Key.name == attackName);
                pair.Key.transform.localPosition = new Vector3(flip.flipHorizontally ? -pair.Value.x : pair.Value.x,
                    flip.flipVertically ? -pair.Value.y : pair.Value.y, pair.Value.z);
            }
        }
    }
}
