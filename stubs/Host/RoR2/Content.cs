// Stand-in for RoR2's content and services (RoR2, RoR2.WwiseUtils, Wwise): the few game prefabs
// the code loads by path (plain bodies, a master, the commando grenade, blank effects), layers,
// language, buffs, catalogs, effects and sound (which record and play nothing), teleport and shake.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using R2API;
using RoR2.CharacterAI;
using RoR2.Projectile;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public struct LayerIndex
    {
        public int intVal;
        public LayerMask mask => 1 << intVal;

        public static readonly LayerIndex world = new LayerIndex { intVal = 11 };
        public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 14 };
        public static readonly LayerIndex projectile = new LayerIndex { intVal = 13 };
        public static readonly LayerIndex postProcess = new LayerIndex { intVal = 20 };
    }

    public static class LegacyResourcesAPI
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// Only these paths exist in this stub; any other asset path that RoR2 could load gives
        /// null here.
        /// </summary>
        private static readonly Dictionary<string, Func<Object>> content = new Dictionary<string, Func<Object>>
        {
            ["Prefabs/CharacterBodies/CommandoBody"] = () => PlainBody("CommandoBody", 110f),
            ["Prefabs/CharacterBodies/LemurianBody"] = () => PlainBody("LemurianBody", 1000f),
            ["Prefabs/CharacterMasters/LemurianMaster"] = () => PlainMaster("LemurianMaster", Load<GameObject>("Prefabs/CharacterBodies/LemurianBody")),
            ["Prefabs/Projectiles/CommandoGrenadeProjectile"] = () => Grenade(),
            ["Prefabs/NetworkedObjects/SurvivorPod"] = () => Blank("SurvivorPod"),
            ["Prefabs/Crosshair/StandardCrosshair"] = () => Blank("StandardCrosshair"),
            ["Prefabs/Effects/ImpactEffects/ImpactImpSwipe"] = () => Blank("ImpactImpSwipe"),
            ["Prefabs/Effects/ImpactEffects/PodGroundImpact"] = () => Blank("PodGroundImpact"),
            ["Prefabs/Effects/ImpactEffects/Bandit2SmokeBomb"] = () => Blank("Bandit2SmokeBomb"),
            ["Prefabs/Effects/ImpactEffects/BloodSplatterImpactEffect"] = () => Blank("BloodSplatterImpactEffect"),
            ["Prefabs/Effects/OmniEffect/OmniImpactVFX"] = () => Blank("OmniImpactVFX"),
            ["Prefabs/Effects/LoaderSwingBasic"] = () => Blank("LoaderSwingBasic"),
            ["RoR2/Base/Scenes/moon2/MoonBatteries/MoonBatteryBlood/matMoonBatteryTrailBloodSiphon.mat"] = () => new Material(Shader.Find("Standard")) { name = "matMoonBatteryTrailBloodSiphon" },
        };

        /// <summary>The game prefab or asset at the path, built once; an unknown path gives null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (!loaded.TryGetValue(path, out Object asset) && content.TryGetValue(path, out Func<Object> build)) loaded[path] = asset = build();
            return asset as T;
        }

        private static GameObject Blank(string name) => new GameObject(name, false);

        /// <summary>A body with health, team, aim, direction, skills, stun, a Body machine and a model with one hurtbox.</summary>
        private static GameObject PlainBody(string name, float health)
        {
            GameObject body = new GameObject(name, false);
            CharacterBody characterBody = body.AddComponent<CharacterBody>();
            characterBody.baseMaxHealth = health;
            characterBody.baseNameToken = name.ToUpperInvariant() + "_NAME";
            body.AddComponent<HealthComponent>();
            body.AddComponent<TeamComponent>();
            body.AddComponent<InputBankTest>();
            body.AddComponent<CharacterDirection>();
            body.AddComponent<SkillLocator>();
            body.AddComponent<SetStateOnHurt>();
            EntityStateMachine machine = body.AddComponent<EntityStateMachine>();
            machine.customName = "Body";
            machine.initialStateType = machine.mainStateType = new SerializableEntityStateType(typeof(GenericCharacterMain));

            GameObject modelBase = new GameObject("ModelBase", false);
            modelBase.transform.SetParent(body.transform, false);
            GameObject model = new GameObject("mdl" + name, false);
            model.transform.SetParent(modelBase.transform, false);
            model.AddComponent<CharacterModel>();
            model.AddComponent<Animator>();
            ModelLocator locator = body.AddComponent<ModelLocator>();
            locator.modelBaseTransform = modelBase.transform;
            locator.modelTransform = model.transform;
            AddHurtBox(model, characterBody);
            return body;
        }

        /// <summary>One capsule hurtbox on the model, the body's main hurtbox.</summary>
        public static HurtBox AddHurtBox(GameObject model, CharacterBody body)
        {
            GameObject hurtBoxObject = new GameObject("MainHurtbox", false) { layer = LayerIndex.entityPrecise.intVal };
            hurtBoxObject.transform.SetParent(model.transform, false);
            CapsuleCollider capsule = hurtBoxObject.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0f, 1f, 0f);
            capsule.radius = body.radius;
            HurtBoxGroup group = model.GetComponent<HurtBoxGroup>() ?? model.AddComponent<HurtBoxGroup>();
            HurtBox hurtBox = hurtBoxObject.AddComponent<HurtBox>();
            hurtBox.healthComponent = body.GetComponent<HealthComponent>();
            group.hurtBoxes = new[] { hurtBox };
            body.mainHurtBox = hurtBox;
            return hurtBox;
        }

        private static GameObject PlainMaster(string name, GameObject bodyPrefab)
        {
            GameObject master = new GameObject(name, false);
            master.AddComponent<CharacterMaster>().bodyPrefab = bodyPrefab;
            master.AddComponent<BaseAI>();
            return master;
        }

        private static GameObject Grenade()
        {
            GameObject grenade = new GameObject("CommandoGrenadeProjectile", false) { layer = LayerIndex.projectile.intVal };
            grenade.AddComponent<SphereCollider>().radius = 0.3f;
            grenade.AddComponent<Rigidbody>();
            grenade.AddComponent<ApplyTorqueOnStart>();
            grenade.AddComponent<TeamFilter>();
            grenade.AddComponent<ProjectileController>().startSound = "Play_commando_M2_grenade_throw";
            grenade.AddComponent<ProjectileDamage>();
            grenade.AddComponent<ProjectileSimple>().desiredForwardSpeed = 40f;
            ProjectileImpactExplosion explosion = grenade.AddComponent<ProjectileImpactExplosion>();
            explosion.blastRadius = 11f;
            explosion.timerAfterImpact = true;
            return grenade;
        }
    }

    public static class BodyCatalog
    {
        public static GameObject FindBodyPrefab(string name) =>
            ContentAddition.bodies.FirstOrDefault(b => b.name == name) ?? LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/" + name);
    }

    public static class MasterCatalog
    {
        public static GameObject FindMasterPrefab(string name) =>
            ContentAddition.masters.FirstOrDefault(m => m.name == name) ?? LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/" + name);
    }

    public static class Language
    {
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>
        {
            ["KEYWORD_AGILE"] = "<style=cKeywordName>Agile</style><style=cSub>The skill can be used while sprinting.</style>",
        };

        internal static void Set(string token, string text) => strings[token] = text;

        public static bool TokenExists(string token) => token != null && strings.ContainsKey(token);

        public static string GetString(string token) => TokenExists(token) ? strings[token] : token;
    }

    public class UnlockableDef : ScriptableObject { }

    public class SurvivorDef : ScriptableObject
    {
        public GameObject bodyPrefab;
        public string displayNameToken;
        public string descriptionToken;
        public string outroFlavorToken;
        public string mainEndingEscapeFailureFlavorToken;
    }

    public class BuffDef : ScriptableObject
    {
        public bool canStack;
    }

    public static class RoR2Content
    {
        public static class Buffs
        {
            public static readonly BuffDef HiddenInvincibility = Make("bdHiddenInvincibility");
            public static readonly BuffDef Cloak = Make("bdCloak");
            public static readonly BuffDef Bleeding = Make("bdBleeding", true);

            private static BuffDef Make(string name, bool canStack = false)
            {
                BuffDef buff = ScriptableObject.CreateInstance<BuffDef>();
                buff.name = name;
                buff.canStack = canStack;
                return buff;
            }
        }
    }

    public enum NetworkSoundEventIndex { Invalid = -1 }

    public class NetworkSoundEventDef : ScriptableObject
    {
        public string eventName;
        public NetworkSoundEventIndex index = NetworkSoundEventIndex.Invalid;
    }

    public class EffectData
    {
        public Vector3 origin;
        public float scale = 1f;
    }

    /// <summary>Effects draw nothing.</summary>
    public static class EffectManager
    {
        /// <summary>
        /// The transmit flag is ignored in this stub; in RoR2, true sends the effect to clients.
        /// </summary>
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit) { }
        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) { }
        public static void SimpleImpactEffect(GameObject effectPrefab, Vector3 hitPos, Vector3 normal, bool transmit) { }
        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit) { }
        public static void SimpleSoundEffect(NetworkSoundEventIndex soundEventIndex, Vector3 soundPosition, bool transmit) { }
    }

    public static class Util
    {
        /// <summary>
        /// A fixed seed makes every run draw the same rolls, unlike RoR2, whose rolls come from the
        /// run's generators and can take luck into account.
        /// </summary>
        private static readonly System.Random random = new System.Random(0);

        /// <summary>Sound plays nothing.</summary>
        public static void PlaySound(string soundString, GameObject gameObject) { }

        /// <summary>True with the given percent chance.</summary>
        public static bool CheckRoll(float percentChance) => percentChance > 0f && random.NextDouble() * 100.0 < percentChance;
    }

    public static class TeleportHelper
    {
        /// <summary>
        /// This stub moves the transform straight to the given foot position; RoR2 adds the offset
        /// between the body's transform and its feet. In this stub that offset is zero, because
        /// footPosition is transform.position.
        /// </summary>
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition) => body.transform.position = targetFootPosition;
    }

    public struct Wave
    {
        public float amplitude;
        public float frequency;
    }

    /// <summary>Camera shake: records its wave and radius and shakes nothing.</summary>
    public class ShakeEmitter : MonoBehaviour
    {
        public Wave wave;
        public float duration;
        public float radius;

        /// <summary>
        /// scaleShakeRadiusWithLocalScale is ignored in this stub; RoR2 scales the radius by the
        /// emitter's local scale when it is set.
        /// </summary>
        public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 position, Wave wave, float duration, float radius, bool scaleShakeRadiusWithLocalScale)
        {
            GameObject emitter = new GameObject("ShakeEmitter");
            emitter.transform.position = position;
            ShakeEmitter shake = emitter.AddComponent<ShakeEmitter>();
            shake.wave = wave;
            shake.duration = duration;
            shake.radius = radius;
            return shake;
        }
    }
}

namespace RoR2.WwiseUtils
{
    public class SoundbankLoader : MonoBehaviour
    {
        /// <summary>
        /// In this stub the names are only held; RoR2's loader loads the listed banks when it
        /// starts.
        /// </summary>
        public string[] soundbankStrings;
    }
}

/// <summary>Stand-in for Wwise's game object.</summary>
public class AkGameObj : MonoBehaviour { }

/// <summary>Stand-in for Wwise: records loaded banks and plays nothing.</summary>
public static class AkSoundEngine
{
    public static readonly List<string> loadedBanks = new List<string>();

    public static bool LoadBank(string path)
    {
        if (!System.IO.File.Exists(path)) return false;
        loadedBanks.Add(path);
        return true;
    }
}

namespace RoR2
{
    /// <summary>What the screen shows over the game during a cinematic: recorded, drawn nowhere.</summary>
    public static class CinematicScreen
    {
        public static Vector3? cameraPosition;
        public static string title;
        public static Color titleColor;
        public static Color tint;
        public static Texture cutIn;
        public static int cutInSegment;
        public static int segment = -1;
    }
}
