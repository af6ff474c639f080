/*
 * Drives the battle screen's presentation. At fight start it binds the beast's and avatar's data
 * to their views and subscribes to beast-condition and avatar-projectile events; at fight end it
 * unsubscribes from the same events. AlignCameraToArena fixes a base camera size and position so
 * the arena fits the playfield rect. Each LateUpdate, UpdateZoomBehaviour eases zoom and
 * trackingPosition toward targets set by the projectile events, and UpdateZoom then applies them
 * to the camera, clamped inside the arena. The async intro and reveal methods tween zoom and UI
 * scale, turning clamping off and back on.
 */
using System.Collections;
using System.Threading.Tasks;
using BeastBreaker.Battle;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Data;
using BeastBreaker.Player.StatusEffects;
using BeastBreaker.Player.Armor;
using BeastBreaker.Resources;
using DG.Tweening;
using TMPro;
using UnityAsync;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.UI
{
    /// <summary>
    /// Acts as a scene singleton through I. The first instance to wake keeps the slot, and any
    /// later instance destroys its own GameObject.
    /// </summary>
    public class FightViewController : MonoBehaviour
    {
        public static FightViewController I;

        public FightView view;
        public RectTransform canvasTransform;
        public CanvasGroup damageFlashGroup;
        public CanvasGroup canvasGroup;
        public RectTransform uiTransform;

        [Header("Juice")]
        public float maxZoomOrth = 0.5f;
        public float zoomClampConst = 2.0f;
        /// <summary>
        /// Turned off by both intro zooms and back on only when RevealUI finishes, so the intro's
        /// zoom values can show the camera outside the arena bounds.
        /// </summary>
        public bool doClampZoom = true;
        /// <summary>
        /// The intro tweens zoom from introZoomStart to introZoomEnd. Zoom values above 1 still
        /// shrink the orthographic size, but they no longer move the camera, because Vector2.Lerp
        /// clamps its t.
        /// </summary>
        public float introZoomStart = 3f;
        public float introZoomEnd = 0.2f;
        public float introAnimDelay = 2f;
        public float introAnimDuration = 1f;
        public float introAnimFastDuration = 0.5f;
        public Ease introAnimEase = Ease.Linear;
        public float revealUIDuration = 1f;
        public Ease revealUIEase = Ease.Linear;

        /// <summary>
        /// Camera position at zoom 0, written by AlignCameraToArena.
        /// </summary>
        private Vector3 basePosition = Vector3.zero;

        [Header("Beast")]
        public BeastStatsView beastView;
        public RampageCountView ramCountView;
        public RectTransform beastConditionViewParent;
        public TileModifierListView beastTileModifiersView;
        public TextAlertView rampageResetView;
        public TextAlertView distractView;

        public ShowTooltipWhenSelected grwStat;
        public TooltipData grwStatTooltipDefault;
        public TooltipData grwStatTooltipScarred;
        public ShowTooltipWhenSelected atkStat;
        public TooltipData atkStatTooltipDefault;
        public TooltipData atkStatTooltipDrained;
        public ShowTooltipWhenSelected ramStat;
        public TooltipData ramStatTooltipDefault;
        public TooltipData ramStatTooltipTaunted;

        [Header("Player")]
        public Battle.Essences.EssenceView essenceView;
        public Battle.Companions.CompanionsView companionsView;
        public StatusEffectListView statusEffectListView;
        public ArmorInfoListView armorInfoListView;
        public ResourceView healthDisplay;
        public ResourceView healthDelayDisplay;
        public ResourceView blockDisplay;
        public ResourceView chargeDisplay;
        public ResourceView chargePerTurnDisplay;

        /// <summary>
        /// At 0 the camera sits at basePosition with baseOrthographicSize. As zoom rises, the
        /// position moves toward the tracked point and the size is scaled by maxZoomOrth.
        /// </summary>
        [Range(0,5)]
        public float zoom = 0f;
        /// <summary>
        /// A value of -1 means no tracking or zoom easing is active, and UpdateZoomBehaviour skips
        /// its work. After a move ends, it is reset to -1 once zoom has eased back to about 0.
        /// </summary>
        private float targetZoom = -1f;
        public ZoomBehaviour defaultZoomBehaviour;
        /// <summary>
        /// Uses the readied ability's zoomBehaviourOverride when there is one. Otherwise, or when
        /// there is no avatar or readied ability, it uses the default.
        /// </summary>
        public ZoomBehaviour zoomBehaviour
        {
            get
            {
                if (fightManager.avatar == null)
                    return defaultZoomBehaviour;

                if (fightManager.avatar.readiedAbility == null)
                    return defaultZoomBehaviour;

                if (fightManager.avatar.readiedAbility.zoomBehaviourOverride != null)
                    return fightManager.avatar.readiedAbility.zoomBehaviourOverride;

                return defaultZoomBehaviour;
            }
        }

        [Header("External Pointers")]
        public WorldCamera worldCamera;
        public FightManager fightManager;
        public FightOverView fightOver;

        /// <summary>
        /// Half the world height the whole canvas must span, as computed by AlignCameraToArena.
        /// </summary>
        float baseOrthographicSize;
        /// <summary>
        /// A generation counter: every new flash coroutine bumps it, and older coroutines stop when
        /// they see a newer value.
        /// </summary>
        int flashId;

        /// <summary>
        /// True from projectile start to end of move. While it is set, and while targetZoom is not
        /// -1, the camera centres on trackingPosition instead of the avatar.
        /// </summary>
        private bool isTrackingAvatar;
        private Vector2 trackingPosition;
        /// <summary>
        /// The entity that has already received a predicted-impact zoom bump. It stops repeated
        /// predictions, and the real impact, from adding a second bump.
        /// </summary>
        private Entity predictedImpact;
        private bool approachingCore;
        private bool approachingScale;

        private void Awake()
        {
            if (I != null)
            {
                Destroy(gameObject);
                return;
            }
            I = this;
        }

        /// <summary>
        /// Needs fightManager assigned in the inspector before the component is enabled, since the
        /// subscriptions dereference it here.
        /// </summary>
        private void OnEnable()
        {
            fightManager.onFightStart += OnFightStart;
            fightManager.onFightEnd += OnFightEnd;
            PlatformState.onChangeScreenSize += AlignCameraToArena;
        }

        private void OnDisable()
        {
            fightManager.onFightStart -= OnFightStart;
            fightManager.onFightEnd -= OnFightEnd;
            PlatformState.onChangeScreenSize -= AlignCameraToArena;
        }

        private void LateUpdate()
        {
            UpdateZoomBehaviour();
            UpdateZoom();
        }

        /// <summary>
        /// Assumes fightManager.beast and fightManager.avatar already exist. The handlers
        /// subscribed here are removed again in OnFightEnd.
        /// </summary>
        public void OnFightStart()
        {
            foreach (Transform t in beastConditionViewParent)
            {
                t.GetComponent<BeastConditionView>()?.SetBeast(fightManager.beast);
            }

            beastTileModifiersView.SetBeast(fightManager.beast);

            beastView.SetBeastStats(
                fightManager.beast.identity.displayName,
                fightManager.beast.stats,
                fightManager.beast.identity.element,
                true);
            ramCountView.SetResource(fightManager.flee);

            fightManager.beast.onGainCondition += OnGainCondition;
            fightManager.beast.onLoseCondition += OnLoseCondition;

            fightManager.avatar.entity.onDamaged += OnAvatarDamaged;
            fightManager.avatar.projectile.onStartMove += OnAvatarStartMove;
            fightManager.avatar.projectile.onTakeStep += OnAvatarTakeStep;
            fightManager.avatar.projectile.onPredictImpact += OnAvatarPredictImpact;
            fightManager.avatar.projectile.onImpact += OnAvatarImpact;
            fightManager.avatar.projectile.onEndMove += OnAvatarEndMove;

            healthDisplay.SetResource(fightManager.avatar.entity.health);
            healthDelayDisplay.SetResource(fightManager.avatar.entity.health);
            blockDisplay.SetResource(fightManager.avatar.entity.block);
            chargeDisplay.SetResource(fightManager.avatar.charge);
            chargePerTurnDisplay.SetResource(fightManager.avatar.chargePerTurn);

            statusEffectListView.SetAvatar(fightManager.avatar);
            armorInfoListView.SetAvatar(fightManager.avatar);

            companionsView.Init(fightManager.avatar);
            essenceView.SetAvatar(fightManager.avatar);

            // The UI starts at double size. RevealUI shrinks it from 2 to 1, and RevealUIInstant
            // sets it to 1 at once.
            uiTransform.localScale = Vector3.one * 2;
        }

        /// <summary>
        /// Starts a one-second canvas fade and launches the fight-over screen without waiting for
        /// it, then unsubscribes from exactly the events added in OnFightStart.
        /// </summary>
        public void OnFightEnd(EndCondition endCondition)
        {
            canvasGroup.DOFade(0f, 1f);
            AsyncUtils.FireAndForget(() => fightOver.Show(endCondition));

            fightManager.avatar.entity.onDamaged -= OnAvatarDamaged;
            fightManager.avatar.projectile.onStartMove -= OnAvatarStartMove;
            fightManager.avatar.projectile.onTakeStep -= OnAvatarTakeStep;
            fightManager.avatar.projectile.onPredictImpact -= OnAvatarPredictImpact;
            fightManager.avatar.projectile.onImpact -= OnAvatarImpact;
            fightManager.avatar.projectile.onEndMove -= OnAvatarEndMove;

            fightManager.beast.onGainCondition -= OnGainCondition;
            fightManager.beast.onLoseCondition -= OnLoseCondition;
        }

        /// <summary>
        /// Example: arena width 10, canvas width 1920, playfield width 960 gives targetWidth 20.
        /// With a 16:9 aspect that gives targetHeight 11.25 and a base orthographic size of 5.625,
        /// and scale becomes 20/1920 world units per canvas unit.
        /// </summary>
        public void AlignCameraToArena()
        {
            //Align with arena
            if (FightManager.I.arena.width == 0)
                return;

            // Moves the playfield rect's centre from its parent's space into world space, then
            // into canvas-local space. This gives the playfield centre's offset from the canvas
            // origin.
            var center = view.playfield.parent.TransformPoint(view.playfield.rect.center);
            var centerLocal = canvasTransform.InverseTransformPoint(center);
            var targetWidth = FightManager.I.arena.width * (canvasTransform.rect.width / view.playfield.rect.width);
            var targetHeight = targetWidth / worldCamera.camera.aspect;
            var scale = targetWidth / canvasTransform.rect.width;

            // The camera is shifted opposite to that offset, converted to world units. This way
            // the world origin, which the clamp treats as the arena centre, lands at the playfield
            // centre.
            Vector2 virtualPosition = new Vector2(-centerLocal.x, -centerLocal.y) * scale;
            baseOrthographicSize = targetHeight * 0.5f;
            basePosition = virtualPosition;

            // Reapplies the camera at once so a screen-size change takes effect without waiting
            // for the next LateUpdate.
            UpdateZoom();
        }

        void UpdateZoom()
        {
            if (FightManager.I == null || FightManager.I.avatar == null)
                return;
            // An arena width of 0 means AlignCameraToArena has not produced a base size yet.
            if (FightManager.I.arena.width == 0)
                return;

            Vector3 center;
            // While tracking, or while zoom is still easing back (targetZoom is not -1), the
            // camera follows the smoothed trackingPosition. Otherwise it follows the avatar
            // directly.
            if (isTrackingAvatar || targetZoom != -1f)
            {
                center = trackingPosition;
            }
            else
            {
                center = FightManager.I.avatar.transform.position;
            }

            float scale = VoHelp.FreeLerp(1f, maxZoomOrth, zoom);
            worldCamera.camera.orthographicSize = baseOrthographicSize * scale;
            worldCamera.position = Vector2.Lerp(basePosition, center, zoom);

            if (doClampZoom)
            {
                float h = FightManager.I.arena.height;
                float w = FightManager.I.arena.width;
                // The playfield's share of the canvas height, times the camera's full visible
                // height (orthographic size times 2), gives the world height visible inside the
                // playfield.
                float cameraHeightInView = (view.playfield.rect.height / canvasTransform.rect.height) * worldCamera.camera.orthographicSize * 2f;
                float cameraWidthInView = cameraHeightInView * 1.25f; //width of view/height of view

                // Example: w=10, visible width 4, x=-4. The left edge is at -6, past -5, so x
                // becomes -3. If the view is wider than the arena, the left-edge branch wins and
                // the right edge overhangs.
                if (worldCamera.position.x - (cameraWidthInView * 0.5f) < -w * 0.5f)
                {
                    worldCamera.position = new Vector2(-w * 0.5f + (cameraWidthInView * 0.5f), worldCamera.position.y);
                }
                else if (worldCamera.position.x + (cameraWidthInView * 0.5f) > w * 0.5f)
                {
                    worldCamera.position = new Vector2(w * 0.5f - (cameraWidthInView * 0.5f), worldCamera.position.y);
                }

                if (worldCamera.position.y - (cameraHeightInView * 0.5f) < -h * 0.5f)
                {
                    worldCamera.position = new Vector2(worldCamera.position.x, -h * 0.5f + (cameraHeightInView * 0.5f));
                }
                else if (worldCamera.position.y + (cameraHeightInView * 0.5f) > h * 0.5f)
                {
                    worldCamera.position = new Vector2(worldCamera.position.x, h * 0.5f - (cameraHeightInView * 0.5f));
                }
            }
        }

        void OnAvatarDamaged(Records.DamageRecord damageRecord)
        {
            // Coroutines cannot be started on an inactive object, so damage taken while this view
            // is disabled gets no flash.
            if(!isActiveAndEnabled)
            {
                return;
            }

            // Hits that deal no damage, for example when fully blocked, do not flash.
            if (damageRecord.damageApplied > 0)
                StartCoroutine(FlashDamageCo());
        }

        /// <summary>
        /// Runs before UpdateZoom in LateUpdate, so the camera uses this frame's eased zoom and
        /// trackingPosition.
        /// </summary>
        void UpdateZoomBehaviour()
        {
            if (!isTrackingAvatar && targetZoom == -1f)
                return;

            Projectile projectile = FightManager.I.avatar.projectile;
            // Aims ahead of the projectile by trackingLead seconds of travel along its move
            // direction.
            Vector2 camTargetPos = (Vector2)projectile.transform.position + projectile.moveDir * projectile.movePerSecond * zoomBehaviour.trackingLead;
            if (fightManager.beast.deathEffect.hasBegunDeathAnimation)
            {
                // During the beast's death animation, the camera aims at the last vital core and
                // targetZoom decays by 0.05 per second. It drops to 0 once the big explosion has
                // happened.
                camTargetPos = fightManager.beast.deathEffect.lastVitalCore.tile.GetCenter();
                targetZoom = Mathf.Max(0f, targetZoom - 0.05f * Time.deltaTime);
                if (fightManager.beast.deathEffect.didBigExplosion)
                    targetZoom = 0f;
            }

            float zoomIntensity = (SettingsController.I.state as BBSettings).game.zoomIntensity;

            // Lerping by deltaTime times a snap rate closes a fixed fraction of the gap each
            // frame. Higher snap values catch up faster, and a snap times deltaTime of 1 or more
            // jumps straight to the target.
            trackingPosition = Vector2.Lerp(trackingPosition, camTargetPos, Time.deltaTime * zoomBehaviour.trackingSnap);
            // Zoom eases toward targetZoom scaled by the player's zoom-intensity setting. An
            // intensity of 0 keeps the camera unzoomed. It uses zoomSnap while tracking and
            // unzoomSnap while easing back.
            zoom = Mathf.Lerp(zoom, targetZoom * zoomIntensity, Time.deltaTime * (isTrackingAvatar ? zoomBehaviour.zoomSnap : zoomBehaviour.unzoomSnap));

            if (!isTrackingAvatar && Mathf.Approximately(zoom, 0f))
                targetZoom = -1f;
        }

        void OnAvatarStartMove(Projectile projectile)
        {
            isTrackingAvatar = true;
            targetZoom = zoomBehaviour.startZoom;
            // Starting from the avatar's position keeps the camera from sweeping over from a stale
            // tracking point.
            trackingPosition = FightManager.I.avatar.transform.position;
        }

        /// <summary>
        /// Each step adds zoom at the core rate, the scale rate, or the neutral rate, depending on
        /// the flags set by OnAvatarPredictImpact.
        /// </summary>
        void OnAvatarTakeStep(Projectile projectile, int numStep, MovePath path)
        {
            if (approachingCore)
            {
                IncrementZoom(zoomBehaviour.zoomPerStepToCore);
            }
            else if (approachingScale)
            {
                IncrementZoom(zoomBehaviour.zoomPerStepToScale);
            }
            else
            {
                IncrementZoom(zoomBehaviour.zoomPerStepNeutral);
            }
        }

        void OnAvatarPredictImpact(Projectile projectile, Entity entity, int numStepsAway)
        {
            // Impacts the projectile cannot reach with its remaining steps are ignored.
            if (numStepsAway > projectile.stepsRemaining)
                return;

            if (entity == predictedImpact)
                return;

            // The approaching flag is set at any reachable distance and changes the per-step rate.
            // The one-time bump, and recording predictedImpact, happen only within the behaviour's
            // prediction threshold.
            if (entity.isBeastCore)
            {
                approachingCore = true;

                if (numStepsAway <= zoomBehaviour.predictCoreImpactSteps)
                {
                    IncrementZoom(zoomBehaviour.zoomPerCoreImpact);
                    predictedImpact = entity;
                }
            }
            else if (entity.isBeastScale || entity.isBeastBreakable)
            {
                approachingScale = true;

                if (numStepsAway <= zoomBehaviour.predictScaleImpactSteps)
                {
                    IncrementZoom(zoomBehaviour.zoomPerScaleImpact);
                    predictedImpact = entity;
                }
            }
        }

        void OnAvatarImpact(Projectile projectile, Records.ImpactRecord impact, MovePath path)
        {
            // An impact nobody predicted still gets its bump: the core rate if it hit a core,
            // otherwise the scale rate if it could do damage. A predicted entity that was actually
            // hit already received its bump.
            if (!impact.hitEntities.Contains(predictedImpact))
            {
                if (impact.didHitCore)
                    IncrementZoom(zoomBehaviour.zoomPerCoreImpact);
                else if (impact.canDoDamage)
                    IncrementZoom(zoomBehaviour.zoomPerScaleImpact);
            }

            // Clears the prediction state so the next target in the same move is judged afresh.
            predictedImpact = null;
            approachingCore = false;
            approachingScale = false;
        }

        /// <summary>
        /// Setting targetZoom to 0 rather than -1 lets UpdateZoomBehaviour keep easing zoom back
        /// down. It restores -1 once zoom reaches about 0.
        /// </summary>
        void OnAvatarEndMove(Projectile projectile, MovePath path)
        {
            isTrackingAvatar = false;
            targetZoom = 0f;
            predictedImpact = null;
            approachingScale = false;
            approachingCore = false;
        }

        /// <summary>
        /// Example: targetZoom 0.4 plus 0.3 with maxZoom 0.6 gives 0.6. Negative amounts stop at 0.
        /// </summary>
        void IncrementZoom(float amount)
        {
            targetZoom = Mathf.Clamp(targetZoom + amount, 0f, zoomBehaviour.maxZoom);
        }

        /// <summary>
        /// While the beast has a scar, weak, or anger condition, the matching stat button becomes
        /// unusable and shows the alternate tooltip. OnLoseCondition restores the default.
        /// </summary>
        void OnGainCondition(BeastCondition condition)
        {
            if (condition is ScarCondition)
            {
                grwStat.button.isUsable = false;
                grwStat.defaultTooltip = grwStatTooltipScarred;
            }
            else if (condition is WeakCondition)
            {
                atkStat.button.isUsable = false;
                atkStat.defaultTooltip = atkStatTooltipDrained;
            }
            else if (condition is AngerCondition)
            {
                ramStat.button.isUsable = false;
                ramStat.defaultTooltip = ramStatTooltipTaunted;
            }
        }

        void OnLoseCondition(BeastCondition condition)
        {
            if (condition is ScarCondition)
            {
                grwStat.button.isUsable = true;
                grwStat.defaultTooltip = grwStatTooltipDefault;
            }
            else if (condition is WeakCondition)
            {
                atkStat.button.isUsable = true;
                atkStat.defaultTooltip = atkStatTooltipDefault;
            }
            else if (condition is AngerCondition)
            {
                ramStat.button.isUsable = true;
                ramStat.defaultTooltip = ramStatTooltipDefault;
            }
        }

        IEnumerator FlashDamageCo()
        {
            // Bumping the counter makes any flash already running stop after its next yield, so
            // only the newest flash writes the alpha.
            flashId++;
            int id = flashId;

            float flashTime = 0.75f;
            float t = 0;
            while (t < flashTime)
            {
                t += Time.deltaTime;

                // Alpha falls from about 1 to 0 over 0.75 s, shaped by VoHelp.SmoothOut. The first
                // frame already has t equal to deltaTime.
                float p = Mathf.Clamp01(t / flashTime);
                p = VoHelp.SmoothOut(p);
                damageFlashGroup.alpha = (1 - p);

                yield return null;

                if (id != flashId)
                    yield break; // Cancel because a new flash has happened
            }
        }

        /// <summary>
        /// The getter always returns introZoomStart, so the tween runs from introZoomStart no
        /// matter what zoom holds. Clamping stays off until RevealUI completes.
        /// </summary>
        public async Task PlayIntroZoom()
        {
            zoom = introZoomStart;
            doClampZoom = false;
            await Await.Seconds(introAnimDelay);
            await DOTween.To(() => introZoomStart, x => zoom = x, introZoomEnd, introAnimDuration).SetEase(introAnimEase).WaitForCompletion();
        }

        /// <summary>
        /// Same as PlayIntroZoom but with no initial delay and the shorter introAnimFastDuration.
        /// </summary>
        public async Task PlayIntroZoomFast()
        {
            zoom = introZoomStart;
            doClampZoom = false;
            await DOTween.To(() => introZoomStart, x => zoom = x, introZoomEnd, introAnimFastDuration).SetEase(introAnimEase).WaitForCompletion();

        }

        /// <summary>
        /// Tweens one progress value from 0 to 1, shrinking the UI from 2 to 1 while zoom eases
        /// from its current value to 0. Clamping returns only after the tween completes.
        /// </summary>
        public async Task RevealUI()
        {
            float startZoom = zoom;
            await DOTween.To(() => 0f,
            p =>
            {
                uiTransform.localScale = Vector3.one * Mathf.Lerp(2f, 1f, p);
                zoom = Mathf.Lerp(startZoom, 0f, p);
            }, 1f, revealUIDuration).SetEase(revealUIEase).WaitForCompletion();

            doClampZoom = true;
        }

        /// <summary>
        /// Only resets the UI scale. Zoom and doClampZoom are left as they are.
        /// </summary>
        public void RevealUIInstant()
        {
            uiTransform.localScale = Vector3.one;
        }
    }
}
