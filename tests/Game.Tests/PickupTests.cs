using System.Linq;
using System.Threading.Tasks;
using BeastBreaker;
using BeastBreaker.Pickups;
using BeastBreaker.Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Loot pickups (host/Pickups.cs): with --loot each slash drops a dagger item near its impact, and the avatar's
    // move back from the scale it broke passes within its pickup radius and collects it.
    public class PickupTests
    {
        private static Avatar avatar => FightManager.I.avatar;
        private const string Slash = "ability 1\naim 0 0\nfire\nwait 2\n";

        [Fact]
        public void ScavengedDaggerItemsGiveTheirRewardWhenCollected()
        {
            Play.Run(Slash, maxSeconds: 6f, loot: "Charge");
            Assert.Equal(5, avatar.charge.amount);

            // Level 2: the beast's hit leaves the avatar on 8; the item heals 2.
            var (_, log) = Play.Run("end\nwait 6\n" + Slash, maxSeconds: 14f, level: 2, loot: "Health");
            Assert.Contains("Avatar(Clone): health 8 -> 10", log.Substring(log.IndexOf("== Round 2")));

            Play.Run(Slash, maxSeconds: 6f, loot: "Potion");
            Assert.Equal("HealthPotion", avatar.consumables.Single().data.name);
        }

        [Fact]
        public void ABrokenScaleDropsItsItemAndTheNextMoveThroughTheGapCollectsIt()
        {
            // --loot Scales:Charge: the first slash breaks the scale (its item drops where it was), the second passes
            // there on its way to the core.
            var (_, log) = Play.Run(Slash + Slash, maxSeconds: 8f, loot: "Scales:Charge");

            Assert.Contains("Scale -1,0: health 1 -> 0", log);
            Assert.Equal(5, avatar.charge.amount);
        }

        [Fact]
        public async Task ADaggerPickedUpAfterItsPartDiedDetachesOnlyOnce()
        {
            Play.Run("wait 1\n", maxSeconds: 2f, weapon: "Dagger");
            DaggerItem dagger = new GameObject("Dagger").AddComponent<DaggerItem>();
            dagger.gameObject.AddComponent<CircleCollider2D>();
            dagger.transform.position = avatar.transform.position;
            Entity part = new GameObject("Part").AddComponent<Entity>();
            int detached = 0;
            dagger.onDetach += entity => { detached++; };

            await dagger.OnAttachToObject(part);
            await part.Die(null, false);
            await dagger.PickUp(avatar.entity);
            Assert.Equal(1, detached);
        }
    }
}
