/*
 * Builds the AI master for the survivor body and gives it six skill drivers: punch, smash and
 * blood at close or mid range, time erase between 8 and 20m while strafing, the special within
 * 20m, and a plain chase with no range limit. BaseAI checks its drivers in the order they were
 * added and takes the first whose conditions hold, so the order of the AddComponent calls sets the
 * priority. The chase driver comes last and uses no skill, so it covers any distance the others
 * leave.
 */
using JJBAMod.Modules;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;

namespace JJBAMod.Survivors.Diavolo
{
    public static class DiavoloAI
    {
        /// <summary>
        /// Everything configured below sits on the one master object made from bodyPrefab; nothing
        /// is returned.
        /// </summary>
        public static void Init(GameObject bodyPrefab, string masterName)
        {
            GameObject aiMasterObject = Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);

            BaseAI baseAI = aiMasterObject.GetComponent<BaseAI>();
            // A short damp time and a cap of 360 degrees per second let the aim swing round to the
            // target quickly.
            baseAI.aimVectorDampTime = 0.1f;
            baseAI.aimVectorMaxSpeed = 360f;

            // Primary punch within 8m. requireSkillReady is false, so this driver qualifies even
            // while the primary is on cooldown, and Hold keeps the button down for as long as the
            // driver runs.
            AISkillDriver meleeDriver = aiMasterObject.AddComponent<AISkillDriver>();
            meleeDriver.customName = "Use Primary Swing";
            meleeDriver.skillSlot = SkillSlot.Primary;
            meleeDriver.requiredSkill = null;
            meleeDriver.requireSkillReady = false;
            meleeDriver.requireEquipmentReady = false;
            // Infinite bounds on both health fractions mean neither side's health ever blocks this
            // driver.
            meleeDriver.minUserHealthFraction = float.NegativeInfinity;
            meleeDriver.maxUserHealthFraction = float.PositiveInfinity;
            meleeDriver.minTargetHealthFraction = float.NegativeInfinity;
            meleeDriver.maxTargetHealthFraction = float.PositiveInfinity;
            meleeDriver.minDistance = 0f;
            meleeDriver.maxDistance = 8f;
            meleeDriver.selectionRequiresTargetLoS = false;
            meleeDriver.selectionRequiresOnGround = false;
            meleeDriver.selectionRequiresAimTarget = false;
            // -1 leaves the number of selections unlimited.
            meleeDriver.maxTimesSelected = -1;
            meleeDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            meleeDriver.activationRequiresTargetLoS = false;
            meleeDriver.activationRequiresAimTargetLoS = false;
            meleeDriver.activationRequiresAimConfirmation = false;
            meleeDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            meleeDriver.moveInputScale = 1f;
            meleeDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            meleeDriver.ignoreNodeGraph = false;
            meleeDriver.shouldSprint = false;
            meleeDriver.shouldFireEquipment = false;
            meleeDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
            // -1 keeps the AI's usual driver timer instead of an override.
            meleeDriver.driverUpdateTimerOverride = -1f;
            meleeDriver.resetCurrentEnemyOnNextDriverSelection = false;
            meleeDriver.noRepeat = false;
            meleeDriver.nextHighPriorityOverride = null;

            // Smash within 8m, only when the secondary is ready; fields not set on this driver
            // keep the component's defaults.
            AISkillDriver smashDriver = aiMasterObject.AddComponent<AISkillDriver>();
            smashDriver.customName = "Use Secondary Smash";
            smashDriver.skillSlot = SkillSlot.Secondary;
            smashDriver.requireSkillReady = true;
            smashDriver.minDistance = 0f;
            smashDriver.maxDistance = 8f;
            smashDriver.selectionRequiresTargetLoS = false;
            smashDriver.selectionRequiresOnGround = false;
            smashDriver.selectionRequiresAimTarget = false;
            smashDriver.maxTimesSelected = -1;
            smashDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            smashDriver.activationRequiresTargetLoS = false;
            smashDriver.activationRequiresAimTargetLoS = false;
            // Holds the smash until aim is confirmed.
            smashDriver.activationRequiresAimConfirmation = true;
            smashDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            smashDriver.moveInputScale = 1f;
            smashDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            smashDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            // Shares the secondary slot with the smash driver and presses whatever skill sits
            // there, but reaches out to 40m and needs the enemy in line of sight when the driver
            // is selected; the press still waits for aim confirmation.
            AISkillDriver bloodDriver = aiMasterObject.AddComponent<AISkillDriver>();
            bloodDriver.customName = "Use Secondary Blood";
            bloodDriver.skillSlot = SkillSlot.Secondary;
            bloodDriver.requireSkillReady = true;
            bloodDriver.minDistance = 0f;
            bloodDriver.maxDistance = 40f;
            bloodDriver.selectionRequiresTargetLoS = true;
            bloodDriver.selectionRequiresOnGround = false;
            bloodDriver.selectionRequiresAimTarget = false;
            bloodDriver.maxTimesSelected = -1;
            bloodDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            bloodDriver.activationRequiresTargetLoS = false;
            bloodDriver.activationRequiresAimTargetLoS = false;
            bloodDriver.activationRequiresAimConfirmation = true;
            bloodDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            bloodDriver.moveInputScale = 1f;
            bloodDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            bloodDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            // Utility only between 8 and 20m with line of sight, so time erase is not used at
            // point blank range or at long range.
            AISkillDriver eraseDriver = aiMasterObject.AddComponent<AISkillDriver>();
            eraseDriver.customName = "Use Utility Time Erase";
            eraseDriver.skillSlot = SkillSlot.Utility;
            eraseDriver.requireSkillReady = true;
            eraseDriver.minDistance = 8f;
            eraseDriver.maxDistance = 20f;
            eraseDriver.selectionRequiresTargetLoS = true;
            eraseDriver.selectionRequiresOnGround = false;
            eraseDriver.selectionRequiresAimTarget = false;
            eraseDriver.maxTimesSelected = -1;
            eraseDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            eraseDriver.activationRequiresTargetLoS = false;
            eraseDriver.activationRequiresAimTargetLoS = false;
            eraseDriver.activationRequiresAimConfirmation = false;
            // Strafes around the target instead of closing in while the utility is held.
            eraseDriver.movementType = AISkillDriver.MovementType.StrafeMovetarget;
            eraseDriver.moveInputScale = 1f;
            eraseDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            eraseDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            // Special within 20m, with no line of sight or aim confirmation needed, so it is
            // pressed as soon as it is ready.
            AISkillDriver donutDriver = aiMasterObject.AddComponent<AISkillDriver>();
            donutDriver.customName = "Use Special Donut";
            donutDriver.skillSlot = SkillSlot.Special;
            donutDriver.requireSkillReady = true;
            donutDriver.minDistance = 0f;
            donutDriver.maxDistance = 20f;
            donutDriver.selectionRequiresTargetLoS = false;
            donutDriver.selectionRequiresOnGround = false;
            donutDriver.selectionRequiresAimTarget = false;
            donutDriver.maxTimesSelected = -1;
            donutDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            donutDriver.activationRequiresTargetLoS = false;
            donutDriver.activationRequiresAimTargetLoS = false;
            donutDriver.activationRequiresAimConfirmation = false;
            donutDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            donutDriver.moveInputScale = 1f;
            donutDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            donutDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;

            // Fallback that uses no skill: its infinite maximum distance matches any target range,
            // so the AI keeps chasing whenever no earlier driver applies.
            AISkillDriver chaseDriver = aiMasterObject.AddComponent<AISkillDriver>();
            chaseDriver.customName = "Chase";
            chaseDriver.skillSlot = SkillSlot.None;
            chaseDriver.requireSkillReady = false;
            chaseDriver.minDistance = 0f;
            chaseDriver.maxDistance = float.PositiveInfinity;
            chaseDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            chaseDriver.activationRequiresTargetLoS = false;
            chaseDriver.activationRequiresAimTargetLoS = false;
            chaseDriver.activationRequiresAimConfirmation = false;
            chaseDriver.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            chaseDriver.moveInputScale = 1f;
            chaseDriver.aimType = AISkillDriver.AimType.AtMoveTarget;
            chaseDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold;
        }
    }
}
