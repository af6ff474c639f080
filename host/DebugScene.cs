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

            // The one player status effect asset that Add Avatar Status Effect can load here (choice 1).
            HardenedStatus hardened = prefabs.Prefab("Hardened").AddComponent<HardenedStatus>();
            hardened.tooltipData = ScriptableObject.CreateInstance<TooltipData>();
            hardened.tooltipData.shortName = "Hardened";
            hardened.icon = new AssetReferenceSprite(Prefabs.Blank);
            Prefabs.Register("Assets/Battle/PlayerStatusEffects/Hardened.prefab", hardened.gameObject);
        }
    }
}
