/*
 * Runs King Crimson's Donut as a timed entity state. On entry the authority fixes an aim direction
 * and the stand tracker's current target, both carried over the network, and the stand either
 * chases that target or thrusts along the aim. At hitPercentTime of the scaled duration the hit
 * animation plays and the authority fires one OverlapAttack through the stand's hitbox; at the
 * full duration the authority returns to the main state.
 */
using EntityStates;
using JJBAMod.Modules;
using JJBAMod.Modules.Stands;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    /// <summary>
    /// King Crimson's Donut: the stand goes for the tracked target (or thrusts straight ahead) and,
    /// partway through, strikes through its hitbox.
    /// </summary>
    public class Donut : BaseSkillState
    {
        /// <summary>
        /// Static, so changing either changes every Donut; hitPercentTime is the fraction of the
        /// scaled duration at which the hit fires.
        /// </summary>
        public static float baseDuration = 1.1f;
        public static float hitPercentTime = 0.4f;

        private float duration;
        private bool hit;
        private Vector3 thrustDirection;
        private HurtBoxReference lockedTarget;
        private StandUser standUser;

        public override void OnEnter()
        {
            base.OnEnter();
            // Attack speed shortens the whole move: at 1.1 s base and attack speed 2 it lasts 0.55
            // s, with the hit at 0.22 s.
            this.duration = Donut.baseDuration / this.attackSpeedStat;
            this.standUser = base.GetComponent<StandUser>();

            if (base.isAuthority)
            {
                // Only the authority samples aim and target; other peers receive both through
                // OnDeserialize from what OnSerialize writes.
                this.thrustDirection = base.GetAimRay().direction;
                // lock onto whoever the stand has marked, else dead ahead
                StandTracker standTracker = StandTracker.Of(base.gameObject);
                this.lockedTarget = HurtBoxReference.FromHurtBox(standTracker ? standTracker.GetTrackingTarget() : null);
            }

            Util.PlaySound(DiavoloSounds.donut, base.gameObject);

            if (this.standUser)
            {
                this.standUser.UseStand(DiavoloStaticValues.donutStandCost);
                HurtBox target = this.lockedTarget.ResolveHurtBox();
                // With a resolved target the stand closes on it; the third argument is 80% of the
                // hit time, 0.8 × 0.4 × 1.1 = 0.352 s at attack speed 1 against a 0.44 s hit.
                // Without one it thrusts along the aim.
                if (target)
                {
                    this.standUser.BeginTargetedAction(target, this.duration, Donut.hitPercentTime * this.duration * 0.8f);
                }
                else
                {
                    this.standUser.BeginAction(this.thrustDirection, 2f, this.duration);
                }
                this.standUser.PlayStandAnimation("DonutStart", 0.05f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The hit flag makes this block run once, though fixedAge stays past the threshold on
            // every later tick.
            if (!this.hit && base.fixedAge >= this.duration * Donut.hitPercentTime)
            {
                this.hit = true;
                if (this.standUser)
                {
                    this.standUser.PlayStandAnimation("DonutHit", 0.03f);
                }
                // Playback spans the remaining 60% of the move, 0.66 s at base attack speed.
                base.PlayAnimation("Gesture, Override", "DonutHit", "ThrowBomb.playbackRate", this.duration * (1f - Donut.hitPercentTime));

                // the hit lands through the stand's hitbox, on the authority only
                if (base.isAuthority && this.standUser && this.standUser.hitBoxGroup)
                {
                    // One Fire on a fresh OverlapAttack, so each hurt box in the stand's hitbox is
                    // struck at most once per Donut, pushed along the stand's action direction
                    // with force 3000.
                    new OverlapAttack
                    {
                        attacker = base.gameObject,
                        inflictor = base.gameObject,
                        teamIndex = base.GetTeam(),
                        damage = DiavoloStaticValues.donutDamageCoefficient * this.damageStat,
                        procCoefficient = 1f,
                        hitEffectPrefab = SharedEffects.punchHitImpactEffect,
                        forceVector = this.standUser.ActionDirection * 3000f,
                        pushAwayForce = 0f,
                        hitBoxGroup = this.standUser.hitBoxGroup,
                        isCrit = base.RollCrit(),
                        damageType = new DamageTypeCombo(DamageType.Stun1s | DamageType.BleedOnHit, DamageTypeExtended.Generic, DamageSource.Special),
                        impactSound = DiavoloAssets.donutHitSoundEvent.index,
                    }.Fire();
                }
            }

            // Only the authority ends the state; other peers follow the state machine's network
            // updates.
            if (base.isAuthority && base.fixedAge >= this.duration)
            {
                this.outer.SetNextStateToMain();
            }
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(this.thrustDirection);
            writer.Write(this.lockedTarget);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            // Reads in the order OnSerialize writes: direction first, then the target reference.
            this.thrustDirection = reader.ReadVector3();
            this.lockedTarget = reader.ReadHurtBoxReference();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Skill-priority activations cannot cut this state short; PrioritySkill ones such as
            // Time Erase can.
            return InterruptPriority.PrioritySkill;
        }
    }
}
