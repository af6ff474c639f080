using BeastBreaker.Data;
using BeastBreaker.DebugTools;
using BeastBreaker.Player.StatusEffects;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.InputSystem;

namespace Host
{
    // The Battle scene's debug tools object: the debug key "Debug/Open" opens the tools panel, made from its prefab.
    public static class DebugScene
    {
        public const string OpenAction = "Debug/Open";

        public static void Build(GameObject root, Prefabs prefabs)
        {
            BattleDebugTools tools = root.Add<BattleDebugTools>("Battle Debug Tools");
            tools.Set("viewControllerPrefab", prefabs.Prefab("Debug Tool View").AddComponent<DebugToolViewController>());
            tools.Set("debugKey", new InputAction(OpenAction));

            // The player status effect assets that Add Avatar Status Effect can load here: Hardened (choice 1).
            HardenedStatus hardened = prefabs.Prefab("Hardened").AddComponent<HardenedStatus>();
            hardened.tooltipData = ScriptableObject.CreateInstance<TooltipData>();
            hardened.tooltipData.shortName = "Hardened";
            hardened.icon = new AssetReferenceSprite(Prefabs.Blank);
            Prefabs.Register("Assets/Battle/PlayerStatusEffects/Hardened.prefab", hardened.gameObject);
            // Sluggish (choice 12), a negative effect: half steps for the avatar's own moves.
            SluggishStatus sluggish = prefabs.Prefab("Sluggish").AddComponent<SluggishStatus>();
            sluggish.effectType = StatusEffect.EffectType.Negative;
            sluggish.tooltipData = ScriptableObject.CreateInstance<TooltipData>();
            sluggish.tooltipData.shortName = "Sluggish";
            sluggish.icon = new AssetReferenceSprite(Prefabs.Blank);
            Prefabs.Register("Assets/Battle/PlayerStatusEffects/Sluggish.prefab", sluggish.gameObject);
            // And every other status effect (host/Statuses.cs).
            Loadout.RegisterStatuses(prefabs);
        }
    }
}
