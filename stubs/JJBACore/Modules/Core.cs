// Replacement of JJBACore's shared modules: asset bundles and shaders, sound banks, logging,
// language, content registration, shared materials and effects.
using System.Collections.Generic;
using System.IO;
using BepInEx.Logging;
using R2API;
using RoR2;
using UnityEngine;

namespace JJBAMod.Modules
{
    public static class Asset
    {
        private static readonly List<string> bundleFolders = new List<string>();

        public static void AddBundleFolder(string folder) => bundleFolders.Add(folder);

        /// <summary>The named bundle from the folders added, the latest folder first; null when none has it.</summary>
        public static AssetBundle LoadAssetBundle(string bundleName)
        {
            for (int i = bundleFolders.Count - 1; i >= 0; i--)
            {
                string path = Path.Combine(bundleFolders[i], bundleName);
                if (File.Exists(path)) return AssetBundle.LoadFromFile(path);
            }
            return null;
        }

        public static GameObject LoadCrosshair(string crosshairName) => LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair");

        public static GameObject CloneProjectilePrefab(string prefabName, string newPrefabName) =>
            PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/" + prefabName), newPrefabName);

        public static void ConvertAllRenderersToHopooShader(GameObject objectToConvert)
        {
            if (!objectToConvert) return;
            foreach (Renderer renderer in objectToConvert.GetComponentsInChildren<Renderer>())
            {
                if (renderer.sharedMaterial) renderer.sharedMaterial.shader = Materials.hotpoo.shader;
            }
        }
    }

    public static class SoundBanks
    {
        public static void Add(string folder, string bankFile)
        {
            if (!AkSoundEngine.LoadBank(Path.Combine(folder, bankFile))) Log.Warning("sound bank " + bankFile + " not found in " + folder);
        }
    }

    public static class Log
    {
        private static ManualLogSource logSource;

        internal static void Init(ManualLogSource source) => logSource = source;

        public static void Warning(object data) => logSource?.LogWarning(data);
        public static void Error(object data) => logSource?.LogError(data);
    }

    public static class Language
    {
        public static void Add(string token, string text) => LanguageAPI.Add(token, text);
    }

    public static class Content
    {
        public static void AddEntityState(System.Type entityState) => ContentAddition.AddEntityState(entityState, out _);

        public static void AddProjectilePrefab(GameObject projectile) => ContentAddition.AddProjectile(projectile);

        public static NetworkSoundEventDef CreateAndAddNetworkSoundEventDef(string eventName)
        {
            NetworkSoundEventDef def = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            def.name = eventName;
            def.eventName = eventName;
            ContentAddition.AddNetworkSoundEventDef(def);
            return def;
        }

        /// <summary>
        /// RoR2's BuffDef also has iconSprite, buffColor and isDebuff fields, but this stub sets
        /// none of them. The buffIcon, buffColor and isDebuff arguments are ignored, and every buff
        /// made here keeps the BuffDef defaults for those fields.
        /// </summary>
        public static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            BuffDef buff = ScriptableObject.CreateInstance<BuffDef>();
            buff.name = buffName;
            buff.canStack = canStack;
            ContentAddition.AddBuffDef(buff);
            return buff;
        }
    }

    public static class Materials
    {
        private static Material hopoo;

        /// <summary>The game's standard character shader on a plain material.</summary>
        public static Material hotpoo => hopoo ? hopoo : hopoo = new Material(Shader.Find("Hopoo Games/Deferred/Standard")) { name = "matHotpoo" };
    }

    public static class FX
    {
        private static Material sprite;

        public static Material SpriteMaterial => sprite ? sprite : sprite = new Material(Shader.Find("Sprites/Default")) { name = "matSprite" };
    }

    public static class SharedEffects
    {
        public static readonly string[] vanillaSoundbanks = { "Init", "SFX" };

        public static GameObject punchSwingEffect => LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/LoaderSwingBasic");
        public static GameObject punchHitImpactEffect => LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/OmniEffect/OmniImpactVFX");
    }
}
