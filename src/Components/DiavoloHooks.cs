/*
 * Registers two global hooks that give Diavolo's buffs their effects. A damage hook lets the
 * epitaph buff cancel incoming hits, and a stat hook turns the time-erased and result buffs into
 * move speed and crit. Neither buff does anything until Init has been called.
 */
using JJBAMod.Modules;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;
using R2API;

namespace JJBAMod.Survivors.Diavolo.Components
{
    public static class DiavoloHooks
    {
        public static void Init()
        {
            On.RoR2.HealthComponent.TakeDamageProcess += TakeDamageProcess;
            RecalculateStatsAPI.GetStatCoefficients += GetStatCoefficients;
        }

        private static void TakeDamageProcess(On.RoR2.HealthComponent.orig_TakeDamageProcess orig, HealthComponent self, DamageInfo damageInfo)
        {
            // This runs on the server only. It cancels a positive, not-yet-rejected hit while the
            // epitaph buff is present, unless the body hit itself or the damage type has the
            // 2097152 bit set.
            if (NetworkServer.active && self && self.body && damageInfo != null && !damageInfo.rejected && damageInfo.damage > 0f && self.body.HasBuff(DiavoloAssets.epitaphBuff) && damageInfo.attacker != self.gameObject && (damageInfo.damageType.damageType & (DamageType)2097152) == 0)
            {
                // Rejecting the hit before orig runs makes the original process skip it. Each
                // blocked hit consumes one epitaph stack and marks the block with the triggered
                // buff for 0.5 s.
                damageInfo.rejected = true;
                self.body.RemoveBuff(DiavoloAssets.epitaphBuff);
                self.body.AddTimedBuff(DiavoloAssets.epitaphTriggeredBuff, 0.5f);
                EffectManager.SimpleImpactEffect(SharedEffects.punchHitImpactEffect, damageInfo.position, damageInfo.force, true);
            }

            // orig always runs, so hits that were not blocked go through normally.
            orig(self, damageInfo);
        }

        private static void GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            if (!sender)
            {
                return;
            }

            if (sender.HasBuff(DiavoloAssets.timeErasedBuff))
            {
                args.moveSpeedMultAdd += DiavoloStaticValues.timeEraseSpeedBonus;
            }

            if (sender.HasBuff(DiavoloAssets.resultBuff))
            {
                // Adding 100 to critAdd adds 100 percent crit chance while the result buff is
                // active.
                args.critAdd += 100f;
            }
        }
    }
}
