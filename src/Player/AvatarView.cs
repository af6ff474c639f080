/*
 * Drives the player avatar's visuals from gameplay events. It subscribes to movement callbacks
 * from the Projectile component, and to aiming, overlap, ability, death and resurrection callbacks
 * from the Avatar and its entity. It turns these into Animator triggers, facing changes and hand
 * or weapon visibility. Awake must run before OnEnable because the subscriptions use the
 * components it caches, and OnDisable removes the same handlers. Each frame, Update runs a spring
 * that squashes and stretches root1 by how far the object moved, while impacts and move ends set
 * the stretch directly. ShowFullHand and ShowEmptyHand share daggerView, the single spawned dagger
 * model.
 */
using BeastBreaker.Data;
using BeastBreaker.Effects;
using BeastBreaker.Maps;
using BeastBreaker.Records;
using FMODUnity;
using UnityEngine;
using Galnefen;
using BeastBreaker.Player.Ability;
using BeastBreaker.Data.Equipment;

namespace BeastBreaker.Player
{
    
    public class AvatarView : MonoBehaviour
    {
        /// <summary>
        /// root1 is rotated to the facing angle and scaled by the squash-and-stretch value;
        /// FaceDirection gives root2 the opposite rotation of root1.
        /// </summary>
        public Transform root1, root2;
        /// <summary>
        /// FaceDirection sets aimBone to the facing angle folded into -90..90, and it is reset to
        /// identity when aiming stops; ShowFullHand also copies its rotation onto the dagger model.
        /// </summary>
        public Transform lookBone, aimBone;
        public ParticleSystem trail;
        [Header("Hands/Weapons")] 
        public GameObject emptyHandGameObject;
        public GameObject fullHandGameObject;
        /// <summary>
        /// ShowFullHand matches these entries by WeaponType against the first equipment piece and
        /// shows every entry of that type; ShowEmptyHand hides the objects of all entries.
        /// </summary>
        public WeaponObjects[] weaponObjects;
        [Header("Step")] 
        public Transform stepPlacement1;
        public Transform stepPlacement2;
        public StepEffect stepEffectPrefab;
        [Header("Stretch")]
        public float stretchMod = 1f;
        public float stretchMax = 0.8f;
        public float stretchSpring = 10f;
        public float stretchDamp = 10f;
        [Header("Sounds")]
        [EventRef] public string drawSwordSound;
        [EventRef] public string drawBowSound;
        [EventRef] public string drawHammerSound;
        [EventRef] public string drawDaggerSound;
        
        public Avatar avatar { get; private set; }
        public Animator animator { get; private set; }
        public Projectile projectile { get; private set; }
        
        /// <summary>
        /// Signed deformation applied to root1 as x = 1 + stretch and y = 1 - stretch, so positive
        /// values widen it and negative values make it taller.
        /// </summary>
        private float stretch;
        private float stretchVel;
        private Vector2 lastPos;
        /// <summary>
        /// The dagger model currently spawned in the hand, or null; only ShowFullHand creates it,
        /// and ShowEmptyHand or a forced ShowFullHand destroys it.
        /// </summary>
        private GameObject daggerView;
        /// <summary>
        /// Time.time when crawling began, read by OnLeaveOverlapStop to tell a brief crawl from a
        /// longer one.
        /// </summary>
        private float crawlTimeStart;
        
        private static readonly int Crawl = Animator.StringToHash("Crawl");
        private static readonly int Idle = Animator.StringToHash("Idle");
        private static readonly int IdleAiming = Animator.StringToHash("IdleAiming");
        private static readonly int StopCrawl = Animator.StringToHash("StopCrawl");
        private static readonly int Die = Animator.StringToHash("Die");
        private static readonly int StopSide = Animator.StringToHash("StopSide");
        private static readonly int StopUp = Animator.StringToHash("StopUp");
        private static readonly int StopDown = Animator.StringToHash("StopDown");
        private static readonly int Run = Animator.StringToHash("Run");
        /// <summary>
        /// Set on the first aim callback and cleared in OnStopAiming, so IdleAiming fires once per
        /// aiming session even though OnAim may be called repeatedly.
        /// </summary>
        private bool isAiming;

        private void Awake()
        {
            avatar = GetComponent<Avatar>();
            animator = GetComponent<Animator>();
            projectile = GetComponent<Projectile>();
        }

        private void OnEnable()
        {
            // Reset here so the first Update after enabling does not count the gap since disabling
            // as movement into the stretch.
            lastPos = transform.position;

            projectile.onStartMove += OnStartMove;
            projectile.onTakeStep += OnTakeStep;
            projectile.onImpact += OnImpact;
            projectile.onEndMove += OnEndMove;
            
            avatar.onLeaveOverlapStart += OnLeaveOverlapStart;
            avatar.onLeaveOverlapStop += OnLeaveOverlapStop;
            avatar.onAimingStart += OnAim;
            avatar.onAimingStop += OnStopAiming;
            avatar.onAbilityStart += OnAbilityStart;
            avatar.entity.onDie += OnDie;
            avatar.entity.onResurrect += OnResurrect;
            // Every enable starts with the empty hand shown and any spawned dagger removed.
            ShowEmptyHand();
        }

        private void OnDisable()
        {
            projectile.onStartMove -= OnStartMove;
            projectile.onTakeStep -= OnTakeStep;
            projectile.onImpact -= OnImpact;
            projectile.onEndMove -= OnEndMove;
            
            avatar.onLeaveOverlapStart -= OnLeaveOverlapStart;
            avatar.onLeaveOverlapStop -= OnLeaveOverlapStop;
            avatar.onAimingStart -= OnAim;
            avatar.onAimingStop -= OnStopAiming;
            avatar.onAbilityStart -= OnAbilityStart;
            avatar.entity.onDie -= OnDie;
            avatar.entity.onResurrect -= OnResurrect;
        }

        private void Update()
        {
            // Squash and Stretch
            var pos = (Vector2) transform.position;
            // Distance moved since last frame; it is unsigned, so any movement pushes stretch
            // velocity in the positive, wider direction. Example: moving 200 units with stretchMod
            // 1 adds 2 to stretchVel.
            var delta = (lastPos - pos).magnitude;
            lastPos = pos;
            stretchVel += delta * .01f * stretchMod;
            stretch += stretchVel * Time.deltaTime;
            // Example with stretchMax 0.8: a stretch of 1.1 is held at 0.8, giving root1 a scale
            // of (1.8, 0.2, 1).
            stretch = Mathf.Clamp(stretch, -stretchMax, stretchMax);
            // The damping term is scaled by deltaTime, so stretchDamp is a rate per second and the
            // velocity settles instead of flipping sign and growing every frame.
            stretchVel -= stretchSpring * stretch + stretchVel * stretchDamp * Time.deltaTime;

            root1.localScale = new Vector3(1 + stretch, 1 - stretch, 1);

            // While leaving an overlap, facing follows the exit direction every frame; a zero
            // direction is skipped because it has no angle to face.
            if (avatar.isLeavingOverlap && avatar.leaveOverlapDir != Vector2.zero)
            {
                FaceDirection(avatar.leaveOverlapDir);
            }
        }

        private void OnStartMove(Projectile projectile)
        {
            // Not forced, so a dagger is only spawned when the selected ability has a prefab and
            // none is already in hand.
            ShowFullHand(false);
            animator.SetTrigger(Run);
        }

        private void OnTakeStep(Projectile projectile, int stepCount, MovePath movePath)
        {
            FaceDirection(projectile.moveDir);
            
            // The stop trigger is chosen on the final step, while moveDir still holds the last
            // step's direction, and stretch is zeroed so the avatar lands undeformed; OnEndMove
            // repeats both.
            if (projectile.stepsRemaining <= 1)
            {
                StopAnimation(projectile);
                stretch = 0f;
            }
        }
        
        private void OnImpact(Projectile projectile, ImpactRecord impact, MovePath movePath)
        {
            // Hits snap to full squash; with stretchMax 0.8 the root becomes (0.2, 1.8, 1) before
            // the spring in Update eases it back.
            stretch = -stretchMax;
            // Faces into the surface, opposite its normal.
            FaceDirection(-impact.normalDir);
        }

        private void OnEndMove(Projectile projectile, MovePath movePath)
        {
            StopAnimation(projectile);
            stretch = 0;
        }

        private void OnAim(Vector2 dir)
        {
            FaceDirection(dir);

            if (!isAiming)
            {
                animator.SetTrigger(IdleAiming);
                isAiming = true;
            }
        }

        private void OnStopAiming()
        {
            animator.SetTrigger(Idle);
            aimBone.rotation = Quaternion.identity;
            isAiming = false;
        }

        private void OnLeaveOverlapStart()
        {
            ShowEmptyHand();
            animator.SetTrigger(Crawl);
            crawlTimeStart = Time.time;
        }

        private void OnLeaveOverlapStop()
        {
            var timeDiff = Time.time - crawlTimeStart;
            ShowFullHand(false);

            // A crawl shorter than 0.15 seconds goes straight to Idle instead of the crawl-stop
            // animation.
            if (timeDiff < 0.15f)
            {
                animator.SetTrigger(Idle);
            }
            else
            {
                animator.SetTrigger(StopCrawl);
            }
        }

        private void OnDie(DeathRecord record)
        {
            ShowEmptyHand();
            // Die is a bool parameter rather than a trigger, so the death state persists until
            // OnResurrect clears it.
            animator.SetBool(Die, true);
        }
        
        private void OnResurrect()
        {
            animator.SetBool(Die, false);
            animator.SetTrigger(Idle);
        }

        private void OnAbilityStart(PlayerAbility ability)
        {
            if (daggerView != null) // we should hide our view as we'll be throwing our dagger
                ShowEmptyHand();
        }

        private void StopAnimation(Projectile projectile)
        {
            // Horizontal wins only when strictly larger, so equal components such as (1, 1) fall
            // to the vertical choice: StopUp for positive y, StopDown for zero or negative y.
            if (Mathf.Abs(projectile.moveDir.x) > Mathf.Abs(projectile.moveDir.y))
            {
                animator.SetTrigger(StopSide);
            }
            else if (projectile.moveDir.y > 0)
            {
                animator.SetTrigger(StopUp);
            }
            else
            {
                animator.SetTrigger(StopDown);
            }
        }

        public void Signal_PlayDrawSound()
        {
            // The sound is picked from the first equipment piece's weapon type; types without a
            // case play nothing.
            switch (avatar.weapon.equipment[0].weaponType)
            {
                case WeaponType.Sword: 
                    SoundController.I.PlayOneShot(drawSwordSound);
                    break;
                case WeaponType.Bow:
                    SoundController.I.PlayOneShot(drawBowSound);
                    break;
                case WeaponType.Hammer:
                    SoundController.I.PlayOneShot(drawHammerSound);
                    break;
                case WeaponType.Dagger:
                    SoundController.I.PlayOneShot(drawDaggerSound);
                    break;
            }
        }
        
        public void Signal_ShowWeapon()
        {
            // Forced, so a dagger model is spawned even without a usable selected ability,
            // replacing one already shown.
            ShowFullHand(true);
        }

        public void ShowFullHand(bool forced = false)
        {
            fullHandGameObject.SetActive(true);
            emptyHandGameObject.SetActive(false);
            // Only the first equipment piece decides which weapon entries are shown.
            var type = avatar.weapon.equipment[0].weaponType;
            foreach (var data in weaponObjects)
            {
                if (data.type != type) continue;
                if (type == WeaponType.Dagger)
                {
                    var ability = avatar.weapon.selectedAbility;
                    // With no usable selected ability, or a dagger already spawned, this is
                    // skipped unless forced. A forced call falls back to the first ability and
                    // replaces a dagger already spawned.
                    if (ability == null || ability.projectileData.prefab == null || daggerView != null)
                    {
                        // Skipping moves on to the next entry, so this entry's objects are not
                        // activated either.
                        if (!forced) continue;
                        ability = avatar.weapon.playerAbilities[0];
                    }

                    if (daggerView != null) Destroy(daggerView);
                    // The model is the chosen ability's projectile prefab, parented to the
                    // full-hand object so it shows and hides along with it.
                    daggerView = Instantiate(ability.projectileData.prefab, fullHandGameObject.transform).gameObject;
                    daggerView.transform.rotation =
                        aimBone.rotation * Quaternion.Euler(0, 0, 180); // because its in the sprite already 
                    daggerView.transform.position = fullHandGameObject.transform.position +
                                                    daggerView.transform.right *
                                                    25; // is the point we need to rotate around
                    daggerView.transform.localScale *= .5f; // looks weird when scaled
                }
                else
                {
                    // The first piece that is a whole kit, a bow string or a shield tints the
                    // entry's colorSprite, and later pieces are ignored; if none match, the
                    // previous color stays.
                    foreach (var pieceData in
                        avatar.weapon.equipment)
                    {
                        if (pieceData is BowKit || 
                            pieceData is SwordShieldKit ||
                            pieceData is HammerKit || 
                            pieceData is SpellbookKit ||
                            pieceData is BowPart { partType: BowPart.PartType.STRING } ||
                            pieceData is BowComponent { compType: BowComponentType.STRING } ||
                            pieceData is SwordShieldPart { partType: SwordShieldPart.PartType.SHIELD } ||
                            pieceData is SwordShieldComponent { compType: SwordComponentType.SHIELD } ||
                            pieceData is HammerPart { partType: HammerPart.PartType.SHIELD} ||
                            pieceData is HammerComponent { compType: HammerComponentType.SHIELD }
                        )
                        {
                            data.colorSprite.color = pieceData.weaponViewColor;
                            break;
                        }
                    }
                }

                foreach (var weaponObject in data.objects)
                {
                    weaponObject.SetActive(true);
                }
            }
        }

        public void ShowEmptyHand()
        {
            emptyHandGameObject.SetActive(true);
            fullHandGameObject.SetActive(false);
            foreach (var data in weaponObjects)
            {
                foreach (var weaponObject in data.objects)
                {
                    weaponObject.SetActive(false);
                }
            }

            // Destroy takes effect at the end of the frame, after which Unity's null check on
            // daggerView reports it as gone.
            if (daggerView != null)
            {
                Destroy(daggerView);
            }
        }

        public void FaceDirection(Vector2 direction, bool moveAimBone = true)
        {
            var zRot = 0f;
            // The angle is used as degrees, and values beyond 90 on either side count as facing
            // left.
            var angle = VoHelp2D.GetAngle(direction);
            root1.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
            root2.localRotation = Quaternion.AngleAxis(-angle, Vector3.forward);
            // Example: angle 120 faces left, keeping scale x at 1 with zRot -60; angle 30 faces
            // right, mirroring with scale x -1 and zRot 30. The aim bone stays within -90..90 and
            // the flip supplies the side.
            if (angle < -90 || angle > 90)
            {
                // left
                transform.localScale = new Vector3(1, 1, 1);
                zRot = angle - 180;
            }
            else
            {
                // right
                transform.localScale = new Vector3(-1, 1, 1);
                zRot = angle;
            }

            if (moveAimBone)
            {
                aimBone.rotation = Quaternion.AngleAxis(zRot, Vector3.forward);
            }
        }

        /// <summary>
        /// Clears both the value and its velocity so the spring in Update does not carry on from
        /// the old state.
        /// </summary>
        public void CancelSquashAndStretch()
        {
            stretch = 0f;
            stretchVel = 0f;
            root1.localScale = new Vector3(1, 1, 1);
        }

        public bool IsFacingRight()
        {
            // Matches FaceDirection, which mirrors the object with a negative x scale when facing
            // right.
            return transform.localScale.x < 0;
        }
        
        /// <summary>
        /// Inspector entry linking one WeaponType to the objects shown for it and the sprite tinted
        /// with the equipment color.
        /// </summary>
        [System.Serializable]
        public class WeaponObjects
        {
            public WeaponType type;
            public GameObject[] objects;
            public SpriteRenderer colorSprite;
        }
    }
}
