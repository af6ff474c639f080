using System.Collections.Generic;
using System.Linq;
using BeastBreaker;
using BeastBreaker.Battle.StatusFields;
using BeastBreaker.Battle.StatusFields.Effects;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Brains;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;

namespace Host
{
    // The beasts the start offers besides the starter beast, built as the game's prefabs.
    //   tiger   TigerBrain: a vital Heart core and a Pelvis core; plans CenterAttack (CenterAttack2 once the
    //           pelvis is dead), SideRush or BottomBat by the avatar's area, turned around in the East/North.
    //   turtle  TurtleBrain: a vital Head core and two shell cores; plans AttackCenter, AttackLeft or AttackUp_L/_R
    //           by the avatar's area (turned around in the East/South), and HeadRetract every other turn from
    //           its third while both shell cores live. Its two northern shell scales are grindable.
    public static partial class Beasts
    {
        private const float Size = 300f;

        public static GameObject Build(Prefabs prefabs, string name)
        {
            switch (name)
            {
                case "tiger": return BuildTiger(prefabs);
                case "turtle": return BuildTurtle(prefabs);
                case "boar": return BuildBoar(prefabs);
                case "shark": return BuildShark(prefabs);
                case "riggedfrog": return BuildRiggedFrog(prefabs);
                case "frog": return BuildFrog(prefabs);
                case "octopus": return BuildOctopus(prefabs);
                case "test": return BuildTest(prefabs);
                case "tutorial": return BuildTutorial(prefabs);
                default: throw new System.ArgumentException("Unknown beast: " + name);
            }
        }

        private static GameObject BuildTiger(Prefabs prefabs)
        {
            GameObject beastObj = BeastPrefab(prefabs, "Tiger");
            TigerBrain brain = beastObj.AddComponent<TigerBrain>();
            Beast beast = Body(prefabs, beastObj, new Vector2(-1800f, 0f));

            // A row of tiles: the Heart in the middle, the Pelvis two tiles east of it.
            var cores = new Dictionary<Vector2Int, string> { { new Vector2Int(0, 0), "Heart" }, { new Vector2Int(2, 0), "Pelvis" } };
            var scales = new[] { new Vector2Int(-1, 0), new Vector2Int(1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1),
                new Vector2Int(2, 1), new Vector2Int(2, -1), new Vector2Int(3, 0) };
            Dictionary<Vector2Int, Tile> tiles = Tiles(prefabs, beastObj, cores, scales);
            TileData heart = tiles[new Vector2Int(0, 0)].GetComponent<TileData>();
            brain.corePelvis = tiles[new Vector2Int(2, 0)].GetComponent<TileData>();
            beast.vitals.Add(heart);
            // Each core scatters an equal share of the beast's motes when it dies.
            heart.gameObject.AddComponent<BeastBreaker.Pickups.MoteDropper>();
            brain.corePelvis.gameObject.AddComponent<BeastBreaker.Pickups.MoteDropper>();

            // The attack zones, named as the clips trigger them; the Pose event holds out one of them.
            Zone(beastObj, "Center", Vector2.zero, new Vector2(2500f, 2000f), brain.corePelvis);
            Zone(beastObj, "Rush", new Vector2(-1875f, 0f), new Vector2(1250f, 4000f), heart);
            Zone(beastObj, "Bat", new Vector2(0f, -1500f), new Vector2(5000f, 1000f), heart);
            FieldZone(prefabs, beastObj, "Ember Field", Vector2.zero, 1000f, heart);

            RuntimeAnimatorController controller = Turning(beastObj, "Turned Around");
            controller.animationClips.Add(PosedAttack("CenterAttack", "Center"));
            controller.animationClips.Add(PosedAttack("CenterAttack2", "Ember Field"));
            controller.animationClips.Add(PosedAttack("SideRush", "Rush"));
            controller.animationClips.Add(PosedAttack("BottomBat", "Bat"));
            return beastObj;
        }

        private static GameObject BuildTurtle(Prefabs prefabs)
        {
            GameObject beastObj = BeastPrefab(prefabs, "Turtle");
            TurtleBrain brain = beastObj.AddComponent<TurtleBrain>();
            Beast beast = Body(prefabs, beastObj, new Vector2(-1800f, 0f));

            // The head two tiles west of the shell's middle, a shell core north and south of it.
            var cores = new Dictionary<Vector2Int, string> { { new Vector2Int(-2, 0), "Head" }, { new Vector2Int(0, 1), "Shell L" }, { new Vector2Int(0, -1), "Shell R" } };
            var scales = new[] { new Vector2Int(-1, 0), new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(-1, 1), new Vector2Int(-1, -1),
                new Vector2Int(1, 1), new Vector2Int(1, -1) };
            Dictionary<Vector2Int, Tile> tiles = Tiles(prefabs, beastObj, cores, scales);
            brain.headCore = tiles[new Vector2Int(-2, 0)].GetComponent<TileData>();
            brain.shellLCore = tiles[new Vector2Int(0, 1)].GetComponent<TileData>();
            brain.shellRCore = tiles[new Vector2Int(0, -1)].GetComponent<TileData>();
            beast.vitals.Add(brain.headCore);
            // The shell's smooth northern scales: a slash meeting them at a shallow angle grinds along them.
            tiles[new Vector2Int(-1, 1)].GetComponent<TileData>().isGrindable = true;
            tiles[new Vector2Int(1, 1)].GetComponent<TileData>().isGrindable = true;

            // The head bites west or across the center; each shell half slams its northern corner.
            Zone(beastObj, "Center", Vector2.zero, new Vector2(2000f, 1600f), brain.headCore);
            Zone(beastObj, "Left", new Vector2(-1875f, 0f), new Vector2(1250f, 4000f), brain.headCore);
            Zone(beastObj, "Up_L", new Vector2(-1000f, 1300f), new Vector2(2000f, 1000f), brain.shellLCore);
            Zone(beastObj, "Up_R", new Vector2(1000f, 1300f), new Vector2(2000f, 1000f), brain.shellRCore);

            RuntimeAnimatorController controller = Turning(beastObj, "TurnAround");
            controller.animationClips.Add(PosedAttack("AttackCenter", "Center"));
            controller.animationClips.Add(PosedAttack("AttackLeft", "Left"));
            controller.animationClips.Add(PosedAttack("AttackUp_L", "Up_L"));
            controller.animationClips.Add(PosedAttack("AttackUp_R", "Up_R"));
            // The head pulled into the shell: no zone held out, nothing lands.
            controller.animationClips.Add(BeastAnimations.Clip("HeadRetract", 3f, BeastAnimations.Event(0f, nameof(BeastPose.Pose), ""),
                BeastAnimations.Event(1f, "Signal_TurnSetUp"), BeastAnimations.Event(2.5f, "Signal_TurnResolved")));
            return beastObj;
        }

        // The beast's prefab, under the name its identity shows.
        private static GameObject BeastPrefab(Prefabs prefabs, string name)
        {
            prefabs.beastIdentity.name = name;
            prefabs.beastIdentity.displayName = name;
            return prefabs.Prefab(name);
        }

        // The beast's animator controller, its clips still to add, with the bool the brain sets to turn it round and
        // the pose that holds out the zone of each clip, turned round with it.
        private static RuntimeAnimatorController Turning(GameObject beastObj, string turnParameter)
        {
            RuntimeAnimatorController controller = BeastAnimations.Common();
            controller.parameters.Add(new AnimatorControllerParameter { name = turnParameter, type = AnimatorControllerParameterType.Bool });
            beastObj.GetComponent<Animator>().runtimeAnimatorController = controller;
            beastObj.AddComponent<BeastPose>().turnParameter = turnParameter;
            return controller;
        }

        // The beast's root components, as on the starter beast.
        private static Beast Body(Prefabs prefabs, GameObject beastObj, Vector2 spawnPoint)
        {
            Beast beast = beastObj.AddComponent<Beast>();
            beastObj.AddComponent<AvatarSpawnPoints>().Set("ambushPoint", spawnPoint).Set("unawarePoint", spawnPoint);
            beast.identity = prefabs.beastIdentity;
            beast.soundEvents = new[] { "Attack", "Roar", "Step" }.Select(n => new Beast.SoundEvent { name = n }).ToArray();
            beast.shakeEvents = new Beast.ShakeEvent[0];
            beast.particleAttacks = new Beast.ParticleAttack[0];
            beast.vitals = new List<TileData>();
            return beast;
        }

        // Square tiles on a grid under the beast's bone, each adjacent to its four grid neighbours.
        private static Dictionary<Vector2Int, Tile> Tiles(Prefabs prefabs, GameObject beastObj, Dictionary<Vector2Int, string> cores, Vector2Int[] scales)
        {
            GameObject bone = beastObj.Child("Bone");
            bone.AddComponent<BeastBone>();
            var tiles = new Dictionary<Vector2Int, Tile>();
            foreach (var core in cores)
            {
                tiles[core.Key] = prefabs.BuildTile(bone, core.Value, (Vector2)core.Key * Size, Size / 2f, true);
            }
            foreach (Vector2Int at in scales)
            {
                tiles[at] = prefabs.BuildTile(bone, $"Scale {at.x},{at.y}", (Vector2)at * Size, Size / 2f, false);
            }
            var adjacency = beastObj.GetComponent<TileAdjacencyMatrix>();
            foreach (var pair in tiles)
            {
                var entry = new TileAdjacencyMatrix.TileAdjacency { tile = pair.Value };
                entry.adjacentTiles.AddRange(tiles.Where(o => Mathf.Abs(o.Key.x - pair.Key.x) + Mathf.Abs(o.Key.y - pair.Key.y) == 1).Select(o => o.Value));
                adjacency.adjacencies.Add(entry);
            }
            return tiles;
        }

        // A damage zone: a box that hurts the avatar standing in it while its attacking tiles live.
        private static BeastAttack Zone(GameObject beastObj, string name, Vector2 center, Vector2 size, params TileData[] attackingTiles)
        {
            GameObject go = beastObj.Child(name);
            go.transform.localPosition = center;
            go.AddComponent<BoxCollider2D>().size = size;
            BeastAttack attack = Prefabs.AddInEditor<BeastAttack>(go);
            attack.attackingTiles = attackingTiles.ToList();
            go.AddComponent<MeshGenerator>().outline = Rectangle(size / 2f);
            return attack;
        }

        // A status-field zone: its attack leaves a field of embers that burns the avatar for 1 when it begins
        // choosing an action inside.
        private static BeastAttack FieldZone(Prefabs prefabs, GameObject beastObj, string name, Vector2 center, float radius, params TileData[] attackingTiles)
        {
            GameObject go = beastObj.Child(name);
            go.transform.localPosition = center;
            go.AddComponent<CircleCollider2D>().radius = radius;
            go.AddComponent<TileShape_Circle>().radius = radius;
            BeastAttack attack = Prefabs.AddInEditor<BeastAttack>(go);
            attack.attackingTiles = attackingTiles.ToList();
            attack.attackType = BeastAttack.AttackType.StatusField;
            attack.statusFieldPrefab = StatusFieldPrefab(prefabs, name);
            go.AddComponent<MeshGenerator>().outline = go.GetComponent<TileShape_Circle>().GetInnerOutline();
            return attack;
        }

        private static StatusField StatusFieldPrefab(Prefabs prefabs, string name)
        {
            GameObject go = prefabs.Prefab(name);
            go.layer = (int)GameLayer.DamageZone;
            StatusField field = go.AddComponent<StatusField>();
            field.areaCollider = go.AddComponent<CircleCollider2D>();
            field.areaCollider.isTrigger = true;
            field.areaOutlineSprite = go.Add<SpriteRenderer>("Outline").transform;
            field.iconSpriteRenderer = go.Add<SpriteRenderer>("Icon");
            field.visualsParent = go.Child("Visuals");
            field.tooltip = ScriptableObject.CreateInstance<TooltipData>();
            field.tooltip.shortName = name;
            go.Add<ReduceHealthEffect>("Burn");
            return field;
        }

        private static List<Vector2> Rectangle(Vector2 half)
        {
            return new List<Vector2> { new Vector2(-half.x, -half.y), new Vector2(-half.x, half.y), new Vector2(half.x, half.y), new Vector2(half.x, -half.y) };
        }

        private static AnimationClip PosedAttack(string trigger, string attackName)
        {
            AnimationClip clip = BeastAnimations.Attack(trigger, attackName);
            clip.events.Insert(0, BeastAnimations.Event(0f, nameof(BeastPose.Pose), attackName));
            return clip;
        }
    }

    // What the beast's clips animate besides their events, in place of their curves: the pose holds out one attack
    // zone (the others' objects are switched off), turned half round about the beast when the turn bool is set.
    public class BeastPose : MonoBehaviour
    {
        public string turnParameter;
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
            bool turned = GetComponent<Animator>().GetBool(turnParameter);
            foreach (var pair in rest)
            {
                pair.Key.gameObject.SetActive(pair.Key.name == attackName);
                pair.Key.transform.localPosition = turned ? -pair.Value : pair.Value;
            }
        }
    }
}
