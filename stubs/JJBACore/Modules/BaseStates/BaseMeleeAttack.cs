// Replacement of JJBACore's melee state: one overlap attack through a hitbox group, fired inside
// the attack window of a duration that scales with attack speed; a step of a SteppedSkillDef combo.
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Modules.BaseStates
{
    public class BaseMeleeAttack : BaseSkillState, SteppedSkillDef.IStepSetter
    {
        public int swingIndex;

        protected string hitboxGroupName = "SwordGroup";
        protected DamageTypeCombo damageType = DamageTypeCombo.GenericPrimary;
        protected float damageCoefficient = 3.5f;
        protected float procCoefficient = 1f;
        protected float pushForce = 300f;
        protected Vector3 bonusForce = Vector3.zero;
        protected float baseDuration = 1f;
        protected float attackStartPercentTime = 0.2f;
        protected float attackEndPercentTime = 0.4f;
        protected float earlyExitPercentTime = 0.4f;
        protected float hitStopDuration = 0.012f;
        protected float attackRecoil = 0.75f;
        protected float hitHopVelocity = 4f;
        protected bool aimUser = true;
        protected string swingSoundString = "";
        protected GameObject swingSoundSource;
        protected string hitSoundString = "";
        protected string muzzleString = "SwingCenter";
        protected string playbackRateParam = "Slash.playbackRate";
        protected GameObject swingEffectPrefab;
        protected GameObject hitEffectPrefab;
        protected NetworkSoundEventIndex impactSound = NetworkSoundEventIndex.Invalid;

        public float duration;
        private bool hasFired;
        private OverlapAttack attack;

        public void SetStep(int i) => swingIndex = i;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = baseDuration / attackSpeedStat;
            PlayAttackAnimation();
            attack = new OverlapAttack
            {
                damageType = damageType,
                attacker = gameObject,
                inflictor = gameObject,
                teamIndex = GetTeam(),
                damage = damageCoefficient * damageStat,
                procCoefficient = procCoefficient,
                hitEffectPrefab = hitEffectPrefab,
                forceVector = bonusForce,
                pushAwayForce = pushForce,
                hitBoxGroup = FindHitBoxGroup(hitboxGroupName),
                isCrit = RollCrit(),
                impactSound = impactSound,
            };
            ModifyOverlapAttack(attack);
        }

        /// <summary>The model's hitbox group of that name.</summary>
        private HitBoxGroup FindHitBoxGroup(string groupName)
        {
            Transform model = GetModelTransform();
            foreach (HitBoxGroup group in model ? model.GetComponentsInChildren<HitBoxGroup>() : new HitBoxGroup[0])
            {
                if (group.groupName == groupName) return group;
            }
            return null;
        }

        protected virtual void ModifyOverlapAttack(OverlapAttack attack) { }

        protected virtual void PlaySwingEffect()
        {
            if (swingEffectPrefab) EffectManager.SimpleMuzzleFlash(swingEffectPrefab, gameObject, muzzleString, false);
        }

        protected virtual void PlayAttackAnimation() =>
            PlayCrossfade("Gesture, Override", "Slash" + (1 + swingIndex), playbackRateParam, duration, 0.05f);

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration * attackStartPercentTime && fixedAge < duration * attackEndPercentTime)
            {
                if (!hasFired)
                {
                    hasFired = true;
                    PlaySwingEffect();
                    Util.PlaySound(swingSoundString, swingSoundSource ? swingSoundSource : gameObject);
                }
                if (isAuthority && attack.Fire() && !string.IsNullOrEmpty(hitSoundString)) Util.PlaySound(hitSoundString, gameObject);
            }
            if (isAuthority && fixedAge >= duration) outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() =>
            fixedAge >= duration * earlyExitPercentTime ? InterruptPriority.Any : InterruptPriority.Skill;

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            writer.Write(swingIndex);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            swingIndex = reader.ReadInt32();
        }
    }
}
