/*
 * Holds inspector references for battle feedback: prefab pools for tile and core particle effects,
 * shake definitions for core explosions and vortices, and FMOD event paths for condition, scale,
 * core and blink-out sounds. It has no behavior of its own; other code reads these fields.
 */
using UnityEngine;

namespace BeastBreaker
{
    public class BattleEffects : MonoBehaviour
    {
        [Header("Particles")]
        public PrefabPool shatteredTileFragmentPrefabPool;
        public PrefabPool tileAfterImagePrefabPool;
        public PrefabPool tileSparklesPrefabPool;
        public PrefabPool omnidirectionalTileSparklesPrefabPool;
        public PrefabPool coreExplosionPrefabPool;
        public PrefabPool coreVortexPrefabPool;
        public PrefabPool vitalCoreExplosionPrefabPool;
        public PrefabPool vitalCoreVortexPrefabPool;

        [Header("Shakes")]
        public ShakeDefinition coreExplosionShake;
        public ShakeDefinition vitalCoreExplosionShake;
        public ShakeDefinition vitalCoreVortexShake;

        /// <summary>
        /// Each string is an FMOD event reference chosen through the EventRef picker in the
        /// inspector.
        /// </summary>
        [Header("Sounds")]
        [FMODUnity.EventRef] public string gainConditionSound;
        [FMODUnity.EventRef] public string scaleShatterSound;
        [FMODUnity.EventRef] public string scaleRegrowSound;
        [FMODUnity.EventRef] public string scaleRegrowFailSound;
        [FMODUnity.EventRef] public string coreImpactSound;
        [FMODUnity.EventRef] public string corePreDeathSound;
        [FMODUnity.EventRef] public string coreDeathSound;
        [FMODUnity.EventRef] public string vitalCorePreDeathSound;
        [FMODUnity.EventRef] public string vitalCoreDeathSound;
        [FMODUnity.EventRef] public string finalBlinkOutSound;
    }
}
