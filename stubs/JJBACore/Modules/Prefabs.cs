// Replacement of JJBACore's prefab builders: the body from the game's template with the
// survivor's model, its character model, display, survivor, hitbox groups, state machines and
// the blank AI master.
using System;
using System.Linq;
using EntityStates;
using JJBAMod.Modules.Characters;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JJBAMod.Modules
{
    public static class Prefabs
    {
        internal static GameObject LoadCharacterModel(AssetBundle assetBundle, string modelName) =>
            PrefabAPI.InstantiateClone(assetBundle.LoadAsset<GameObject>(modelName), modelName, false);

        /// <summary>The game's template body with its model swapped for the survivor's and the stats of the body info.</summary>
        internal static GameObject CreateBodyPrefab(GameObject model, BodyInfo bodyInfo)
        {
            // Only the two name tokens, maxHealth and moveSpeed of the body info reach the
            // CharacterBody in this stub. RoR2's CharacterBody also has fields such as baseRegen,
            // baseArmor, baseJumpCount and bodyColor. Here those keep the values of the cloned
            // template body, so healthRegen, armor, jumpCount, bodyColor, crosshair, podPrefab and
            // the camera settings of BodyInfo are ignored.
            GameObject bodyPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"), bodyInfo.bodyName);
            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            Object.DestroyImmediate(modelLocator.modelTransform.gameObject);
            model.transform.SetParent(modelLocator.modelBaseTransform, false);
            modelLocator.modelTransform = model.transform;

            CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();
            body.baseNameToken = bodyInfo.bodyNameToken;
            body.subtitleNameToken = bodyInfo.subtitleNameToken;
            body.baseMaxHealth = bodyInfo.maxHealth;
            body.baseMoveSpeed = bodyInfo.moveSpeed;

            model.AddComponent<CharacterModel>();
            model.AddComponent<Animator>();
            LegacyResourcesAPI.AddHurtBox(model, body);
            ContentAddition.AddBody(bodyPrefab);
            return bodyPrefab;
        }

        /// <summary>Renderer infos from the model's ChildLocator children, on the hopoo shader.</summary>
        internal static CharacterModel SetupCharacterModel(GameObject bodyPrefab, CustomRendererInfo[] customInfos)
        {
            Transform model = bodyPrefab.GetComponent<ModelLocator>().modelTransform;
            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            CharacterModel characterModel = model.GetComponent<CharacterModel>();
            characterModel.baseRendererInfos = customInfos
                .Select(info => childLocator ? childLocator.FindChild(info.childName)?.GetComponent<Renderer>() : null)
                .Where(renderer => renderer)
                .Select(renderer =>
                {
                    if (renderer.sharedMaterial) renderer.sharedMaterial.shader = Materials.hotpoo.shader;
                    return new CharacterModel.RendererInfo { renderer = renderer, defaultMaterial = renderer.sharedMaterial };
                }).ToArray();
            return characterModel;
        }

        internal static GameObject CreateDisplayPrefab(AssetBundle assetBundle, string displayName, GameObject bodyPrefab)
        {
            GameObject display = assetBundle.LoadAsset<GameObject>(displayName);
            return display ? PrefabAPI.InstantiateClone(display, bodyPrefab.name + "Display", false) : null;
        }

        internal static void RegisterNewSurvivor(GameObject bodyPrefab, string tokenPrefix)
        {
            // RoR2's SurvivorDef also has displayPrefab, primaryColor and desiredSortPosition, but
            // this stub sets none of them. The display prefab built just before is never attached
            // to the survivor, and bodyInfo's sortPosition and bodyColor never reach it.
            SurvivorDef survivor = ScriptableObject.CreateInstance<SurvivorDef>();
            survivor.name = bodyPrefab.name.Replace("Body", "");
            survivor.bodyPrefab = bodyPrefab;
            survivor.displayNameToken = tokenPrefix + "NAME";
            survivor.descriptionToken = tokenPrefix + "DESCRIPTION";
            survivor.outroFlavorToken = tokenPrefix + "OUTRO_FLAVOR";
            survivor.mainEndingEscapeFailureFlavorToken = tokenPrefix + "OUTRO_FAILURE";
            ContentAddition.AddSurvivorDef(survivor);
        }

        /// <summary>A hitbox on each named ChildLocator child, gathered in one group on the model.</summary>
        public static void SetupHitBoxGroup(GameObject modelPrefab, string hitBoxGroupName, params string[] hitboxChildNames)
        {
            ChildLocator childLocator = modelPrefab.GetComponent<ChildLocator>();
            HitBoxGroup group = modelPrefab.AddComponent<HitBoxGroup>();
            group.groupName = hitBoxGroupName;
            group.hitBoxes = hitboxChildNames.Select(childLocator.FindChild).Where(t => t).Select(t => t.gameObject.AddComponent<HitBox>()).ToArray();
        }

        public static void ClearEntityStateMachines(GameObject bodyPrefab)
        {
            foreach (EntityStateMachine machine in bodyPrefab.GetComponents<EntityStateMachine>()) Object.DestroyImmediate(machine);
        }

        public static EntityStateMachine AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initalStateType)
        {
            EntityStateMachine machine = AddEntityStateMachine(bodyPrefab, machineName);
            machine.mainStateType = new SerializableEntityStateType(mainStateType);
            machine.initialStateType = new SerializableEntityStateType(initalStateType);
            return machine;
        }

        public static EntityStateMachine AddEntityStateMachine(GameObject bodyPrefab, string machineName)
        {
            EntityStateMachine machine = bodyPrefab.AddComponent<EntityStateMachine>();
            machine.customName = machineName;
            return machine;
        }

        /// <summary>The game's monster master for the body, its skill drivers removed.</summary>
        public static GameObject CreateBlankMasterPrefab(GameObject bodyPrefab, string masterName)
        {
            GameObject master = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/LemurianMaster"), masterName);
            foreach (AISkillDriver driver in master.GetComponents<AISkillDriver>()) Object.DestroyImmediate(driver);
            master.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefab;
            ContentAddition.AddMaster(master);
            return master;
        }
    }
}
