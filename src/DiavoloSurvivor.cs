/*
 * Registers Diavolo as a character only when the asset bundle holds his model: Initialize loads
 * the bundle and stops if Available is false, otherwise base setup runs and InitializeCharacter
 * builds the rest in a fixed order. State machines are created before skills because each skill
 * names the machine it runs on. DiavoloAssets is initialised before AdditionalBodySetup, which
 * passes its stand model to the stand definition. AdditionalBodySetup runs last to scale the model
 * and attach the sound, stand and tracking components. Texture lookups go through Icon, which
 * falls back to a shared icon when the Diavolo one is missing.
 */
using JJBAMod.Modules;
using JJBAMod.Modules.Characters;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Diavolo.Components;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using RoR2.WwiseUtils;
using System.Collections.Generic;
using UnityEngine;

namespace JJBAMod.Survivors.Diavolo
{
    /// <summary>
    /// Diavolo, a stand-user boss.
    ///
    /// Punch combo, Smash, Time Erase, Donut, an Epitaph counter stance and a King Crimson ultimate,
    /// all fought through the King Crimson stand.
    ///
    /// The master is set up by <see cref="DiavoloAI"/>.
    /// </summary>
    public class DiavoloSurvivor : SurvivorBase<DiavoloSurvivor>
    {
        /// <summary>
        /// Prefix shared by every language token this character registers, including the stand,
        /// passive, skill and skin tokens built below.
        /// </summary>
        public const string DIAVOLO_PREFIX = "TELTELIX_DIAVOLO_";

        /// <summary>Scale applied to the body and display models.</summary>
        public const float modelScale = 1.3f;

        public override string assetBundleName => "jjbadiavolo";
        public override string bodyName => "TeltelixDiavoloBody";
        public override string masterName => "TeltelixDiavoloMonsterMaster";
        public override string modelPrefabName => "mdlDiavolo";
        public override string displayPrefabName => "DiavoloDisplay";
        public override string survivorTokenPrefix => DIAVOLO_PREFIX;

        /// <summary>
        /// True only when the bundle loaded, since Unity's object test fails on a null or destroyed
        /// bundle, and it contains an asset named like modelPrefabName; Initialize checks it before
        /// any base setup.
        /// </summary>
        public bool Available =>
            this.assetBundle && this.assetBundle.Contains(this.modelPrefabName);

        /// <summary>
        /// Expression-bodied, so each read builds a fresh BodyInfo; the portrait goes through Icon
        /// and therefore needs assetBundle already loaded.
        /// </summary>
        public override BodyInfo bodyInfo => new BodyInfo
        {
            bodyName = this.bodyName,
            bodyNameToken = DIAVOLO_PREFIX + "NAME",
            subtitleNameToken = DIAVOLO_PREFIX + "SUBTITLE",

            characterPortrait = Icon<Texture>("texDiavoloIcon", "texHenryIcon"),
            bodyColor = new Color(0.9f, 0.3f, 0.5f),
            sortPosition = 103,

            crosshair = Asset.LoadCrosshair("Standard"),
            podPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/NetworkedObjects/SurvivorPod"),

            maxHealth = 110f,
            healthRegen = 1.5f,
            armor = 0f,
            moveSpeed = 7.5f,
            jumpCount = 1,

            cameraParamsVerticalOffset = 1.7f,
            cameraParamsDepth = -12f,
        };

        /// <summary>
        /// Rebuilt on every read from the model's ChildLocator, keeping the order of its transform
        /// pairs, so renderer entries follow whichever children the model names with the Mesh
        /// prefix.
        /// </summary>
        public override CustomRendererInfo[] customRendererInfos
        {
            get
            {
                // every ChildLocator entry whose name starts with "Mesh"
                ChildLocator childLocator = this.characterModelObject ? this.characterModelObject.GetComponent<ChildLocator>() : null;
                if (!childLocator)
                {
                    // No model object yet, or a model without a ChildLocator, yields an empty
                    // array rather than null.
                    return new CustomRendererInfo[0];
                }

                var infos = new List<CustomRendererInfo>();
                foreach (ChildLocator.NameTransformPair pair in childLocator.transformPairs)
                {
                    if (pair.name.StartsWith("Mesh"))
                    {
                        infos.Add(new CustomRendererInfo { childName = pair.name });
                    }
                }

                return infos.ToArray();
            }
        }

        public override UnlockableDef characterUnlockableDef => null;
        public override ItemDisplaysBase itemDisplays => null;

        public override AssetBundle assetBundle { get; protected set; }
        public override GameObject bodyPrefab { get; protected set; }
        public override CharacterBody prefabCharacterBody { get; protected set; }
        public override GameObject characterModelObject { get; protected set; }
        public override CharacterModel prefabCharacterModel { get; protected set; }
        public override GameObject displayPrefab { get; protected set; }

        /// <summary>
        /// Loads name from the bundle and, when that asset is absent, loads fallback instead; if
        /// both are absent the result is null. It reads assetBundle, so it only works after
        /// Initialize has loaded it.
        /// </summary>
        private T Icon<T>(string name, string fallback) where T : Object
        {
            T icon = this.assetBundle.LoadAsset<T>(name);
            return icon ? icon : this.assetBundle.LoadAsset<T>(fallback);
        }

        public override void Initialize()
        {
            // Loaded before the Available check, since Available reads this property.
            this.assetBundle = Asset.LoadAssetBundle(this.assetBundleName);

            // Returning here skips base.Initialize, so no body, master or skills are built from a
            // bundle without the model.
            if (!this.Available)
            {
                Log.Warning("the asset bundle has no diavolo in it yet, skipping him (rebuild it with Tools/build_bundle.sh)");
                return;
            }

            base.Initialize();
        }
        public override void InitializeCharacter()
        {
            // Base setup runs first; the steps below use bodyPrefab and the model properties,
            // which nothing in this class assigns.
            base.InitializeCharacter();

            DiavoloStates.Init();
            DiavoloTokens.Init();
            DiavoloAssets.Init(this.assetBundle);

            // Machines come before skills because every skill def names the machine it activates
            // on, "Weapon" or "Weapon2".
            this.InitializeEntityStateMachines();
            this.InitializeSkills();
            this.InitializeSkins();
            this.InitializeCharacterMaster();
            AdditionalBodySetup();
        }

        private void AdditionalBodySetup()
        {
            // Multiplies rather than assigns, so the model ends up 1.3 times whatever scale the
            // prefab had; a second run would compound it to 1.69.
            this.characterModelObject.transform.localScale *= modelScale;
            // the display model is scaled up to match the body
            if (displayPrefab)
            {
                displayPrefab.transform.localScale *= modelScale;
            }

            // Builds the "SwordGroup" hitbox group from the model's "SwordHitbox" child.
            Prefabs.SetupHitBoxGroup(this.characterModelObject, "SwordGroup", "SwordHitbox");

            // sound object for the body's Wwise events
            if (!this.bodyPrefab.GetComponent<AkGameObj>())
            {
                // Added only when missing, so a second AkGameObj is not stacked on the body.
                this.bodyPrefab.AddComponent<AkGameObj>();
            }
            // These components sit on the body prefab, so every spawned Diavolo instance carries
            // its own copy.
            this.bodyPrefab.AddComponent<TimeEraseController>();

            this.bodyPrefab.AddComponent<KingCrimsonColor>();
            this.bodyPrefab.AddComponent<DiavoloMarkTracker>();

            // the King Crimson stand, standing off behind him
            StandUser standUser = Stands.AddStandUser(this.bodyPrefab, this.bodyName, new StandDefinition
            {
                standNameToken = DIAVOLO_PREFIX + "STAND_NAME",
                color = new Color(0.95f, 0.3f, 0.45f),
                standModelPrefab = DiavoloAssets.kingCrimsonModel,
                modelScale = 1.29f,
                actionModelScale = 1.5f,
                standOffset = new Vector3(0.7f, 0f, -1f),
                standoffFromTarget = modelScale,
                hitboxCenter = new Vector3(0f, 0f, 1.2f),
                hitboxSize = new Vector3(3.3f, 3.3f, 3.5f),
                maxGauge = 120f,
            });

            // locks onto a target within 15 m
            this.bodyPrefab.AddComponent<StandTracker>().maxTrackingDistance = DiavoloStaticValues.punchLockOnRange;

            // vanilla sound banks on both the body and the display
            foreach (GameObject prefab in new[] { this.bodyPrefab, this.displayPrefab })
            {
                // The display prefab may be absent, so each entry is tested before a
                // SoundbankLoader is added to it.
                if (prefab)
                {
                    prefab.AddComponent<SoundbankLoader>().soundbankStrings = SharedEffects.vanillaSoundbanks;
                }
            }
        }

        public override void InitializeEntityStateMachines()
        {
            // punches run on "Weapon"; the stand skills run on "Weapon2"
            Prefabs.ClearEntityStateMachines(this.bodyPrefab);
            // After the clear only Body, Weapon and Weapon2 exist, so punches and stand skills run
            // on separate machines and can overlap, while movement stays on Body.
            Prefabs.AddMainEntityStateMachine(
                this.bodyPrefab, "Body",
                typeof(EntityStates.GenericCharacterMain), typeof(EntityStates.SpawnTeleporterState));
            Prefabs.AddEntityStateMachine(this.bodyPrefab, "Weapon");
            Prefabs.AddEntityStateMachine(this.bodyPrefab, "Weapon2");
        }

        public override void InitializeSkills()
        {
            // Cleared first so earlier GenericSkills on the prefab do not sit alongside the
            // families created below.
            Skills.ClearGenericSkills(this.bodyPrefab);

            this.bodyPrefab.GetComponent<SkillLocator>().passiveSkill = new SkillLocator.PassiveSkill
            {
                enabled = true,
                skillNameToken = DIAVOLO_PREFIX + "PASSIVE_NAME",
                skillDescriptionToken = DIAVOLO_PREFIX + "PASSIVE_DESCRIPTION",
                keywordToken = "KEYWORD_JJBA_STAND",
                icon = Icon<Sprite>("texDiavoloPassive", "texPassiveIcon"),
            };

            // --- PRIMARY: King Crimson punches, a three-step combo
            Skills.CreateGenericSkillWithSkillFamily(this.bodyPrefab, SkillSlot.Primary);
            SteppedSkillDef swings = Skills.CreateSkillDef<SteppedSkillDef>(new SkillDefInfo(
                "DiavoloKingCrimson",
                DIAVOLO_PREFIX + "PRIMARY_PUNCH_NAME",
                DIAVOLO_PREFIX + "PRIMARY_PUNCH_DESCRIPTION",
                Icon<Sprite>("texDiavoloPrimary", "texPrimaryIcon"),
                new EntityStates.SerializableEntityStateType(typeof(SkillStates.KingCrimsonPunch)),
                "Weapon", true));
            // As RoR2's SteppedSkillDef works, each activation advances the step 0, 1, 2 and then
            // wraps to 0; once the skill's state has been left for longer than stepGraceDuration,
            // 0.5 s, the next use restarts from step 0.
            swings.stepCount = 3;
            swings.stepGraceDuration = 0.5f;
            Skills.AddPrimarySkills(this.bodyPrefab, swings);

            // --- SECONDARY: Smash, 5s cooldown
            Skills.CreateGenericSkillWithSkillFamily(this.bodyPrefab, SkillSlot.Secondary);
            StandSkillDef smash = Skills.CreateSkillDef<StandSkillDef>(new SkillDefInfo
            {
                skillName = "DiavoloSmash",
                skillNameToken = DIAVOLO_PREFIX + "SECONDARY_SMASH_NAME",
                skillDescriptionToken = DIAVOLO_PREFIX + "SECONDARY_SMASH_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texDiavoloSecondary", "texSecondaryIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SkillStates.KingCrimsonSmash)),
                activationStateMachineName = "Weapon2",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = 5f,
                baseMaxStock = 1,
                fullRestockOnAssign = true,
                isCombatSkill = true,
                cancelSprintingOnActivation = false,
            });
            // Each cost is the DiavoloStaticValues amount that the matching state spends.
            smash.standCost = DiavoloStaticValues.smashStandCost;
            Skills.AddSecondarySkills(this.bodyPrefab, smash);

            // Blood Throw, the second secondary: its rule lets the backstrike through with a live mark.
            BloodThrowSkillDef blood = Skills.CreateSkillDef<BloodThrowSkillDef>(new SkillDefInfo
            {
                skillName = "DiavoloBloodThrow",
                skillNameToken = DIAVOLO_PREFIX + "SECONDARY_BLOOD_NAME",
                skillDescriptionToken = DIAVOLO_PREFIX + "SECONDARY_BLOOD_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texDiavoloSecondary", "texSecondaryIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SkillStates.BloodThrow)),
                activationStateMachineName = "Weapon2",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = 5f,
                baseMaxStock = 1,
                fullRestockOnAssign = true,
                isCombatSkill = true,
                cancelSprintingOnActivation = false,
            });
            // Smash and Blood Throw go into the one secondary family, so they are alternative
            // picks for the same slot rather than two slots.
            Skills.AddSecondarySkills(this.bodyPrefab, blood);

            // --- UTILITY: Time Erase. 9s cooldown, mustKeyPress, costs 22
            Skills.CreateGenericSkillWithSkillFamily(this.bodyPrefab, SkillSlot.Utility);
            // PrioritySkill, unlike the other Weapon2 skills, so Time Erase can interrupt Donut
            // and Epitaph, whose minimum interrupt priority is PrioritySkill, while Skill-priority
            // entries cannot; isCombatSkill is false, so using it does not count as combat.
            StandSkillDef erase = Skills.CreateSkillDef<StandSkillDef>(new SkillDefInfo
            {
                skillName = "DiavoloTimeErase",
                skillNameToken = DIAVOLO_PREFIX + "UTILITY_ERASE_NAME",
                skillDescriptionToken = DIAVOLO_PREFIX + "UTILITY_ERASE_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texDiavoloUtility", "texUtilityIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SkillStates.TimeErase)),
                activationStateMachineName = "Weapon2",
                interruptPriority = EntityStates.InterruptPriority.PrioritySkill,
                baseRechargeInterval = DiavoloStaticValues.timeEraseCooldown,
                baseMaxStock = 1,
                fullRestockOnAssign = true,
                mustKeyPress = true,
                isCombatSkill = false,
                cancelSprintingOnActivation = false,
            });
            erase.standCost = DiavoloStaticValues.timeEraseStandCost;
            Skills.AddUtilitySkills(this.bodyPrefab, erase);

            // --- SPECIAL: Donut, 8s cooldown
            Skills.CreateGenericSkillWithSkillFamily(this.bodyPrefab, SkillSlot.Special);
            // cancelSprintingOnActivation is true here and on the ultimate only, so these two stop
            // a sprint while the other skills leave it running.
            StandSkillDef donut = Skills.CreateSkillDef<StandSkillDef>(new SkillDefInfo
            {
                skillName = "DiavoloDonut",
                skillNameToken = DIAVOLO_PREFIX + "SPECIAL_DONUT_NAME",
                skillDescriptionToken = DIAVOLO_PREFIX + "SPECIAL_DONUT_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texDiavoloSpecial", "texSpecialIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SkillStates.Donut)),
                activationStateMachineName = "Weapon2",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = DiavoloStaticValues.donutCooldown,
                baseMaxStock = 1,
                fullRestockOnAssign = true,
                isCombatSkill = true,
                cancelSprintingOnActivation = true,
            });
            donut.standCost = DiavoloStaticValues.donutStandCost;
            Skills.AddSpecialSkills(this.bodyPrefab, donut);

            // --- STAND SPECIAL: Epitaph, a counter stance, 7s cooldown
            StandSkillDef epitaph = Skills.CreateSkillDef<StandSkillDef>(new SkillDefInfo
            {
                skillName = "DiavoloEpitaph",
                skillNameToken = DIAVOLO_PREFIX + "STANDSPECIAL_NAME",
                skillDescriptionToken = DIAVOLO_PREFIX + "STANDSPECIAL_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texDiavoloStandSpecial", "texDiavoloUtility"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SkillStates.Epitaph)),
                activationStateMachineName = "Weapon2",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = DiavoloStaticValues.epitaphCooldown,
                baseMaxStock = 1,
                fullRestockOnAssign = true,
                mustKeyPress = true,
                isCombatSkill = true,
                cancelSprintingOnActivation = false,
            });
            epitaph.standCost = DiavoloStaticValues.epitaphStandCost;
            // Epitaph gets no GenericSkill of its own here; it is handed to ExtraSkills, and its
            // icon falls back to the Diavolo utility texture rather than a shared one.
            ExtraSkills.AddStandSpecial(this.bodyPrefab, epitaph);

            // --- ULTIMATE: King Crimson, 45s cooldown, in its own "KingCrimson" slot
            StandSkillDef ultimate = Skills.CreateSkillDef<StandSkillDef>(new SkillDefInfo
            {
                skillName = "DiavoloKingCrimsonUltimate",
                skillNameToken = DIAVOLO_PREFIX + "ULTIMATE_NAME",
                skillDescriptionToken = DIAVOLO_PREFIX + "ULTIMATE_DESCRIPTION",
                keywordTokens = new[] { "KEYWORD_JJBA_STAND" },
                skillIcon = Icon<Sprite>("texDiavoloUltimate", "texSpecialIcon"),
                activationState = new EntityStates.SerializableEntityStateType(typeof(SkillStates.KingCrimsonUltimate)),
                activationStateMachineName = "Weapon2",
                interruptPriority = EntityStates.InterruptPriority.Skill,
                baseRechargeInterval = DiavoloStaticValues.ultimateCooldown,
                baseMaxStock = 1,
                fullRestockOnAssign = true,
                mustKeyPress = true,
                isCombatSkill = true,
                cancelSprintingOnActivation = true,
            });
            ultimate.standCost = DiavoloStaticValues.ultimateStandCost;
            // The family of the "KingCrimson" GenericSkill is filled before ExtraSkills.Slots is
            // pointed at it, so the slot already holds the ultimate when it is assigned.
            GenericSkill ultimateSlot = Skills.CreateGenericSkillWithSkillFamily(this.bodyPrefab, "KingCrimson", "Ultimate");
            Skills.AddSkillToFamily(ultimateSlot.skillFamily, ultimate);
            ExtraSkills.Slots(this.bodyPrefab).skill = ultimateSlot;
        }

        public override void InitializeSkins()
        {
            // Skin 0 is the default built from the model's base renderer infos; colour variants
            // follow it.
            ModelSkinController skinController = this.prefabCharacterModel.gameObject.AddComponent<ModelSkinController>();
            CharacterModel.RendererInfo[] baseRendererInfos = this.prefabCharacterModel.baseRendererInfos;
            List<SkinDef> skins = new List<SkinDef>
            {
                Skins.CreateSkinDef(DIAVOLO_PREFIX + "DEFAULT_SKIN_NAME",
                    Icon<Sprite>("texDiavoloSkin", "texMainSkin"), baseRendererInfos,
                    this.prefabCharacterModel.gameObject, null)
            };

            // colour variants: each renderer's material swapped for its "_c1".."_c3" twin when the
            // bundle has one; a variant with no twins at all is skipped
            for (int i = 1; i <= 3; i++)
            {
                // RendererInfo is a struct, so Clone copies every entry and the edits below leave
                // baseRendererInfos and the default skin untouched.
                CharacterModel.RendererInfo[] variantInfos = (CharacterModel.RendererInfo[])baseRendererInfos.Clone();
                bool variantAdded = false;
                for (int rendererIndex = 0; rendererIndex < variantInfos.Length; rendererIndex++)
                {
                    // For example, a default material named matBody looks up matBody_c2 on variant
                    // 2; renderers without a material or without that twin keep the base material.
                    Material variant = variantInfos[rendererIndex].defaultMaterial
                        ? this.assetBundle.LoadAsset<Material>(variantInfos[rendererIndex].defaultMaterial.name + "_c" + i)
                        : null;
                    if (variant)
                    {
                        variantInfos[rendererIndex].defaultMaterial = variant;
                        variantAdded = true;
                    }
                }

                // Skipped variants leave no gap: if _c1 twins are absent but _c2 ones exist,
                // COLOR2 becomes the second skin in the array.
                if (!variantAdded)
                {
                    continue;
                }

                skins.Add(Skins.CreateSkinDef(DIAVOLO_PREFIX + "COLOR" + i + "_SKIN_NAME",
                    Icon<Sprite>("texDiavoloSkin", "texMainSkin"), variantInfos,
                    this.prefabCharacterModel.gameObject, null));
            }
            // Array order is the skin index order: default first, then the variants that were
            // found, all sharing one icon.
            skinController.skins = skins.ToArray();
        }

        public override void InitializeCharacterMaster()
        {
            // Hands the finished body prefab and masterName to DiavoloAI, after the skills and
            // state machines are already on the body.
            DiavoloAI.Init(this.bodyPrefab, this.masterName);
        }
    }
}
