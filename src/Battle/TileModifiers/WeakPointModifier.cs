/*
 * Marks a beast part as a weak point and shows a crosshair on it. The first attack from anything
 * other than a BattleCompanion gains bonus damage, shows a "WEAK POINT" stamp, removes the
 * modifier and can add Weak condition buildup to the beast. The modifier is also removed if the
 * part dies.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Records;
using UnityEngine;
using Vodeo.Attributes;

namespace BeastBreaker.Battle.TileModifiers
{
    public class WeakPointModifier : TileModifier
    {
        [SerializeField] private int bonusDamage;
        [SerializeField] private int addWeakCondition;
        [SerializeField] private GameObject crosshairPrefab;
        private GameObject crosshair;

        protected override void StartEvents()
        {
            // Parts with a RedirectEntity get no event handlers and no crosshair, and StopEvents
            // skips them in the same way.
            if (!isRedirectEntity)
            {
                beastPart.entity.onAttacked += OnAttacked;
                beastPart.entity.onDie += OnDied;
                crosshair = Instantiate(crosshairPrefab, transform);
                crosshair.transform.position = beastPart.tile.GetCenter();
            }
        }

        protected override void StopEvents()
        {
            if (beastPart == null || isRedirectEntity)
                return;

            beastPart.entity.onAttacked -= OnAttacked;
            beastPart.entity.onDie -= OnDied;
            Destroy(crosshair.gameObject);
        }

        private async Task OnAttacked(AttackRecord record)
        {
            if (record.attacker is Battle.Companions.BattleCompanion)
                return;

            await record.damage.Gain(bonusDamage);
            SingletonManager<VoStampManager>.I.Stamp("WEAK POINT", Color.yellow, transform.position,
                VisualSettings.I.genericStamp, restrictBounds: VoSingleton<FightManager>.I.arena.bounds);

            beastPart.RemoveTileModifier(this);

            // When addWeakCondition is zero or negative, the attack gets only the bonus damage and
            // no buildup.
            if (addWeakCondition > 0)
            {
                await VoSingleton<FightManager>.I.beast.AddConditionBuildup(BeastConditionType.Weak, addWeakCondition);
            }
        }

        private async Task OnDied(DeathRecord record)
        {
            beastPart.RemoveTileModifier(this);
        }
    }
}
