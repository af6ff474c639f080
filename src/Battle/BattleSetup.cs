/*
 * Boots a battle scene from scene data. OnReceivedData autosaves unless a save was just loaded,
 * then fills a fresh BattleConfig from the expedition, the tracking data and the avatar's
 * equipment, letting the quest override weapons, armor and companions. It passes that config to
 * Execute. Execute picks the biome and beast, with the quest's taking precedence, and selects the
 * weapon view controller. It then queues addressable loads in the Battle group whose callbacks
 * fill a shared BattleSetupData. The fields filled by callbacks are complete only after
 * WaitUntilLoaded returns, and only then does FightManager.StartFight receive the data.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Data;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Player;
using BeastBreaker.Player.Weapons;
using BeastBreaker.Save;
using BeastBreaker.Shared.Tutorial;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using static BeastBreaker.FightManager;

namespace BeastBreaker.Battle
{
    public class BattleSetup : MonoBehaviour, ISceneDataReceiver
    {
        [SerializeField] private AssetReferenceAvatar avatarPrefab;

        /// <summary>
        /// There is one view controller per weapon type; Execute hands one of them to the fight
        /// according to config.weaponType.
        /// </summary>
        [SerializeField, Header("Weapon Choice")] private SwordViewController swordViewController;
        [SerializeField] private BowViewController bowViewController;
        [SerializeField] private DaggerViewController daggerViewController;
        [SerializeField] private HammerViewController hammerViewController;
        [SerializeField] private SpellbookViewController spellbookViewController;

        /// <summary>
        /// Being async void, this cannot be awaited by its caller; the autosave, config building
        /// and Execute continue on their own after the first await.
        /// </summary>
        public async void OnReceivedData(SceneData data)
        {
            Debug.Log("Beginning to bootstrop Battle scene in BattleSetup");
            BattleConfig config = ScriptableObject.CreateInstance<BattleConfig>();

            TrackingData trackingData = data.GetData<TrackingData>();
            SceneTransitioner.SceneTransitionMetadata metadata = data.GetData<SceneTransitioner.SceneTransitionMetadata>();
            // Missing metadata is treated like a fresh entry and autosaves; only a just-loaded
            // save skips the autosave.
            if (metadata == null || !metadata.justLoadedSave)
            {
                // Autosave hooks
                Debug.Log("Autosaving during battle setup");
                await SaveSystem.I.AutosaveBattle(trackingData, false);
            }
            else
            {
                Debug.Log("Skipping battle autosave since save was just loaded");
            }

            AvatarData avatarData = GlobalGameData.I.avatarData;

            config.biome = GlobalGameData.I.selectedExpedition.biome;
            config.beast = trackingData.beastIdentity;
            config.consumables = trackingData.consumables;
            config.essence = trackingData.essenceData;
            config.quest = GlobalGameData.I.selectedExpedition.quest;
            config.snailCharms = avatarData.equipment.equippedSnails.ToArray();

            bool usingQuest = config.quest != null;
            // Example: a quest with enableForceWeaponType and forceWeaponType Bow yields Bow even
            // if the avatar selected Sword; without a quest the avatar's selection is used.
            config.weaponType = usingQuest && config.quest.enableForceWeaponType ? config.quest.forceWeaponType : avatarData.equipment.selectedWeapon;
            // A non-empty forceWeapons list outranks both the forced type and the selected weapon.
            if (usingQuest && config.quest.forceWeapons.Length > 0)
            {
                config.weapons = config.quest.forceWeapons;
                // Override the setting above
                config.weaponType = config.weapons[0].weaponType;
            }
            else
            {
                // Equipped weapons are looked up with the type chosen above, so a type forced by
                // the quest gets the player's weapons of that type.
                config.weapons = avatarData.equipment.GetEquippedWeapons(config.weaponType).ToArray();
            }
            
            // Quest armor replaces the equipped set only when forceArmor is set; a null here means
            // Execute loads no armor prefab.
            config.armorSet = usingQuest && config.quest.forceArmor != null ? config.quest.forceArmor : avatarData.equipment.equippedArmorSet;

            config.companions = GetCompanions(config.quest);

            // A fight the player started has no intro; any other fight gets the ambush intro,
            // though Execute may still change this to NoIntro.
            IntroMode introMode = trackingData.didPlayerStartFight ? IntroMode.NoIntro : IntroMode.AmbushIntro;

            Debug.Log("Executing battle setup");
            await Execute(config, introMode, data);
        }

        /// <summary>
        /// Returns the player's selected companions when there is no quest or the quest forces
        /// none; otherwise it returns the forced list. Example: forced companions A and B with
        /// forceOnlyUpgradedCompanions, where only B is in GetFinalBossCompanions, gives just B.
        /// </summary>
        private CompanionData[] GetCompanions(QuestData quest)
        {
            if (quest == null || quest.forceCompanions.Length == 0)
            {
                return GlobalGameData.I.avatarData.selectedCompanions.ToArray();
            }

            // Only allow companions if they are upgraded
            if (quest.forceOnlyUpgradedCompanions)
            {
                // This filter can leave the array empty, and then the battle has no companions.
                return quest.forceCompanions.Where(
                    c => GlobalGameData.I.avatarData.GetFinalBossCompanions().Contains(c)
                ).ToArray();
            }

            return quest.forceCompanions.ToArray();
        }

        public async Task Execute(BattleConfig config, IntroMode introMode, SceneData sceneData)
        {
            TrackingData trackingData = sceneData.GetData<TrackingData>();
            
            // The quest's biome and beast replace the ones taken from the expedition, even though
            // config.biome was already filled in.
            BiomeData biome = config.quest != null ? config.quest.biome : config.biome;
            BeastIdentity beast =  config.quest != null ? config.quest.beastIdentity : config.beast;

            BattleSetupData battleData = new BattleSetupData()
            {
                biome = biome,
                introMode = introMode,
                sceneData = sceneData,
                stats = trackingData.beastStats,
                beastAppearance = biome.GetBeastAppearance(beast.element.type)
            };

            QuestData quest = config.quest;
            // A tutorial is used only when its key is valid and the save is not New Game Plus, and
            // any tutorial forces NoIntro whatever mode the caller passed in.
            if (quest != null && quest.battleTutorial.RuntimeKeyIsValid() && !GlobalGameData.I.avatarData.isNewGamePlus)
            {
                BBAssetManager.I.Load(quest.battleTutorial, (GameObject asset) =>
                {
                    battleData.tutorialControllerPrefab = asset.GetComponent<TutorialController>();
                }, group: BBAssetGroup.Battle, debugPurpose: $"battle tutorial for quest \"{quest.name}\"");

                // Force no intro if a tutorial is present
                battleData.introMode = IntroMode.NoIntro;
            }

            switch (config.weaponType)
            {
                case WeaponType.Sword:
                    battleData.weaponViewController = swordViewController;
                    break;
                case WeaponType.Bow:
                    battleData.weaponViewController = bowViewController;
                    break;
                case WeaponType.Hammer:
                    battleData.weaponViewController = hammerViewController;
                    break;
                case WeaponType.Dagger:
                    battleData.weaponViewController = daggerViewController;
                    break;
                case WeaponType.Spellbook:
                    battleData.weaponViewController = spellbookViewController;
                    break;
            }
            // Weapons are given to the view controller immediately, before any asset load below
            // has finished.
            battleData.weaponViewController.SetEquipment(config.weapons);

            // Each Load only queues work, and its callback writes into battleData whenever that
            // asset finishes.
            BBAssetManager.I.Load<GameObject>(avatarPrefab, (GameObject asset) =>
            {
                battleData.avatarPrefab = asset.GetComponent<BeastBreaker.Player.Avatar>();
            }, group: BBAssetGroup.Battle, debugPurpose: "avatar prefab");
            BBAssetManager.I.Load<GameObject>(beast.battlePrefab, (GameObject asset) =>
            {
                battleData.beastPrefab = asset;
            }, group: BBAssetGroup.Battle, debugPurpose: $"battle prefab for beast \"{beast.name}\"");
            BBAssetManager.I.Load<GameObject>(biome.arenaBackground, (GameObject asset) =>
            {
                battleData.arenaPrefab = asset;
            }, group: BBAssetGroup.Battle, debugPurpose: $"arena background for biome \"{biome.name}\"");

            // Armor and essence are optional, and when absent their prefab fields stay unset.
            if (config.armorSet != null)
            {
                BBAssetManager.I.Load<GameObject>(config.armorSet.battlePrefab, (GameObject asset) =>
                {
                    battleData.armorPrefab = asset;
                }, group: BBAssetGroup.Battle, debugPurpose: $"battle prfab for armor \"{config.armorSet.name}\"");
            }

            if (config.essence != null)
            {
                BBAssetManager.I.Load<GameObject>(config.essence.battlePrefab, (GameObject asset) =>
                {
                    battleData.essencePrefab = asset;
                }, group: BBAssetGroup.Battle, debugPurpose: $"battle prefab for essence \"{config.essence.name}\"");
            }

            // The lists are created before the LoadInto calls so that each finished load has a
            // list to append to.
            battleData.snailCharmPrefabs = new List<GameObject>();
            foreach (SnailCharmData snail in config.snailCharms)
            {
                BBAssetManager.I.LoadInto<GameObject>(snail.battlePrefab, battleData.snailCharmPrefabs, group: BBAssetGroup.Battle, debugPurpose: $"battle prefab for snail \"{snail.name}\"");
            }

            battleData.companionPrefabs = new List<GameObject>();
            foreach (CompanionData companion in config.companions)
            {
                // Upgraded companions load their upgradedBattlePrefab, and all others load the
                // default battlePrefab.
                bool isUpgraded = GlobalGameData.I.avatarData.upgradedCompanions.Contains(companion);
                string upgradedStr = isUpgraded ? "upgraded" : "default";
                AssetReferenceGameObject assetRef = isUpgraded ? companion.upgradedBattlePrefab : companion.battlePrefab;
                BBAssetManager.I.LoadInto(assetRef, battleData.companionPrefabs, group: BBAssetGroup.Battle, debugPurpose: $"{upgradedStr} battle prefab for companion \"{companion.name}\"");
            }

            // Which mote types drop depends on biome, beast and New Game Plus, and each loaded
            // prefab is stored under its mote.
            List<Mote> moteTypes = FightManager.I.moteData.GetDroppedMoteTypes(biome, beast, GlobalGameData.I.avatarData.isNewGamePlus);
            battleData.motePrefabs = new Dictionary<Mote, GameObject>();
            foreach (Mote mote in moteTypes)
            {
                BBAssetManager.I.Load<GameObject>(FightManager.I.moteData.GetMoteData(mote).battleMotePrefab, (GameObject asset) =>
                {
                    battleData.motePrefabs.Add(mote, asset);
                }, group: BBAssetGroup.Battle, $"battle prefab for mote \"{mote}\"");
            }

            battleData.consumablePrefabs = new List<GameObject>();
            foreach (ConsumableData consumable in config.consumables)
            {
                // Null entries in the consumables array are skipped, so empty slots load nothing.
                if (consumable != null)
                {
                    BBAssetManager.I.LoadInto(consumable.battlePrefab, battleData.consumablePrefabs, group: BBAssetGroup.Battle, debugPurpose: $"battle prefab for consumable \"{consumable.name}\"");
                }
            }

            Debug.Log("Waiting for all battle assets to load during setup...");
            // This waits for every load queued in the Battle group above, so StartFight sees a
            // filled battleData.
            int total = await BBAssetManager.I.WaitUntilLoaded(BBAssetGroup.Battle);
            Debug.Log($"Loaded {total} battle {(total == 1 ? "asset" : "assets")} during battle setup");
            await FightManager.I.StartFight(battleData);
        }
    }
}
