/*
 * A secondary skill in which the stand slams the ground. OnEnter spends stand cost and, on the
 * authority, records the aim direction and tracked target. It then sends the stand toward the
 * target, or along the aim if there is none. At hitPercentTime of the attack-speed-scaled
 * duration, Smash snaps the point to the ground and the server fires a sweet-spot blast there with
 * an effect and sound. The authority returns to main once the full duration passes.
 */
using EntityStates;
using JJBAMod.Modules.BaseStates;
using JJBAMod.Modules.Stands;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    public class KingCrimsonSmash : BaseSkillState
    {
        public static float baseDuration = 0.8f;
        public static float hitPercentTime = 0.48f;

        private float duration;
        private bool hit;
        private Vector3 smashDirection;
        private HurtBoxReference lockedTarget;
        private StandUser standUser;

        public override void OnEnter()
        {
            base.OnEnter();
            // Attack speed shortens the whole move. For example, attack speed 2 gives 0.4 s, with
            // the hit at 0.4 × 0.48 = 0.192 s.
            duration = baseDuration / attackSpeedStat;
            standUser = GetComponent<StandUser>();

            if (isAuthority)
            {
                smashDirection = GetAimRay().direction;
                StandTracker tracker = StandTracker.Of(gameObject);
                lockedTarget = HurtBoxReference.FromHurtBox(tracker ? tracker.GetTrackingTarget() : null);
            }

            PlayAnimation("Gesture, Override", "Smash", "ThrowBomb.playbackRate", duration);
            Util.PlaySound(DiavoloSounds.smash, gameObject);

            // Without a StandUser there is no cost, stand movement or stand animation, but the
            // smash still lands smashReach in front of the body.
            if (standUser)
            {
                standUser.UseStand(DiavoloStaticValues.smashStandCost);
                HurtBox target = lockedTarget.ResolveHurtBox();
                if (target)
                {
                    // This passes 80 percent of the hit time, which is 0.8 × 0.48 × 0.8 = 0.3072 s
                    // at attack speed 1.
                    standUser.BeginTargetedAction(target, duration, hitPercentTime * duration * 0.8f);
                }
                else
                {
                    standUser.BeginAction(smashDirection, DiavoloStaticValues.smashReach, duration);
                }

                standUser.PlayStandAnimation("Smash", 0.05f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The hit flag latches so Smash runs once. It runs on every peer, but only the server
            // spawns the blast.
            if (!hit && fixedAge >= duration * hitPercentTime)
            {
                hit = true;
                Smash();
            }

            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        private void Smash()
        {
            // The cast starts 1 unit above the point and reaches 8 units down, so the point snaps
            // to world ground up to 7 units below. If no ground is found, the point stays
            // unchanged.
            Vector3 point = standUser ? standUser.StandPosition : characterBody.corePosition + characterDirection.forward * DiavoloStaticValues.smashReach;
            if (Physics.Raycast(point + Vector3.up, Vector3.down, out RaycastHit ground, 8f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                point = ground.point;
            }

            if (!NetworkServer.active)
            {
                return;
            }

            GameObject boom = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ImpactEffects/PodGroundImpact");
            // A fallback prefab is used if the pod impact fails to load; the blast still fires if
            // neither prefab loads.
            if (!boom)
            {
                boom = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniExplosionVFXQuick");
            }

            if (boom)
            {
                EffectManager.SpawnEffect(boom, new EffectData { origin = point, scale = DiavoloStaticValues.smashRadius }, true);
            }

            EffectManager.SimpleSoundEffect(DiavoloAssets.smashHitSoundEvent.index, point, true);
            // The blast applies 400 radial force plus 2200 straight up. Team filtering uses
            // teamIndex, and NeverHitSelf keeps the user out of their own blast.
            new BlastAttack
            {
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                position = point,
                radius = DiavoloStaticValues.smashRadius,
                baseDamage = DiavoloStaticValues.smashDamageCoefficient * damageStat,
                baseForce = 400f,
                bonusForce = Vector3.up * 2200f,
                procCoefficient = 1f,
                crit = RollCrit(),
                falloffModel = BlastAttack.FalloffModel.SweetSpot,
                damageType = DamageTypeCombo.GenericSecondary,
                attackerFiltering = AttackerFiltering.NeverHitSelf
            }.Fire();
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // These are serialized so peers that skipped the authority-only aim code get the same
            // direction and target.
            writer.Write(smashDirection);
            writer.Write(lockedTarget);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            smashDirection = reader.ReadVector3();
            lockedTarget = reader.ReadHurtBoxReference();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
