using System.Collections.Generic;
using System.Linq;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Rendering;
using UnityEngine;
using UnityEngine.Animations.Rigging;

namespace Host
{
    // The rigged beasts, built as the game's prefabs.
    //   boar        RiggedBoarBrain: a vital Heart core. Plans Impale Center from the center, Swipe Side from the West/East
    //               triangles, Lunge Top otherwise; turned around in the East/South triangles.
    //   shark       RiggedSharkBrain: vital Front and Back cores, a Tail core, each on its own bone; the back bone is linked
    //               to the tail bone, so the back core's death takes the whole tail (and its barrier fin) with it.
    //               Plans Center Snaps from the center (Back core and Jaw), Corner Bite from the South quadrant (Front
    //               core), Tail Strike from the North (Tail core), Cross Attack when that core is dead; flipped towards
    //               the avatar. Hitting the highlighted dorsal scale (or tail scale) of a held attack gives +1 action
    //               (+15 charge for other weapons than the sword). A Fin Thorn shoots north at every beast turn; the Jaw is a
    //               breakable that never regrows; the Tail Fin is an invulnerable barrier.
    //   riggedfrog  RiggedFrogBrain: a vital Belly core; always plans Back Kick, into the East edge behind it.
    public static partial class Beasts
    {
        private static GameObject BuildBoar(Prefabs prefabs)
        {
            GameObject beastObj = BeastPrefab(prefabs, "Boar");
            beastObj.AddComponent<RiggedBoarBrain>();
            Beast beast = Body(prefabs, beastObj, new Vector2(-1800f, 0f));
            var cores = new Dictionary<Vector2Int, string> { { Vector2Int.zero, "Heart" } };
            var scales = new[] { new Vector2Int(-1, 0), new Vector2Int(1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1) };
            TileData heart = Tiles(prefabs, beastObj, cores, scales)[Vector2Int.zero].GetComponent<TileData>();
            beast.vitals.Add(heart);

            // The tusks impale the center, swipe the west edge or lunge at the north edge (east and south turned around).
            Zone(beastObj, "Impale", Vector2.zero, new Vector2(2500f, 2000f), heart);
            Zone(beastObj, "Swipe", new Vector2(-1875f, 0f), new Vector2(1250f, 4000f), heart);
            Zone(beastObj, "Lunge", new Vector2(0f, 1500f), new Vector2(5000f, 1000f), heart);

            RuntimeAnimatorController controller = Turning(beastObj, "Turned Around");
            controller.animationClips.Add(PosedAttack("Impale Center", "Impale"));
            controller.animationClips.Add(PosedAttack("Swipe Side", "Swipe"));
            controller.animationClips.Add(PosedAttack("Lunge Top", "Lunge"));
            return beastObj;
        }

        private static GameObject BuildShark(Prefabs prefabs)
        {
            GameObject beastObj = BeastPrefab(prefabs, "Shark");
            RiggedSharkBrain brain = beastObj.AddComponent<RiggedSharkBrain>();
            Beast beast = Body(prefabs, beastObj, new Vector2(-1800f, 0f));
            beast.soundEvents = beast.soundEvents.Append(new Beast.SoundEvent { name = "Thorn" }).ToArray();

            // Facing west: jaw, front core, back core, tail core in a row, the dorsal scales and the thorn above, the tail
            // fin at the end.
            var cores = new Dictionary<Vector2Int, string> { { new Vector2Int(-1, 0), "Front Core" }, { new Vector2Int(1, 0), "Back Core" },
                { new Vector2Int(3, 0), "Tail Core" } };
            var scales = new[] { new Vector2Int(-2, 0), new Vector2Int(0, 0), new Vector2Int(2, 0), new Vector2Int(4, 0), new Vector2Int(-1, 1),
                new Vector2Int(0, 1), new Vector2Int(1, 1), new Vector2Int(3, 1), new Vector2Int(-1, -1), new Vector2Int(0, -1), new Vector2Int(1, -1) };
            Dictionary<Vector2Int, Tile> tiles = Tiles(prefabs, beastObj, cores, scales);
            TileData At(int x, int y) => tiles[new Vector2Int(x, y)].GetComponent<TileData>();
            brain.coreBody1 = At(-1, 0);
            brain.coreBody2 = At(1, 0);
            brain.coreTail = At(3, 0);
            brain.dorsalScale1 = Named(At(-1, 1), "Dorsal 1");
            brain.dorsalScale2 = Named(At(1, 1), "Dorsal 2");
            brain.tailScale1 = Named(At(3, 1), "Tail Scale");
            beast.vitals.Add(brain.coreBody1);
            beast.vitals.Add(brain.coreBody2);
            brain.actionsTooltipData = ScriptableObject.CreateInstance<TooltipData>();
            brain.actionsTooltipData.shortName = "+1 Action";
            brain.chargeTooltipData = ScriptableObject.CreateInstance<TooltipData>();
            brain.chargeTooltipData.shortName = "+15 Charge";

            // The jaw breaks in two hits and never regrows; the tail fin takes no damage.
            TileData jaw = Part<BeastBreakable>(Named(At(-2, 0), "Jaw"), TileType.Breakable);
            jaw.baseHealth = 2;
            Part<BeastBarrier>(Named(At(4, 0), "Tail Fin"), TileType.Barrier);

            // The back bone (back core and its scales) and the tail bone, linked from the back bone.
            BeastBone back = Bone(beastObj, "Back Bone", tiles, at => at.x == 1 || at.x == 2);
            back.linkedBones.Add(Bone(beastObj, "Tail Bone", tiles, at => at.x >= 3));

            // The fin thorn shoots at the north edge above it at every beast turn, then regrows like a scale.
            TileData thornTile = Named(At(0, 1), "Fin Thorn");
            thornTile.type = TileType.Thorn;
            BeastThorn thorn = thornTile.gameObject.AddComponent<BeastThorn>();
            thorn.attack = Zone(thornTile.gameObject, "Thorn Spike", new Vector2(0f, 1250f), new Vector2(1500f, 1000f));
            thorn.Set("thornVisuals", new[] { thornTile.tile.innerTile.gameObject }).Set("thornVisualTarget", new Vector2(0f, 1200f));

            // Unflipped: the bite in the south-west corner, the snaps over the center, the tail strike in the north-east
            // corner, the cross attack over the south-west quadrant.
            brain.flipConstraint = beastObj.Add<FlipConstraint>("Flip");
            Zone(beastObj, "Corner Bite", new Vector2(-1500f, -1250f), new Vector2(2000f, 1500f), brain.coreBody1);
            Zone(beastObj, "Center Snaps", Vector2.zero, new Vector2(2500f, 2000f), brain.coreBody2, jaw);
            Zone(beastObj, "Tail Strike", new Vector2(1500f, 1250f), new Vector2(2000f, 1500f), brain.coreTail);
            Zone(beastObj, "Cross Attack", new Vector2(-1250f, -1000f), new Vector2(2500f, 2000f));

            RuntimeAnimatorController controller = BeastAnimations.Common();
            foreach (string attack in new[] { "Corner Bite", "Center Snaps", "Tail Strike", "Cross Attack" })
            {
                controller.animationClips.Add(PosedAttack("Play " + attack, attack));
            }
            // A trigger scale hit while the attack is held opens it: the opened attack, posed as the flips stand then.
            controller.animationClips.Add(PosedAttack("Open Corner Bite", "Corner Bite"));
            controller.animationClips.Add(PosedAttack("Open Tail Strike", "Tail Strike"));
            beastObj.GetComponent<Animator>().runtimeAnimatorController = controller;
            beastObj.AddComponent<RigPose>().flipConstraint = brain.flipConstraint;
            return beastObj;
        }

        private static GameObject BuildRiggedFrog(Prefabs prefabs)
        {
            GameObject beastObj = BeastPrefab(prefabs, "Rigged Frog");
            beastObj.AddComponent<RiggedFrogBrain>();
            Beast beast = Body(prefabs, beastObj, new Vector2(-1800f, 0f));
            var cores = new Dictionary<Vector2Int, string> { { Vector2Int.zero, "Belly" } };
            var scales = new[] { new Vector2Int(-1, 0), new Vector2Int(1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1) };
            TileData belly = Tiles(prefabs, beastObj, cores, scales)[Vector2Int.zero].GetComponent<TileData>();
            beast.vitals.Add(belly);
            Zone(beastObj, "Back Kick", new Vector2(1875f, 0f), new Vector2(1250f, 4000f), belly);
            RuntimeAnimatorController controller = BeastAnimations.Common();
            controller.animationClips.Add(BeastAnimations.Attack("Play Back Kick Animation", "Back Kick"));
            beastObj.GetComponent<Animator>().runtimeAnimatorController = controller;
            return beastObj;
        }

        private static TileData Named(TileData tile, string name)
        {
            tile.name = name;
            return tile;
        }

        // A scale tile made into another part: its scale components give way to the part's own.
        private static TileData Part<T>(TileData tile, TileType type) where T : BeastPart
        {
            Object.DestroyImmediate(tile.GetComponent<BeastScale>());
            Object.DestroyImmediate(tile.GetComponent<TileDamageEffect>());
            Prefabs.AddInEditor<T>(tile.gameObject);
            tile.type = type;
            return tile;
        }

        // A bone of its own for the tiles chosen by their grid place.
        private static BeastBone Bone(GameObject beastObj, string name, Dictionary<Vector2Int, Tile> tiles, System.Func<Vector2Int, bool> pick)
        {
            BeastBone bone = beastObj.Add<BeastBone>(name);
            foreach (var pair in tiles.Where(p => pick(p.Key)))
            {
                pair.Value.transform.SetParent(bone.transform, false);
            }
            return bone;
        }
    }

    // FlipPose for a rig that carries thorns: the clips pose the beast's own attack zones (the thorns' bursts stay as
    // they are), mirrored across the beast's axes as the flip constraint says.
    public class RigPose : MonoBehaviour
    {
        public FlipConstraint flipConstraint;
        private readonly Dictionary<BeastAttack, Vector3> rest = new Dictionary<BeastAttack, Vector3>();

        private void Awake()
        {
            foreach (BeastAttack attack in GetComponentsInChildren<BeastAttack>(true).Where(a => a.transform.parent == transform))
            {
                rest[attack] = attack.transform.localPosition;
            }
        }

        public void Pose(string attackName)
        {
            Vector3 flip = new Vector3(flipConstraint.data.flipHorizontally ? -1f : 1f, flipConstraint.data.flipVertically ? -1f : 1f, 1f);
            foreach (var pair in rest)
            {
                pair.Key.gameObject.SetActive(pair.Key.name == attackName);
                pair.Key.transform.localPosition = Vector3.Scale(pair.Value, flip);
            }
        }
    }
}
