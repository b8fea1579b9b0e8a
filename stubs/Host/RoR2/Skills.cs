// Stand-in for RoR2's skills (RoR2, RoR2.Skills): skill slots on the body with stock and cooldown,
// skill families and their variants, and stepped combos.
using System;
using System.Linq;
using EntityStates;
using RoR2.Skills;
using UnityEngine;

namespace RoR2
{
    public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }

    public class SkillLocator : MonoBehaviour
    {
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken;
            public string skillDescriptionToken;
            public string keywordToken;
            public Sprite icon;
        }

        public GenericSkill primary;
        public GenericSkill secondary;
        public GenericSkill utility;
        public GenericSkill special;
        public PassiveSkill passiveSkill;

        public GenericSkill[] allSkills => GetComponents<GenericSkill>();
    }

    public class GenericSkill : MonoBehaviour
    {
        public SkillFamily _skillFamily;
        public string skillName;
        public SkillDef baseSkill;

        public int stock;
        public float rechargeStopwatch;
        public SkillDef.BaseSkillInstanceData skillInstanceData;

        /// <summary>
        /// The slot always reports baseSkill here, where the game's slot can report a skill
        /// override set over it.
        /// </summary>
        public SkillFamily skillFamily => _skillFamily;
        public SkillDef skillDef => baseSkill;
        public CharacterBody characterBody => GetComponent<CharacterBody>();
        public EntityStateMachine stateMachine => skillDef ? EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName) : null;
        public int maxStock => skillDef ? skillDef.baseMaxStock : 0;

        private void Awake()
        {
            if (!baseSkill && skillFamily && skillFamily.variants.Length > 0) baseSkill = skillFamily.variants[skillFamily.defaultVariantIndex].skillDef;
            if (baseSkill) SetBaseSkill(baseSkill);
        }

        /// <summary>The loadout's choice: assigns a skill, restocking when it says so.</summary>
        public void SetBaseSkill(SkillDef skill)
        {
            baseSkill = skill;
            skillInstanceData = skill.OnAssigned(this);
            stock = skill.fullRestockOnAssign ? skill.baseMaxStock : 0;
            rechargeStopwatch = 0f;
        }

        public bool IsReady() => skillDef && skillDef.IsReady(this);
        public bool CanExecute() => skillDef && skillDef.CanExecute(this);

        public bool ExecuteIfReady()
        {
            if (!CanExecute()) return false;
            skillDef.OnExecute(this);
            return true;
        }

        /// <summary>
        /// The recharge uses baseRechargeInterval unscaled, while the game shortens it with the
        /// body's cooldown reductions.
        /// </summary>
        internal void RunRecharge(float dt)
        {
            if (stock >= maxStock) return;
            rechargeStopwatch += dt;
            if (rechargeStopwatch < skillDef.baseRechargeInterval) return;
            rechargeStopwatch = 0f;
            stock = Math.Min(maxStock, stock + skillDef.rechargeStock);
        }

        private void FixedUpdate()
        {
            if (skillDef) skillDef.OnFixedUpdate(this);
        }
    }
}

namespace RoR2.Skills
{
    public class SkillFamily : ScriptableObject
    {
        public struct Variant
        {
            public SkillDef skillDef;
        }

        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;
    }

    public class SkillDef : ScriptableObject
    {
        public class BaseSkillInstanceData { }

        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public string[] keywordTokens = new string[0];
        public SerializableEntityStateType activationState;
        public string activationStateMachineName;
        public InterruptPriority interruptPriority;
        public float baseRechargeInterval;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public bool fullRestockOnAssign = true;

        public virtual BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => null;

        public virtual bool IsReady(GenericSkill skillSlot) => skillSlot.stock >= requiredStock;

        public virtual bool CanExecute(GenericSkill skillSlot)
        {
            EntityStateMachine machine = skillSlot.stateMachine;
            return IsReady(skillSlot) && machine && machine.CanInterruptState(interruptPriority);
        }

        public virtual EntityState InstantiateNextState(GenericSkill skillSlot) => activationState.Instantiate();

        public virtual void OnExecute(GenericSkill skillSlot)
        {
            skillSlot.stateMachine.SetInterruptState(InstantiateNextState(skillSlot), interruptPriority);
            skillSlot.stock -= stockToConsume;
        }

        public virtual void OnFixedUpdate(GenericSkill skillSlot) => skillSlot.RunRecharge(Time.fixedDeltaTime);
    }

    /// <summary>A combo: each press hands the next step to the state; the step resets after the grace time.</summary>
    public class SteppedSkillDef : SkillDef
    {
        public interface IStepSetter
        {
            void SetStep(int i);
        }

        public class InstanceData : BaseSkillInstanceData
        {
            public int step;
            public float stepResetTimer;
        }

        public int stepCount = 2;
        public float stepGraceDuration = 0.1f;

        public override BaseSkillInstanceData OnAssigned(GenericSkill skillSlot) => new InstanceData();

        public override EntityState InstantiateNextState(GenericSkill skillSlot)
        {
            EntityState state = base.InstantiateNextState(skillSlot);
            if (state is IStepSetter setter) setter.SetStep(((InstanceData)skillSlot.skillInstanceData).step);
            return state;
        }

        public override void OnExecute(GenericSkill skillSlot)
        {
            base.OnExecute(skillSlot);
            InstanceData data = (InstanceData)skillSlot.skillInstanceData;
            data.step = (data.step + 1) % stepCount;
            data.stepResetTimer = 0f;
        }

        public override void OnFixedUpdate(GenericSkill skillSlot)
        {
            base.OnFixedUpdate(skillSlot);
            InstanceData data = (InstanceData)skillSlot.skillInstanceData;
            data.stepResetTimer = CanExecute(skillSlot) ? data.stepResetTimer + Time.fixedDeltaTime : 0f;
            if (data.stepResetTimer > stepGraceDuration) data.step = 0;
        }
    }
}
