/*
 * Drives the ultimate's cinematic through the StandCutscene base, using four timed segments that
 * choose user and stand states, camera cuts and sounds. At the start it spends stand resource and
 * shows a cut-in. On the server it also stuns each stunnable enemy in range for the cutscene plus
 * 0.8 s. Once cutscene time reaches finishTime, the server gathers enemies nearest first and
 * strikes them one per hit interval. Any enemies still unstruck when the cutscene ends are struck
 * at once, and the authority then hands the Weapon2 machine a silent TimeErase.
 */
using System;
using System.Collections.Generic;
using EntityStates;
using JJBAMod.Modules;
using JJBAMod.Modules.BaseStates;
using JJBAMod.Modules.Stands;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    public class KingCrimsonCutscene : StandCutscene
    {
        /// <summary>
        /// Segment lengths are given in frames and total 46 + 81 + 13 + 41 = 181.
        /// </summary>
        private static readonly Segment[] segments = new Segment[]
        {
            new Segment { userState = "Ult1", standState = "UltStart", cameraSegment = "h1", frames = 46f, sound = DiavoloSounds.ultimateStart },
            new Segment { userState = "Ult2", frames = 81f, sound = DiavoloSounds.timeErase },
            new Segment { userState = "Ult3", frames = 13f },
            new Segment { userState = "Ult4", standState = "UltEnd", cameraSegment = "h3", frames = 41f, sound = DiavoloSounds.ultimateFinish }
        };

        /// <summary>
        /// This field is static, so one track is shared by every instance and returned through
        /// Track.
        /// </summary>
        public static StandCinematic.Track track;

        private const float finishTime = 4.866667f;

        /// <summary>
        /// victims stays null until the first server update at or after finishTime, which marks
        /// that the strike list exists. nextVictim indexes into that list, and nextHit holds the
        /// cutscene time of the next strike.
        /// </summary>
        private List<CharacterBody> victims;
        private int nextVictim;
        private float nextHit;

        protected override Segment[] Segments => segments;

        protected override StandCinematic.Track Track => track;

        protected override string TitleToken => DiavoloSurvivor.DIAVOLO_PREFIX + "ULTIMATE_TITLE";

        protected override Color TitleColor => new Color(0.95f, 0.25f, 0.4f);

        protected override Color TintColor => new Color(0.6f, 0f, 0.15f, 0.12f);

        protected override void OnCutsceneStart()
        {
            if (standUser)
            {
                standUser.UseStand(DiavoloStaticValues.ultimateStandCost);
            }

            // Math.Max guards against an empty segment array; with four segments it passes 3.
            StandCutIn.Show(characterBody, DiavoloAssets.cutInTexture, Math.Max(segments.Length - 1, 0));

            // Stuns and damage happen only on the server, while the stand cost and cut-in above
            // run on every peer.
            if (!NetworkServer.active)
            {
                return;
            }

            foreach (CharacterBody enemy in Enemies())
            {
                SetStateOnHurt ssoh = enemy.GetComponent<SetStateOnHurt>();
                if (ssoh && ssoh.canBeStunned)
                {
                    // The stun outlasts the cutscene by 0.8 s.
                    ssoh.SetStun(Duration + 0.8f);
                }
            }
        }

        private List<CharacterBody> Enemies()
        {
            List<CharacterBody> result = new List<CharacterBody>();
            TeamIndex team = GetTeam();
            // Ranges are compared as squared distances so no square root is taken. For example, a
            // radius of 20 is compared as 400.
            float range = DiavoloStaticValues.ultimateRadius * DiavoloStaticValues.ultimateRadius;
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (body && body.healthComponent && body.healthComponent.alive && body.teamComponent && body.teamComponent.teamIndex != team && (body.corePosition - characterBody.corePosition).sqrMagnitude <= range)
                {
                    result.Add(body);
                }
            }

            // Sorting nearest first means the strikes travel outward from the user.
            result.Sort((a, b) => (a.corePosition - characterBody.corePosition).sqrMagnitude.CompareTo((b.corePosition - characterBody.corePosition).sqrMagnitude));
            return result;
        }

        protected override void OnCutsceneUpdate(float time)
        {
            if (!NetworkServer.active || time < finishTime)
            {
                return;
            }

            // Enemies are gathered at this moment rather than at the start, so range and liveness
            // are judged when the strikes begin.
            if (victims == null)
            {
                victims = Enemies();
                nextHit = time;
                ShakeEmitter.CreateSimpleShakeEmitter(characterBody.corePosition, new Wave { amplitude = 3f, frequency = 25f }, 1.2f, 60f, true);
            }

            // This is a catch-up loop: a long update can strike several victims at once. Slots are
            // measured from the first strike time, so the third victim is due at that time plus
            // two hit intervals.
            while (nextVictim < victims.Count && time >= nextHit)
            {
                Strike(victims[nextVictim++]);
                nextHit += DiavoloStaticValues.ultimateHitInterval;
            }
        }

        private void Strike(CharacterBody enemy)
        {
            // Victims that died or were destroyed since the list was built are skipped, but the
            // caller still advances nextHit for them.
            if (!enemy || !enemy.healthComponent || !enemy.healthComponent.alive)
            {
                return;
            }

            EffectManager.SimpleImpactEffect(SharedEffects.punchHitImpactEffect, enemy.corePosition, Vector3.up, true);
            GameObject splatter = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ImpactEffects/BloodSplatterImpactEffect");
            // If the blood splatter prefab fails to load, a generic explosion is used instead. If
            // neither loads, only the impact effect and sound play.
            if (!splatter)
            {
                splatter = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFXQuick");
            }

            if (splatter)
            {
                EffectManager.SpawnEffect(splatter, new EffectData { origin = enemy.corePosition, scale = enemy.radius * 2f }, true);
            }

            EffectManager.SimpleSoundEffect(DiavoloAssets.donutHitSoundEvent.index, enemy.corePosition, true);
            // Damage is applied directly with no team check here, because Enemies already excluded
            // the user's team.
            enemy.healthComponent.TakeDamage(new DamageInfo
            {
                attacker = gameObject,
                inflictor = gameObject,
                damage = DiavoloStaticValues.ultimateDamageCoefficient * damageStat,
                crit = RollCrit(),
                position = enemy.corePosition,
                force = (enemy.corePosition - characterBody.corePosition).normalized * 2500f + Vector3.up * 1000f,
                procCoefficient = 1f,
                damageType = new DamageTypeCombo(DamageType.BleedOnHit | DamageType.Stun1s, DamageTypeExtended.Generic, DamageSource.Special)
            });
        }

        protected override void OnCutsceneEnd()
        {
            if (NetworkServer.active && victims != null)
            {
                // Any victims left unstruck are hit immediately when the cutscene ends. If it
                // ended before finishTime, victims is null and nobody is struck.
                while (nextVictim < victims.Count)
                {
                    Strike(victims[nextVictim++]);
                }
            }

            if (isAuthority)
            {
                EntityStateMachine timeErase = EntityStateMachine.FindByCustomName(gameObject, "Weapon2");
                if (timeErase)
                {
                    // The erase runs on the Weapon2 machine, alongside whatever Body does next.
                    // silent skips TimeErase's sound and animation, and the ultimate's erase
                    // duration replaces the default.
                    timeErase.SetInterruptState(new TimeErase { eraseDuration = DiavoloStaticValues.ultimateEraseDuration, silent = true }, InterruptPriority.Death);
                }
            }
        }
    }
}
