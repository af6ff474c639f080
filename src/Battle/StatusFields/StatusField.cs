/*
 * A circular arena area that, once live, applies its child effects to the avatar when the avatar
 * starts choosing an action while standing inside it, then destroys itself. Awake registers it
 * with FightManager and hooks the weapon's choosing event, and OnDestroy undoes both; those add
 * and remove calls drive the status field list view. Callers call Init with a radius to set it up
 * as a hidden preview, then Activate to make it live.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player;
using UnityEngine;
using UnityEngine.Serialization;
using Avatar = BeastBreaker.Player.Avatar;

namespace BeastBreaker.Battle.StatusFields {

    public class StatusField : MonoBehaviour {
        [Header("Data")]
        public Sprite icon;
        public Color iconColor = Color.white;
        public Color uiColor = Color.white;
        public TooltipData tooltip;
        [Tooltip("This is a child object that's shown when the field is active")]
        public GameObject visualsParent;
        
        [Header("References")]
        public CircleCollider2D areaCollider;
        public Transform areaOutlineSprite;
        public SpriteRenderer iconSpriteRenderer;

        /// <summary>
        /// Collected once in Awake from this object and its children, so effects added later are
        /// never applied.
        /// </summary>
        private StatusFieldEffect[] effects;
        public string displayName => tooltip.GetShortName();
        public bool isPreview { get; private set; }

        private void Awake() {
            effects = GetComponentsInChildren<StatusFieldEffect>();
            iconSpriteRenderer.sprite = icon;
            iconSpriteRenderer.color = iconColor;
            FightManager.I.avatar.weapon.onBeginChoosingAction += OnBeginChoosingAction;

            FightManager.I.AddStatusField(this);
        }

        private void OnDestroy() {
            // OnDestroy() can get called after FightManager is destroyed.
            if (FightManager.I == null)
                return;
            
            FightManager.I.avatar.weapon.onBeginChoosingAction -= OnBeginChoosingAction;
            FightManager.I.RemoveStatusField(this);
        }

        public void Init(float radius) {
            areaCollider.radius = radius;
            // The outline's scale equals the diameter, so a radius of 1.5 gives a scale of 3.
            areaOutlineSprite.localScale = Vector3.one * radius * 2;
            // isPreview is false until Init runs, so a field created without Init is live at once.
            isPreview = true;
            areaOutlineSprite.gameObject.SetActive(false);
            if (visualsParent != null)
                visualsParent.SetActive(false);
        }

        public void Activate() {
            isPreview = false;
            areaOutlineSprite.gameObject.SetActive(true);
            if (visualsParent != null)
                visualsParent.SetActive(true);
        }

        private async Task TryApply(Avatar target) {
            if (isPreview)
                return;
            
            // Tests only the avatar's position against the collider, not its size.
            if (areaCollider.OverlapPoint(target.transform.position)) {
                // Effects run one at a time in GetComponentsInChildren order, each awaited before
                // the next begins.
                foreach (var effect in effects) {
                    await effect.Apply(target);
                }
                // Destroyed after a single trigger, so each field fires at most once; OnDestroy
                // then unhooks it and removes it from FightManager.
                Destroy(gameObject);
            }
        }

        private async Task OnBeginChoosingAction() {
            await TryApply(FightManager.I.avatar);
        }
    }
    
}
