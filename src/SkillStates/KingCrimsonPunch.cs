/*
 * The primary melee combo, which chooses on the authority between a stand punch and a body punch.
 * The stand is used only when the user can afford the attack-speed-scaled cost and the stand
 * tracker reports a target. The choice, aim direction and locked target are serialized so every
 * peer sets the BaseMeleeAttack fields the same way before base.OnEnter. Stand punches redirect
 * the overlap attack to the stand's hit box group, skip the swing effect and play stand
 * animations. Body punches keep the SwordGroup hit boxes and add hit stop and a hop.
 */
using JJBAMod.Modules;
using JJBAMod.Modules.BaseStates;
using JJBAMod.Modules.Stands;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    public class KingCrimsonPunch : BaseMeleeAttack
    {
        private bool useStand;
        private Vector3 punchDirection;
        private HurtBoxReference lockedTarget;
        private StandUser standUser;

        public override void OnEnter()
        {
            standUser = GetComponent<StandUser>();
            // The cost falls as attack speed rises, and the 0.1 floor avoids dividing by zero. For
            // example, a cost of 10 at attack speed 2 becomes 5.
            float standCost = DiavoloStaticValues.punchStandCost / Mathf.Max(characterBody.attackSpeed, 0.1f);

            if (isAuthority)
            {
                punchDirection = GetAimRay().direction;
                // The tracker is consulted only when the stand is affordable. An unaffordable
                // stand or a missing tracker leaves target null, so useStand becomes false.
                StandTracker tracker = standUser && standUser.CanUseStand(standCost) ? StandTracker.Of(gameObject) : null;
                HurtBox target = tracker ? tracker.GetTrackingTarget() : null;
                // The implicit Unity object-to-bool conversion makes useStand true only for a live
                // target.
                useStand = target;
                lockedTarget = HurtBoxReference.FromHurtBox(target);
            }

            // These fields are set before base.OnEnter so the base state starts from this
            // configuration.
            hitboxGroupName = "SwordGroup";
            damageType = DamageTypeCombo.GenericPrimary;
            procCoefficient = 1f;
            bonusForce = Vector3.zero;
            attackStartPercentTime = 0.2f;
            attackEndPercentTime = 0.4f;
            earlyExitPercentTime = 0.55f;
            attackRecoil = 0.5f;
            hitSoundString = "";
            // swingIndex alternates sides, with even indices swinging left and odd indices
            // swinging right.
            muzzleString = swingIndex % 2 == 0 ? "SwingLeft" : "SwingRight";
            playbackRateParam = "Slash.playbackRate";
            swingEffectPrefab = SharedEffects.punchSwingEffect;
            hitEffectPrefab = SharedEffects.punchHitImpactEffect;

            if (useStand)
            {
                damageCoefficient = DiavoloStaticValues.punchDamageCoefficient;
                hitStopDuration = 0f;
                aimUser = false;
                pushForce = 300f;
                baseDuration = 0.75f;
                hitHopVelocity = 0f;
                // The modulo wraps swingIndex over the sound arrays, so for example index 3 with
                // two sounds picks entry 1.
                swingSoundString = DiavoloSounds.standPunchSwings[swingIndex % DiavoloSounds.standPunchSwings.Length];
                swingSoundSource = standUser.StandObject;
                impactSound = DiavoloAssets.standPunchHitSoundEvents[swingIndex % DiavoloAssets.standPunchHitSoundEvents.Length].index;
                // The stand cost is spent on every peer that enters with useStand true, not only
                // on the authority.
                standUser.UseStand(standCost);
            }
            else
            {
                damageCoefficient = DiavoloStaticValues.diavoloPunchDamageCoefficient;
                hitStopDuration = 0.012f;
                pushForce = 150f;
                baseDuration = 0.9f;
                hitHopVelocity = 4f;
                swingSoundString = DiavoloSounds.diavoloSwings[swingIndex % DiavoloSounds.diavoloSwings.Length];
                impactSound = DiavoloAssets.diavoloPunchHitSoundEvent.index;
            }

            base.OnEnter();
            // duration is read only after base.OnEnter has run.
            Util.PlaySound(DiavoloSounds.PunchShout(swingIndex), gameObject);

            if (useStand)
            {
                // The target may be gone by now. In that case the stand acts along the stored
                // punch direction instead.
                HurtBox target = lockedTarget.ResolveHurtBox();
                if (target)
                {
                    // This passes the moment the hit window opens. For example, a duration of 0.75
                    // gives 0.2 × 0.75 = 0.15.
                    standUser.BeginTargetedAction(target, duration, attackStartPercentTime * duration);
                }
                else
                {
                    standUser.BeginAction(punchDirection, 1.6f, duration);
                }

                // Animation names are 1-based, so swingIndex 0 plays Punch1.
                standUser.PlayStandAnimation("Punch" + (1 + swingIndex), 0.05f);
            }
        }

        protected override void ModifyOverlapAttack(OverlapAttack attack)
        {
            base.ModifyOverlapAttack(attack);

            // Only the hit box group is swapped; damage, force and the other fields still come
            // from OnEnter.
            if (useStand && standUser && standUser.hitBoxGroup)
            {
                attack.hitBoxGroup = standUser.hitBoxGroup;
            }
        }

        protected override void PlaySwingEffect()
        {
            // Stand punches show no body swing effect.
            if (useStand)
            {
                return;
            }

            base.PlaySwingEffect();
        }

        protected override void PlayAttackAnimation()
        {
            if (useStand)
            {
                PlayCrossfade("Gesture, Override", "StandPunch" + (1 + swingIndex), playbackRateParam, duration, 0.1f * duration);
            }
            else
            {
                PlayCrossfade("Gesture, Override", "Slash" + (1 + swingIndex), playbackRateParam, duration, 0.1f * duration);
            }
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The write order of useStand, direction and then target must match OnDeserialize.
            writer.Write(useStand);
            writer.Write(punchDirection);
            writer.Write(lockedTarget);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            useStand = reader.ReadBoolean();
            punchDirection = reader.ReadVector3();
            lockedTarget = reader.ReadHurtBoxReference();
        }
    }
}
