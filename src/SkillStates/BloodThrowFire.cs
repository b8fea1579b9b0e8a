/*
 * An entity state for a single throw: on entering, it plays the throw animation and sound, and the
 * authority fires one projectile along the aim ray at twice the damage stat. Once the state's age
 * reaches a duration scaled by attack speed, the authority returns the machine to its main state.
 */
using EntityStates;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    /// <summary>
    /// Flicks the blood projectile along the aim for 200% damage; what it hits is marked.
    /// </summary>
    public class BloodThrowFire : BaseSkillState
    {
        public static float baseDuration = 0.4f;

        private float duration;

        public override void OnEnter()
        {
            base.OnEnter();
            // At attack speed 2, the 0.4 s base gives 0.2 s, which also sets the animation's
            // playback rate.
            duration = baseDuration / attackSpeedStat;
            PlayAnimation("Gesture, Override", "BloodThrow", "ThrowBomb.playbackRate", duration);
            Util.PlaySound(DiavoloSounds.bloodThrow, gameObject);

            if (isAuthority)
            {
                Ray aimRay = GetAimRay();
                ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                {
                    projectilePrefab = DiavoloAssets.bloodProjectilePrefab,
                    position = aimRay.origin,
                    rotation = Quaternion.LookRotation(aimRay.direction),
                    owner = gameObject,
                    damage = 2f * damageStat,
                    force = 200f,
                    crit = RollCrit()
                });
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (isAuthority && fixedAge >= duration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Only a state of at least skill priority may interrupt the throw before it ends.
            return InterruptPriority.PrioritySkill;
        }
    }
}
