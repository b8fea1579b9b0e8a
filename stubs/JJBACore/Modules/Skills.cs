// Replacement of JJBACore's skill and skin builders: generic skill slots with their families,
// skill definitions from SkillDefInfo, skins, and the extra stand-special and ultimate slots.
using System.Linq;
using EntityStates;
using R2API;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace JJBAMod.Modules
{
    public static class Skills
    {
        public static void ClearGenericSkills(GameObject bodyPrefab)
        {
            foreach (GenericSkill skill in bodyPrefab.GetComponents<GenericSkill>()) Object.DestroyImmediate(skill);
        }

        /// <summary>A slot with an empty family, set as the skill locator's slot.</summary>
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject targetPrefab, SkillSlot skillSlot)
        {
            GenericSkill skill = CreateGenericSkillWithSkillFamily(targetPrefab, skillSlot.ToString(), skillSlot.ToString());
            SkillLocator locator = targetPrefab.GetComponent<SkillLocator>();
            if (skillSlot == SkillSlot.Primary) locator.primary = skill;
            if (skillSlot == SkillSlot.Secondary) locator.secondary = skill;
            if (skillSlot == SkillSlot.Utility) locator.utility = skill;
            if (skillSlot == SkillSlot.Special) locator.special = skill;
            return skill;
        }

        /// <summary>A named slot outside the skill locator, with an empty family.</summary>
        public static GenericSkill CreateGenericSkillWithSkillFamily(GameObject targetPrefab, string skillName, string familyName)
        {
            SkillFamily family = ScriptableObject.CreateInstance<SkillFamily>();
            family.name = targetPrefab.name + familyName + "Family";
            GenericSkill skill = targetPrefab.AddComponent<GenericSkill>();
            skill.skillName = skillName;
            skill._skillFamily = family;
            return skill;
        }

        public static T CreateSkillDef<T>(SkillDefInfo info) where T : SkillDef
        {
            // RoR2's SkillDef also has icon, isCombatSkill, mustKeyPress and
            // cancelSprintingOnActivation fields, but this stub copies none of them.
            // info.skillIcon and those three flags are ignored, including the sprint setting the
            // agile constructor sets, and the SkillDef keeps its defaults for them.
            T skillDef = ScriptableObject.CreateInstance<T>();
            skillDef.name = skillDef.skillName = info.skillName;
            skillDef.skillNameToken = info.skillNameToken;
            skillDef.skillDescriptionToken = info.skillDescriptionToken;
            skillDef.keywordTokens = info.keywordTokens;
            skillDef.activationState = info.activationState;
            skillDef.activationStateMachineName = info.activationStateMachineName;
            skillDef.interruptPriority = info.interruptPriority;
            skillDef.baseRechargeInterval = info.baseRechargeInterval;
            skillDef.baseMaxStock = info.baseMaxStock;
            skillDef.requiredStock = info.requiredStock;
            skillDef.stockToConsume = info.stockToConsume;
            skillDef.fullRestockOnAssign = info.fullRestockOnAssign;
            ContentAddition.AddSkillDef(skillDef);
            return skillDef;
        }

        public static void AddPrimarySkills(GameObject targetPrefab, params SkillDef[] skillDefs) => AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().primary.skillFamily, skillDefs);
        public static void AddSecondarySkills(GameObject targetPrefab, params SkillDef[] skillDefs) => AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().secondary.skillFamily, skillDefs);
        public static void AddUtilitySkills(GameObject targetPrefab, params SkillDef[] skillDefs) => AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().utility.skillFamily, skillDefs);
        public static void AddSpecialSkills(GameObject targetPrefab, params SkillDef[] skillDefs) => AddSkillsToFamily(targetPrefab.GetComponent<SkillLocator>().special.skillFamily, skillDefs);

        private static void AddSkillsToFamily(SkillFamily skillFamily, SkillDef[] skillDefs)
        {
            foreach (SkillDef skillDef in skillDefs) AddSkillToFamily(skillFamily, skillDef);
        }

        /// <summary>Appends the skill as the family's next variant.</summary>
        public static void AddSkillToFamily(SkillFamily skillFamily, SkillDef skillDef) =>
            skillFamily.variants = skillFamily.variants.Append(new SkillFamily.Variant { skillDef = skillDef }).ToArray();
    }

    public class SkillDefInfo
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public string[] keywordTokens = new string[0];
        public Sprite skillIcon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName = "Weapon";
        public InterruptPriority interruptPriority = InterruptPriority.Skill;
        public float baseRechargeInterval;
        public int baseMaxStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public bool fullRestockOnAssign = true;
        public bool isCombatSkill = true;
        public bool mustKeyPress;
        public bool cancelSprintingOnActivation = true;

        public SkillDefInfo() { }

        /// <summary>A primary: no cooldown or stock to spend; an agile one keeps sprinting and says so.</summary>
        public SkillDefInfo(string skillName, string skillNameToken, string skillDescriptionToken, Sprite skillIcon, SerializableEntityStateType activationState, string activationStateMachineName, bool agile)
        {
            this.skillName = skillName;
            this.skillNameToken = skillNameToken;
            this.skillDescriptionToken = skillDescriptionToken;
            this.skillIcon = skillIcon;
            this.activationState = activationState;
            this.activationStateMachineName = activationStateMachineName;
            interruptPriority = InterruptPriority.Any;
            requiredStock = 0;
            stockToConsume = 0;
            cancelSprintingOnActivation = !agile;
            if (agile) keywordTokens = new[] { "KEYWORD_AGILE" };
        }
    }

    public static class Skins
    {
        public static SkinDef CreateSkinDef(string skinName, Sprite skinIcon, CharacterModel.RendererInfo[] rendererInfos, GameObject root, UnlockableDef unlockableDef)
        {
            // RoR2's SkinDef also has icon, rootObject and unlockableDef fields, but this stub
            // sets only name, nameToken and rendererInfos. The skinIcon, root and unlockableDef
            // arguments are ignored.
            SkinDef skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = skin.nameToken = skinName;
            skin.rendererInfos = rendererInfos;
            return skin;
        }
    }

    /// <summary>The body's slots beyond the skill locator's four.</summary>
    public class ExtraSkillSlots : MonoBehaviour
    {
        public GenericSkill skill;
    }

    public static class ExtraSkills
    {
        public static ExtraSkillSlots Slots(GameObject body) => body.GetComponent<ExtraSkillSlots>() ?? body.AddComponent<ExtraSkillSlots>();

        public static void AddStandSpecial(GameObject bodyPrefab, SkillDef skillDef)
        {
            GenericSkill slot = Skills.CreateGenericSkillWithSkillFamily(bodyPrefab, "StandSpecial", "StandSpecial");
            Skills.AddSkillToFamily(slot.skillFamily, skillDef);
        }
    }
}
