/*
 * Checks what starting the plugins registers for Diavolo. That covers the body and its stats,
 * model, hitbox group, components and stand definition. It also covers the state machines and
 * skill families in slot order, the extra skill slot, skins and AI master, and the states, buffs,
 * network sounds, projectile, cutscene track and sound bank added to content. It further checks
 * that a bundle without the model only warns and adds nothing, and that every token the survivor
 * shows resolves. Last, it checks that each skin index gives the stand and body their materials at
 * spawn.
 */
using System.IO;
using System.Linq;
using EntityStates;
using JJBAMod.Modules;
using JJBAMod.Modules.Stands;
using JJBAMod.Survivors.Diavolo;
using JJBAMod.Survivors.Diavolo.Components;
using JJBAMod.Survivors.Diavolo.SkillStates;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Projectile;
using RoR2.WwiseUtils;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : Scene
    {
        [Fact]
        public void StartRegistersDiavoloWithHisMachinesSkillsSkinsMasterAndContent()
        {
            GameObject body = BodyPrefab;
            Assert.Contains(body, ContentAddition.bodies);
            CharacterBody stats = body.GetComponent<CharacterBody>();
            // Comparing tuples shows all three values when any one of them is wrong.
            Assert.Equal((110f, 7.5f, "TELTELIX_DIAVOLO_NAME"), (stats.baseMaxHealth, stats.baseMoveSpeed, stats.baseNameToken));
            Transform model = body.GetComponent<ModelLocator>().modelTransform;
            Assert.Equal(1.3f, model.localScale.x, 3);
            Assert.Contains(model.GetComponents<HitBoxGroup>(), g => g.groupName == "SwordGroup" && g.hitBoxes.Length == 1);
            Assert.NotNull(body.GetComponent<AkGameObj>());
            Assert.NotNull(body.GetComponent<TimeEraseController>());
            Assert.NotNull(body.GetComponent<KingCrimsonColor>());
            Assert.NotNull(body.GetComponent<SoundbankLoader>());
            Assert.Equal(15f, body.GetComponent<StandTracker>().maxTrackingDistance);
            StandUser stand = body.GetComponent<StandUser>();
            Assert.Equal((120f, "mdlKingCrimson"), (stand.definition.maxGauge, stand.definition.standModelPrefab.name));

            EntityStateMachine[] machines = body.GetComponents<EntityStateMachine>();
            // The expected order fixes machines[0] as "Body", which the next two assertions read.
            Assert.Equal(new[] { "Body", "Weapon", "Weapon2" }, machines.Select(m => m.customName));
            Assert.Equal(typeof(SpawnTeleporterState), machines[0].initialStateType.stateType);
            Assert.Equal(typeof(GenericCharacterMain), machines[0].mainStateType.stateType);

            // Renders a slot as "skillName:variant,variant" so all slots and their variants can be
            // compared in one ordered list.
            string Family(GenericSkill slot) => slot.skillName + ":" + string.Join(",", slot.skillFamily.variants.Select(v => v.skillDef.skillName));
            Assert.Equal(new[]
            {
                "Primary:DiavoloKingCrimson", "Secondary:DiavoloSmash,DiavoloBloodThrow", "Utility:DiavoloTimeErase",
                "Special:DiavoloDonut", "StandSpecial:DiavoloEpitaph", "KingCrimson:DiavoloKingCrimsonUltimate",
            }, body.GetComponents<GenericSkill>().Select(Family));
            // The slot ExtraSkills tracks must be the last GenericSkill, the KingCrimson slot in
            // the list above.
            Assert.Same(ExtraSkills.Slots(body).skill, body.GetComponents<GenericSkill>().Last());
            Assert.IsType<BloodThrowSkillDef>(body.GetComponent<SkillLocator>().secondary.skillFamily.variants[1].skillDef);
            Assert.True(body.GetComponent<SkillLocator>().passiveSkill.enabled);

            Assert.Equal(new[] { "TELTELIX_DIAVOLO_DEFAULT_SKIN_NAME", "TELTELIX_DIAVOLO_COLOR1_SKIN_NAME", "TELTELIX_DIAVOLO_COLOR2_SKIN_NAME" },
                model.GetComponent<ModelSkinController>().skins.Select(s => s.nameToken));

            GameObject master = MasterCatalog.FindMasterPrefab("TeltelixDiavoloMonsterMaster");
            Assert.Same(body, master.GetComponent<CharacterMaster>().bodyPrefab);
            Assert.Equal(new[] { "Use Primary Swing", "Use Secondary Smash", "Use Secondary Blood", "Use Utility Time Erase", "Use Special Donut", "Chase" },
                master.GetComponents<AISkillDriver>().Select(d => d.customName));

            // The first set is the superset: each listed state must be registered, and further
            // registered states are allowed. The buff check below works the same way.
            Assert.Subset(ContentAddition.entityStates.ToHashSet(), new[] { typeof(KingCrimsonPunch), typeof(KingCrimsonSmash), typeof(BloodThrow), typeof(BloodThrowFire),
                typeof(BloodBackstrike), typeof(TimeErase), typeof(Donut), typeof(Epitaph), typeof(EpitaphCounter), typeof(KingCrimsonUltimate), typeof(KingCrimsonCutscene) }.ToHashSet());
            Assert.Subset(ContentAddition.buffs.ToHashSet(), new[] { DiavoloAssets.epitaphBuff, DiavoloAssets.epitaphTriggeredBuff, DiavoloAssets.timeErasedBuff, DiavoloAssets.resultBuff, DiavoloAssets.bloodMarkDebuff }.ToHashSet());
            // Unlike the subset checks, this needs exactly these network sounds in this order: the
            // stand punch hits, then the three named ones.
            Assert.Equal(DiavoloSounds.standPunchHits.Concat(new[] { DiavoloSounds.diavoloPunchHit, DiavoloSounds.donutHit, DiavoloSounds.smashHit }),
                ContentAddition.networkSoundEvents.Select(e => e.eventName));
            // Assert.Single fails if any projectile other than the blood projectile has been
            // registered.
            GameObject blood = Assert.Single(ContentAddition.projectiles);
            Assert.Equal((110f, 2.5f), (blood.GetComponent<ProjectileSimple>().desiredForwardSpeed, blood.GetComponent<ProjectileImpactExplosion>().blastRadius));
            Assert.Null(blood.GetComponent<ApplyTorqueOnStart>());
            Assert.NotNull(KingCrimsonCutscene.track);
            Assert.Contains(AkSoundEngine.loadedBanks, b => Path.GetFileName(b) == "JJBADiavolo.bnk");
        }

        [Fact]
        public void BundleWithoutTheModelWarnsAndRegistersNothing()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            // The bundle folder holds a "jjbadiavolo" file listing only a texture and no model.
            File.WriteAllText(Path.Combine(folder, "jjbadiavolo"), "texture texDiavoloIcon\n");
            // The counts are taken before initializing, so the final assertion shows nothing new
            // was registered.
            int bodies = ContentAddition.bodies.Count, masters = ContentAddition.masters.Count, skills = ContentAddition.skillDefs.Count;
            Asset.AddBundleFolder(folder);

            new DiavoloSurvivor().Initialize();

            // The warning must point to the bundle build script.
            Assert.Contains(Game.warnings, w => w.Contains("Tools/build_bundle.sh"));
            Assert.Equal((bodies, masters, skills), (ContentAddition.bodies.Count, ContentAddition.masters.Count, ContentAddition.skillDefs.Count));
        }

        [Fact]
        public void EveryTokenTheBodySkillsSkinsAndCutsceneNameResolves()
        {
            GameObject body = BodyPrefab;
            CharacterBody stats = body.GetComponent<CharacterBody>();
            SurvivorDef survivor = ContentAddition.survivors.Single(s => s.bodyPrefab == body);
            SkillLocator.PassiveSkill passive = body.GetComponent<SkillLocator>().passiveSkill;
            // Gathers the body, survivor, passive and stand tokens and the ultimate's title. Then,
            // for every variant of every slot, it adds its keyword tokens, name and description,
            // and finally each skin's name.
            var tokens = new[] { stats.baseNameToken, stats.subtitleNameToken, survivor.displayNameToken, survivor.descriptionToken, survivor.outroFlavorToken,
                survivor.mainEndingEscapeFailureFlavorToken, passive.skillNameToken, passive.skillDescriptionToken, passive.keywordToken,
                body.GetComponent<StandUser>().definition.standNameToken, "TELTELIX_DIAVOLO_ULTIMATE_TITLE" }
                .Concat(body.GetComponents<GenericSkill>().SelectMany(s => s.skillFamily.variants)
                    .SelectMany(v => v.skillDef.keywordTokens.Append(v.skillDef.skillNameToken).Append(v.skillDef.skillDescriptionToken)))
                .Concat(body.GetComponent<ModelLocator>().modelTransform.GetComponent<ModelSkinController>().skins.Select(s => s.nameToken));

            // Assert.All reports each missing token by its own name.
            Assert.All(tokens, token => Assert.True(RoR2.Language.TokenExists(token), token + " missing"));
        }

        [Theory]
        [InlineData(0u, "matKingCrimson", "matDiavolo")]
        [InlineData(1u, "matKingCrimson1", "matDiavolo_c1")]
        [InlineData(2u, "matKingCrimson", "matDiavolo_c2")]
        public void OddSkinIndexWearsTheAltStandAtSpawn(uint skin, string standMaterial, string bodyMaterial)
        {
            CharacterBody diavolo = Diavolo(skin);
            // Only one 0.02 s tick runs before the check, so the materials must be in place from
            // the first step.
            PlayerLoop.Tick(0.02f);

            Assert.Equal(standMaterial, Stand(diavolo).StandObject.GetComponentInChildren<Renderer>().sharedMaterial.name);
            Assert.Equal(bodyMaterial, diavolo.modelLocator.modelTransform.GetComponent<CharacterModel>().baseRendererInfos[0].renderer.sharedMaterial.name);
        }
    }
}
