// Stand-in for RoR2's entity states (RoR2, EntityStates): state machines with interrupt
// priorities, the base states the mod's states derive from, and plain main and spawn states.
using System;
using System.Linq;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Pain, Stun, Frozen, Vehicle, Death }

    public struct SerializableEntityStateType
    {
        public Type stateType { get; }

        public SerializableEntityStateType(Type stateType) { this.stateType = stateType; }

        public EntityState Instantiate() => stateType != null ? (EntityState)Activator.CreateInstance(stateType) : null;
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;

        protected GameObject gameObject => outer.gameObject;
        protected Transform transform => outer.transform;
        protected CharacterBody characterBody => outer.GetComponent<CharacterBody>();
        protected CharacterDirection characterDirection => outer.GetComponent<CharacterDirection>();
        protected InputBankTest inputBank => outer.GetComponent<InputBankTest>();
        protected ModelLocator modelLocator => outer.GetComponent<ModelLocator>();
        protected bool isAuthority => !characterBody || characterBody.hasEffectiveAuthority;

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;
        public virtual void OnSerialize(NetworkWriter writer) { }
        public virtual void OnDeserialize(NetworkReader reader) { }

        protected T GetComponent<T>() => outer.GetComponent<T>();

        protected Transform GetModelTransform() => modelLocator ? modelLocator.modelTransform : null;

        protected Animator GetModelAnimator() => GetModelTransform() ? GetModelTransform().GetComponent<Animator>() : null;

        /// <summary>
        /// The playbackRateParam and duration arguments are ignored in this stub, so the clip
        /// always plays at normal speed, whereas RoR2 sets that animator parameter so the clip fits
        /// the duration.
        /// </summary>
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam = null, float duration = 0f)
        {
            Animator animator = GetModelAnimator();
            if (animator) animator.Play(animationStateName, layerName);
        }

        /// <summary>
        /// In this stub crossfadeDuration is dropped and the state starts at once through
        /// PlayAnimation, whereas RoR2 blends into it over crossfadeDuration.
        /// </summary>
        protected void PlayCrossfade(string layerName, string animationStateName, string playbackRateParam, float duration, float crossfadeDuration) =>
            PlayAnimation(layerName, animationStateName, playbackRateParam, duration);
    }

    public class BaseState : EntityState
    {
        protected float damageStat;
        protected float attackSpeedStat = 1f;
        protected float critStat;

        public override void OnEnter()
        {
            base.OnEnter();
            if (characterBody)
            {
                damageStat = characterBody.damage;
                attackSpeedStat = characterBody.attackSpeed;
                critStat = characterBody.crit;
            }
        }

        protected Ray GetAimRay() => inputBank ? new Ray(inputBank.aimOrigin, inputBank.aimDirection) : new Ray(transform.position, transform.forward);

        protected bool RollCrit() => Util.CheckRoll(critStat);

        protected TeamIndex GetTeam() => TeamComponent.GetObjectTeam(gameObject);
    }

    public class BaseSkillState : BaseState { }

    /// <summary>The plain main state: stands and waits.</summary>
    public class GenericCharacterMain : BaseState { }

    /// <summary>The idle state of a weapon machine.</summary>
    public class Idle : EntityState { }

    /// <summary>The spawn: hands over to the main state on its first update.</summary>
    public class SpawnTeleporterState : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            outer.SetNextStateToMain();
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Frozen;
    }
}

namespace RoR2
{
    using EntityStates;

    public class EntityStateMachine : MonoBehaviour
    {
        public string customName;
        public SerializableEntityStateType initialStateType = new SerializableEntityStateType(typeof(Idle));
        public SerializableEntityStateType mainStateType = new SerializableEntityStateType(typeof(Idle));

        public EntityState state { get; private set; }
        private EntityState nextState;

        private void Awake() => SetState(initialStateType.Instantiate() ?? new Idle());

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName) =>
            gameObject.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == customName);

        public void SetNextState(EntityState newState) => nextState = newState;

        public void SetNextStateToMain() => SetNextState(mainStateType.Instantiate());

        public bool CanInterruptState(InterruptPriority priority) => (nextState ?? state) == null || (nextState ?? state).GetMinimumInterruptPriority() <= priority;

        public bool SetInterruptState(EntityState newState, InterruptPriority priority)
        {
            if (!CanInterruptState(priority)) return false;
            SetNextState(newState);
            return true;
        }

        public void SetState(EntityState newState)
        {
            nextState = null;
            newState.outer = this;
            state?.OnExit();
            state = newState;
            state.OnEnter();
        }

        private void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            state?.FixedUpdate();
        }

        private void Update()
        {
            if (nextState != null) SetState(nextState);
        }

        private void OnDestroy() => state?.OnExit();
    }
}
