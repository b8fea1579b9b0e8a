using UnityEngine;
using RoR2;
using RoR2.CharacterAI;

namespace JJBAMod.Survivors.Diavolo
{
    /// <summary>
    /// Builds the master for the computer-controlled version of this fighter and the skill drivers
    /// that pick what it does each decision.
    /// </summary>
    public static class DiavoloAI
    {
        /// <summary>
        /// masterName becomes the master prefab's name; bodyPrefab is the body the new master
        /// spawns.
        /// </summary>
        public static void Init(GameObject bodyPrefab, string masterName)
        {
            //The actual master prefab of the character
            GameObject masterPrefab = JJBAMod.Modules.Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);

            // The blank master is expected to already carry a BaseAI, since GetComponent is used
            // without a null check.
            BaseAI baseAI = masterPrefab.GetComponent<BaseAI>();
            baseAI.aimVectorDampTime = 0.1f;
            baseAI.aimVectorMaxSpeed = 360f;

            //melee
            AISkillDriver primarySwing = masterPrefab.AddComponent<AISkillDriver>();
            primarySwing.customName = "Use Primary Swing";
            primarySwing.skillSlot               = RoR2.SkillSlot.Primary;
            primarySwing.requiredSkill           = null;
            // Primary is not gated on readiness, so within 8m it is always selectable and the
            // later drivers only run beyond that range.
            primarySwing.requireSkillReady       = false;
            primarySwing.requireEquipmentReady   = false;
            // Infinite health bounds mean health never rules this driver out.
            primarySwing.minUserHealthFraction   = Mathf.NegativeInfinity;
            primarySwing.maxUserHealthFraction   = Mathf.Infinity;
            primarySwing.minTargetHealthFraction = Mathf.NegativeInfinity;
            primarySwing.maxTargetHealthFraction = Mathf.Infinity;
            primarySwing.minDistance = 0f;
            primarySwing.maxDistance = 8f;
            primarySwing.selectionRequiresTargetLoS = false;
            primarySwing.selectionRequiresOnGround = false;
            primarySwing.selectionRequiresAimTarget = false;
            // -1 means no cap on how often this driver may be chosen.
            primarySwing.maxTimesSelected = -1;
            primarySwing.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            primarySwing.activationRequiresTargetLoS = false;
            primarySwing.activationRequiresAimTargetLoS = false;
            primarySwing.activationRequiresAimConfirmation = false;
            primarySwing.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            primarySwing.moveInputScale = 1f;
            primarySwing.aimType = AISkillDriver.AimType.AtMoveTarget;
            primarySwing.ignoreNodeGraph = false;
            primarySwing.shouldSprint = false;
            primarySwing.shouldFireEquipment = false;
            primarySwing.buttonPressType = AISkillDriver.ButtonPressType.Hold;
            primarySwing.driverUpdateTimerOverride = -1;
            primarySwing.resetCurrentEnemyOnNextDriverSelection = false;
            primarySwing.noRepeat = false;
            primarySwing.nextHighPriorityOverride = null;

            //secondary
            AISkillDriver smash = masterPrefab.AddComponent<AISkillDriver>();
            smash.customName = "Use Secondary Smash";
            smash.skillSlot             = RoR2.SkillSlot.Secondary;
            smash.requireSkillReady     = true;
            smash.minDistance = 0f;
            smash.maxDistance = 8f;
            smash.selectionRequiresTargetLoS = false;
            smash.selectionRequiresOnGround = false;
            smash.selectionRequiresAimTarget = false;
            smash.maxTimesSelected = -1;
            smash.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            smash.activationRequiresTargetLoS = false;
            smash.activationRequiresAimTargetLoS = false;
            // Holds the smash until aim is confirmed, unlike the other drivers.
            smash.activationRequiresAimConfirmation = true;
            smash.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            smash.moveInputScale = 1f;
            smash.aimType = AISkillDriver.AimType.AtMoveTarget;
            smash.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            //utility, strafing the target
            AISkillDriver erase = masterPrefab.AddComponent<AISkillDriver>();
            erase.customName = "Use Utility Time Erase";
            erase.skillSlot             = RoR2.SkillSlot.Utility;
            erase.requireSkillReady     = true;
            // Starts at 8m so it covers the gap just beyond melee reach, up to 20m.
            erase.minDistance = 8f;
            erase.maxDistance = 20;
            // Needs line of sight to be picked, so the AI falls through to the special or chase
            // when the target is hidden.
            erase.selectionRequiresTargetLoS = true;
            erase.selectionRequiresOnGround = false;
            erase.selectionRequiresAimTarget = false;
            erase.maxTimesSelected = -1;
            erase.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            erase.activationRequiresTargetLoS = false;
            erase.activationRequiresAimTargetLoS = false;
            erase.activationRequiresAimConfirmation = false;
            // Strafes instead of chasing, keeping distance while the skill is held.
            erase.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            erase.moveInputScale = 1f;
            erase.aimType = AISkillDriver.AimType.AtMoveTarget;
            erase.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            //special
            AISkillDriver donut = masterPrefab.AddComponent<AISkillDriver>();
            donut.customName = "Use Special Donut";
            donut.skillSlot             = RoR2.SkillSlot.Special;
            donut.requireSkillReady     = true;
            donut.minDistance = 0f;
            // Its range overlaps the utility's, so within 8 to 20m with both ready the utility
            // wins by order.
            donut.maxDistance = 20;
            donut.selectionRequiresTargetLoS = false;
            donut.selectionRequiresOnGround = false;
            donut.selectionRequiresAimTarget = false;
            donut.maxTimesSelected = -1;
            donut.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            donut.activationRequiresTargetLoS = false;
            donut.activationRequiresAimTargetLoS = false;
            donut.activationRequiresAimConfirmation = false;
            donut.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            donut.moveInputScale = 1f;
            donut.aimType = AISkillDriver.AimType.AtMoveTarget;
            donut.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            //lowest priority chase that doesnt require LoS
            AISkillDriver lowPriorityChase = masterPrefab.AddComponent<AISkillDriver>();
            lowPriorityChase.customName = "Chase";
            lowPriorityChase.skillSlot = SkillSlot.None;
            lowPriorityChase.requireSkillReady = false;
            lowPriorityChase.minDistance = 0f;
            lowPriorityChase.maxDistance = float.PositiveInfinity;
            lowPriorityChase.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            lowPriorityChase.activationRequiresTargetLoS = false;
            lowPriorityChase.activationRequiresAimTargetLoS = false;
            lowPriorityChase.activationRequiresAimConfirmation = false;
            lowPriorityChase.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            lowPriorityChase.moveInputScale = 1f;
            lowPriorityChase.aimType = AISkillDriver.AimType.AtMoveTarget;
            lowPriorityChase.buttonPressType = AISkillDriver.ButtonPressType.Hold;
        }
    }
}
