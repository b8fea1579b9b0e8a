/*
 * A counterattack state that is entered with a target hurt box. It makes the user briefly
 * invincible, teleports them beside the target facing it, and at a fixed fraction of its duration
 * fires one stunning stand punch through the stand's hit box group, then returns to main. The
 * target is serialized so every peer resolves the same victim. Movement and the attack run only on
 * the authority, and the invincibility buff is added only on the server. A minimum interrupt
 * priority of Death keeps ordinary skills from cutting the counter short.
 */
using EntityStates;
using JJBAMod.Modules;
using JJBAMod.Modules.BaseStates;
using JJBAMod.Modules.Stands;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    public class EpitaphCounter : BaseSkillState
    {
        /// <summary>
        /// The duration is not scaled by attack speed, so with hitPercentTime 0.35 the punch always
        /// fires at 0.7 × 0.35 = 0.245 s.
        /// </summary>
        public static float baseDuration = 0.7f;
        public static float hitPercentTime = 0.35f;

        /// <summary>
        /// ResolveHurtBox on this reference can yield null; each use below checks for that.
        /// </summary>
        public HurtBoxReference target;

        private bool hit;
        private StandUser standUser;

        public override void OnEnter()
        {
            base.OnEnter();
            standUser = GetComponent<StandUser>();
            HurtBox victimHurtBox = target.ResolveHurtBox();

            Util.PlaySound(DiavoloSounds.epitaphCounter, gameObject);
            Util.PlaySound(DiavoloSounds.timeErase, gameObject);
            PlayAnimation("Gesture, Override", "EpitaphHit", "ThrowBomb.playbackRate", baseDuration);

            if (NetworkServer.active)
            {
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, baseDuration);
            }

            if (isAuthority && victimHurtBox && victimHurtBox.healthComponent && victimHurtBox.healthComponent.body)
            {
                CharacterBody victim = victimHurtBox.healthComponent.body;
                // This is the horizontal direction from the user to the victim. If the two are
                // within 0.1 units (a squared length of 0.01), the user's facing is used instead
                // of normalizing a near-zero vector.
                Vector3 offset = victim.footPosition - characterBody.footPosition;
                offset.y = 0f;
                offset = offset.sqrMagnitude > 0.01f ? offset.normalized : characterDirection.forward;
                // The user lands past the victim, on the far side from where it started, radius +
                // 2 units out. For example, a victim radius of 1 puts the user 3 units beyond it.
                TeleportHelper.TeleportBody(characterBody, victim.footPosition + offset * (victim.radius + 2f));

                if (characterDirection)
                {
                    // Facing along the negated offset turns the user back toward the victim.
                    characterDirection.forward = -offset;
                }
            }

            if (standUser)
            {
                if (victimHurtBox)
                {
                    standUser.BeginTargetedAction(victimHurtBox, baseDuration, 0.08f);
                }
                else
                {
                    // If there is no resolved victim, the stand falls back to a directional action
                    // along the user's facing.
                    standUser.BeginAction(characterDirection.forward, 1.5f, baseDuration);
                }

                standUser.PlayStandAnimation("EpitaphHit", 0.02f);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The hit flag latches so the punch fires once, even though fixedAge stays past the
            // threshold on later frames.
            if (!hit && fixedAge >= baseDuration * hitPercentTime)
            {
                hit = true;

                // The overlap attack is fired in a single frame, so it only hits what overlaps the
                // stand's hit boxes at that moment. If there is no stand or hit box group, the
                // counter deals no damage.
                if (isAuthority && standUser && standUser.hitBoxGroup)
                {
                    new OverlapAttack
                    {
                        attacker = gameObject,
                        inflictor = gameObject,
                        teamIndex = GetTeam(),
                        damage = DiavoloStaticValues.epitaphDamageCoefficient * damageStat,
                        procCoefficient = 1f,
                        hitEffectPrefab = SharedEffects.punchHitImpactEffect,
                        forceVector = standUser.ActionDirection * 2500f,
                        hitBoxGroup = standUser.hitBoxGroup,
                        isCrit = RollCrit(),
                        damageType = DamageTypeCombo.GenericSpecial | DamageType.Stun1s,
                        impactSound = DiavoloAssets.standPunchHitSoundEvents[2].index
                    }.Fire();
                }
            }

            if (isAuthority && fixedAge >= baseDuration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // The target is the only extra field written, and OnDeserialize reads it back in the
            // same position.
            writer.Write(target);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            target = reader.ReadHurtBoxReference();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Death;
        }
    }
}
