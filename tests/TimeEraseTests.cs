/*
 * Tests King Crimson's time erase. On activation it hides and speeds Diavolo and clears enemy
 * aggro. It destroys nearby enemy projectiles and leaves his own. When time resumes, the nearest
 * enemies take a critical strike. A final theory checks when the epitaph buff spends its stack on
 * incoming damage. Each test builds its scene through the shared Scene helpers and advances time
 * with PlayerLoop.
 */
using System.Linq;
using JJBAMod.Survivors.Diavolo;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace Tests
{
    public class TimeEraseTests : Scene
    {
        private static GameObject Grenade(GameObject owner, float x, float z)
        {
            GameObject grenade = ProjectileManager.instance.FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/CommandoGrenadeProjectile"),
                position = new Vector3(x, 1f, z),
                rotation = Quaternion.identity,
                owner = owner,
            });
            // Zero forward speed keeps the grenade at its spawn point, so its distance from
            // Diavolo stays fixed for the radius check.
            grenade.GetComponent<ProjectileSimple>().desiredForwardSpeed = 0f;
            return grenade;
        }

        [Fact]
        public void EraseHidesDiavoloSpeedsHimAndBurnsEnemyProjectilesNearby()
        {
            CharacterBody diavolo = Diavolo(), enemy = Enemy(0f, 30f);
            // A LemurianMaster AI is aimed at Diavolo so the test can check that the erase clears
            // its target.
            BaseAI ai = Object.Instantiate(MasterCatalog.FindMasterPrefab("LemurianMaster")).GetComponent<BaseAI>();
            ai.currentEnemy.gameObject = diavolo.gameObject;
            // Grenades sit 6 m and 12 m away (enemy-owned) and 3 m away (Diavolo-owned), to test
            // range and ownership separately.
            GameObject near = Grenade(enemy.gameObject, 6f, 0f), far = Grenade(enemy.gameObject, 0f, 12f), own = Grenade(diavolo.gameObject, 3f, 0f);

            Press(diavolo.GetComponent<SkillLocator>().utility, 0.1f);
            diavolo.healthComponent.TakeDamage(new DamageInfo { attacker = enemy.gameObject, damage = 50f });

            Assert.True(diavolo.HasBuff(DiavoloAssets.timeErasedBuff) && diavolo.HasBuff(RoR2Content.Buffs.Cloak) && diavolo.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.Equal(7.5f * 1.6f, diavolo.moveSpeed, 3);
            Assert.Null(ai.currentEnemy.gameObject);
            // Nothing is lost from the 50 damage because HiddenInvincibility is already active.
            Assert.Equal(0f, Lost(diavolo));
            // A destroyed Unity object converts to false. Only the enemy grenade at 6 m is gone:
            // the 12 m one is out of range and Diavolo's own is spared.
            Assert.Equal((false, true, true), ((bool)near, (bool)far, (bool)own));
            // Added to the 0.1 s press, the erase has ended by about 2.55 s, so the buffs and the
            // 1.6x speed are gone.
            PlayerLoop.Run(2.45f);
            Assert.False(diavolo.HasBuff(DiavoloAssets.timeErasedBuff) || diavolo.HasBuff(RoR2Content.Buffs.Cloak) || diavolo.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.Equal(7.5f, diavolo.moveSpeed, 3);
        }

        [Fact]
        public void WhenTimeResumesTheThreeNearestEnemiesWithinSixteenMetresAreStruckAndHitsCrit()
        {
            CharacterBody diavolo = Diavolo();
            CharacterBody[] enemies = { Enemy(0f, 3f), Enemy(15f, 0f), Enemy(0f, 17f) };
            // Holding for 2.56 s lets the erase run out so time resumes. Enemies at 3 m and 15 m
            // are within 16 m and take 144 each; the one at 17 m takes nothing.
            Press(diavolo.GetComponent<SkillLocator>().utility, 2.56f);

            Assert.Equal(new[] { 144f, 144f, 0f }, enemies.Select(e => (float)System.Math.Round(Lost(e), 2)));
            Assert.Equal(new[] { true, true, false }, enemies.Select(e => e.GetComponent<SetStateOnHurt>().isStunned));
            Assert.True(diavolo.HasBuff(DiavoloAssets.resultBuff));
            // Crit is 100 while resultBuff lasts, and back to 0 two seconds later.
            Assert.Equal(100f, diavolo.crit);
            PlayerLoop.Run(2f);
            Assert.Equal(0f, diavolo.crit);

            // After the cooldown, a second erase with four enemies in range strikes only the three nearest.
            enemies = enemies.Concat(new[] { Enemy(-5f, 0f), Enemy(0f, -8f) }).ToArray();
            PlayerLoop.Run(4.5f);
            Press(diavolo.GetComponent<SkillLocator>().utility, 2.56f);
            // Distances are now 3, 15, 17, 5 and 8 m, so the three nearest (3, 5, 8) are struck.
            // The first enemy reaches 288 from its second hit, and the 15 m one keeps its earlier
            // 144.
            Assert.Equal(new[] { 288f, 144f, 0f, 144f, 144f }, enemies.Select(e => (float)System.Math.Round(Lost(e), 2)));
        }

        [Theory]
        [InlineData("hit", true)]
        [InlineData("rejected", false)]
        [InlineData("no damage", false)]
        [InlineData("self", false)]
        [InlineData("flagged type", false)]
        [InlineData("client", false)]
        public void EpitaphHookUsesAStackOnlyOnRealPositiveNonSelfDamage(string hit, bool blocked)
        {
            CharacterBody diavolo = Diavolo(), enemy = Enemy(0f, 4f);
            diavolo.AddBuff(DiavoloAssets.epitaphBuff);
            // The client case turns the server off for this one hit, so the hook must leave the
            // stack alone.
            NetworkServer.active = hit != "client";
            diavolo.healthComponent.TakeDamage(new DamageInfo
            {
                attacker = hit == "self" ? diavolo.gameObject : enemy.gameObject,
                damage = hit == "no damage" ? 0f : 10f,
                rejected = hit == "rejected",
                damageType = hit == "flagged type" ? (DamageType)2097152 : DamageType.Generic,
            });
            // The server is restored at once so the assertions and later tests run as server.
            NetworkServer.active = true;

            Assert.Equal(blocked, !diavolo.HasBuff(DiavoloAssets.epitaphBuff));
            Assert.Equal(blocked, diavolo.HasBuff(DiavoloAssets.epitaphTriggeredBuff));
            // Damage goes through only where the stack is kept and a real amount lands. The
            // rejected and zero-damage hits cost nothing, and a blocked hit is absorbed.
            Assert.Equal(hit == "self" || hit == "flagged type" || hit == "client" ? 10f : 0f, Lost(diavolo));
        }
    }
}
