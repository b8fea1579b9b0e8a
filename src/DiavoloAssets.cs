/*
 * Loads and registers the survivor's shared assets once at startup and keeps them in static fields
 * for other code to read: hit sound events, five buffs, the blood projectile with a ghost built at
 * runtime, the King Crimson models, the cut-in texture and the ultimate's camera track. Init must
 * run before anything reads those fields, and it stores the asset bundle first because the icon
 * lookups and model loads go through it. CreateBloodProjectile and CreateBloodGhost turn a cloned
 * grenade into a fast, straight shot with its own look.
 */
using JJBAMod.Modules;
using JJBAMod.Survivors.Diavolo.Components;
using JJBAMod.Survivors.Diavolo.SkillStates;
using JJBAMod.Modules.Stands;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using R2API;
using UnityEngine.AddressableAssets;

namespace JJBAMod.Survivors.Diavolo
{
    public static class DiavoloAssets
    {
        public static GameObject kingCrimsonModel;

        public static GameObject kingCrimsonAltModel;

        public static Texture cutInTexture;

        /// <summary>
        /// One event per name in DiavoloSounds.standPunchHits, at the same index.
        /// </summary>
        public static NetworkSoundEventDef[] standPunchHitSoundEvents;

        public static NetworkSoundEventDef diavoloPunchHitSoundEvent;

        public static NetworkSoundEventDef donutHitSoundEvent;
        public static NetworkSoundEventDef smashHitSoundEvent;

        public static BuffDef epitaphBuff;
        public static BuffDef epitaphTriggeredBuff;
        public static BuffDef timeErasedBuff;
        public static BuffDef resultBuff;
        public static BuffDef bloodMarkDebuff;
        public static GameObject bloodProjectilePrefab;

        /// <summary>
        /// Assigned at the start of Init; Icon and the model loads read it, so they only work after
        /// Init has set it.
        /// </summary>
        private static AssetBundle _assetBundle;

        public static void Init(AssetBundle assetBundle)
        {
            _assetBundle = assetBundle;

            //Sounds
            standPunchHitSoundEvents = new NetworkSoundEventDef[DiavoloSounds.standPunchHits.Length];
            for (int i = 0; i < standPunchHitSoundEvents.Length; i++)
            {
                standPunchHitSoundEvents[i] = Content.CreateAndAddNetworkSoundEventDef(DiavoloSounds.standPunchHits[i]);
            }
            diavoloPunchHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef(DiavoloSounds.diavoloPunchHit);
            donutHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef(DiavoloSounds.donutHit);
            smashHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef(DiavoloSounds.smashHit);

            // buffs
            Color passioneRed = new Color(0.85f, 0.15f, 0.3f);
            epitaphBuff = Content.CreateAndAddBuff("bdDiavoloEpitaph", Icon("texDiavoloStandSpecial"), passioneRed, false, false);
            epitaphTriggeredBuff = Content.CreateAndAddBuff("bdDiavoloEpitaphTriggered", Icon("texDiavoloStandSpecial"), Color.white, false, false);
            timeErasedBuff = Content.CreateAndAddBuff("bdDiavoloTimeErased", Icon("texDiavoloUtility"), passioneRed, false, false);
            resultBuff = Content.CreateAndAddBuff("bdDiavoloResult", Icon("texDiavoloUltimate"), new Color(1f, 0.55f, 0.65f), false, false);
            bloodMarkDebuff = Content.CreateAndAddBuff("bdDiavoloBloodMark", Icon("texDiavoloSecondary"), new Color(0.6f, 0f, 0.05f), false, true);

            // the blood, and King Crimson
            CreateBloodProjectile();
            kingCrimsonModel = _assetBundle.LoadAsset<GameObject>("mdlKingCrimson");
            kingCrimsonAltModel = _assetBundle.LoadAsset<GameObject>("mdlKingCrimson1");
            cutInTexture = _assetBundle.LoadAsset<Texture2D>("texDiavoloCutIn");
            // The ultimate's camera track is parsed from a text asset and stored in a static field
            // on the cutscene state.
            KingCrimsonCutscene.track = StandCinematic.LoadTrack(_assetBundle.LoadAsset<TextAsset>("DiavoloUltimateCamera"));

            Asset.ConvertAllRenderersToHopooShader(kingCrimsonModel);
            // The alt model is optional and converted only if the bundle contains it, while the
            // main model is converted unconditionally.
            if (kingCrimsonAltModel)
            {
                Asset.ConvertAllRenderersToHopooShader(kingCrimsonAltModel);
            }

            // Runs last, after every field above has been assigned.
            DiavoloHooks.Init();
        }

        /// <summary>
        /// Turns a clone of the commando's grenade into a straight, fast projectile: at 110 units
        /// per second over a 2 second lifetime it travels up to 220 units before it expires.
        /// </summary>
        private static void CreateBloodProjectile()
        {
            // the commando's grenade, made fast
            bloodProjectilePrefab = Asset.CloneProjectilePrefab("CommandoGrenadeProjectile", "DiavoloBloodProjectile");

            // Removing the start torque stops the clone from spinning when it spawns.
            ApplyTorqueOnStart torque = bloodProjectilePrefab.GetComponent<ApplyTorqueOnStart>();
            if (torque)
            {
                UnityEngine.Object.DestroyImmediate(torque);
            }
            Rigidbody rigidbody = bloodProjectilePrefab.GetComponent<Rigidbody>();
            if (rigidbody)
            {
                // With gravity off it flies in a straight line, and continuous dynamic collision
                // keeps a body this fast from passing through thin colliders between physics
                // steps.
                rigidbody.useGravity = false;
                rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            }

            ProjectileSimple simple = bloodProjectilePrefab.GetComponent<ProjectileSimple>();
            if (!simple)
            {
                simple = bloodProjectilePrefab.AddComponent<ProjectileSimple>();
            }
            simple.desiredForwardSpeed = 110f;
            // updateAfterFiring keeps reapplying the forward speed after launch, so the speed
            // stays at 110.
            simple.updateAfterFiring = true;
            simple.lifetime = 2f;

            // any surface stops it
            ProjectileImpactExplosion impact = bloodProjectilePrefab.GetComponent<ProjectileImpactExplosion>();
            if (impact)
            {
                // Every target within 2.5m of the impact takes the full coefficient because
                // falloff is None; with timerAfterImpact false it explodes on contact instead of
                // waiting.
                impact.blastRadius = 2.5f;
                impact.blastDamageCoefficient = 1f;
                impact.blastProcCoefficient = 1f;
                impact.destroyOnEnemy = true;
                impact.destroyOnWorld = true;
                impact.lifetime = 2f;
                impact.timerAfterImpact = false;
                impact.falloffModel = BlastAttack.FalloffModel.None;

                // Tries the legacy resource path first and falls back to the addressable path if
                // that returns nothing; the same effect is then used for both impact and
                // explosion.
                GameObject impactEffect = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ImpactEffects/ImpactImpSwipe");
                if (!impactEffect)
                {
                    impactEffect = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Characters/Imp/Skills/ImpactImpSwipe.prefab").WaitForCompletion();
                }
                impact.impactEffect = impactEffect;
                impact.explosionEffect = impactEffect;
            }

            bloodProjectilePrefab.AddComponent<KnifeCollisionGuard>();

            // marks what it hits
            bloodProjectilePrefab.AddComponent<DiavoloBloodMarker>();

            ProjectileController controller = bloodProjectilePrefab.GetComponent<ProjectileController>();
            // With an empty start sound the clone plays no launch sound of its own.
            controller.startSound = "";
            controller.procCoefficient = 1f;
            controller.ghostPrefab = CreateBloodGhost();

            Content.AddProjectilePrefab(bloodProjectilePrefab);
        }

        /// <summary>
        /// Builds the ghost as a scene object, copies it into a prefab with PrefabAPI without
        /// network registration, then destroys the scene object, so only the returned prefab
        /// remains.
        /// </summary>
        private static GameObject CreateBloodGhost()
        {
            // a stretched sphere with a trail
            GameObject ghost = new GameObject("DiavoloBloodGhost");

            GameObject streak = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            // The collider is removed so the visual sphere takes no part in physics.
            UnityEngine.Object.DestroyImmediate(streak.GetComponent<Collider>());
            streak.transform.SetParent(ghost.transform, false);
            // Scaled 0.7 on z against 0.28 on x and y, the sphere is 2.5 times longer along its
            // forward axis.
            streak.transform.localScale = new Vector3(0.28f, 0.28f, 0.7f);
            // A new material copied from hotpoo, so the color and smoothness set here leave the
            // shared material unchanged.
            Material material = new Material(Materials.hotpoo);
            material.SetColor("_Color", new Color(0.45f, 0f, 0.03f));
            material.SetFloat("_Smoothness", 0.9f);
            streak.GetComponent<MeshRenderer>().sharedMaterial = material;

            TrailRenderer trail = ghost.AddComponent<TrailRenderer>();
            // The trail lasts a quarter second and narrows from 0.3 to nothing, while its end
            // color fades to zero alpha.
            trail.time = 0.25f;
            trail.startWidth = 0.3f;
            trail.endWidth = 0f;
            trail.minVertexDistance = 0.1f;
            trail.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            Material trailMaterial = Addressables.LoadAssetAsync<Material>("RoR2/Base/Scenes/moon2/MoonBatteries/MoonBatteryBlood/matMoonBatteryTrailBloodSiphon.mat").WaitForCompletion();
            // If the addressable load returns nothing, the trail keeps its default material.
            if (trailMaterial)
            {
                trail.sharedMaterial = trailMaterial;
            }
            trail.startColor = new Color(0.7f, 0f, 0.05f);
            trail.endColor = new Color(0.3f, 0f, 0f, 0f);

            ghost.AddComponent<ProjectileGhostController>();
            GameObject prefab = PrefabAPI.InstantiateClone(ghost, "DiavoloBloodGhost", false);
            UnityEngine.Object.Destroy(ghost);
            return prefab;
        }

        /// <summary>
        /// Looks up a sprite in the bundle by name and returns the general Diavolo icon instead
        /// when no sprite of that name is found.
        /// </summary>
        private static Sprite Icon(string name)
        {
            Sprite sprite = _assetBundle.LoadAsset<Sprite>(name);
            return sprite ? sprite : _assetBundle.LoadAsset<Sprite>("texDiavoloIcon");
        }
    }
}
