// Stand-in for R2API: prefab cloning, stat hooks, language tokens, content registration and the
// network compatibility attribute.
using System;
using System.Collections.Generic;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace R2API
{
    public static class PrefabAPI
    {
        /// <summary>A copy of the object kept out of the scene, as a prefab.</summary>
        public static GameObject InstantiateClone(GameObject original, string name, bool registerNetwork = true)
        {
            // registerNetwork is ignored in this stub; R2API, when it is true, also registers the
            // clone as a networked prefab.
            GameObject clone = (GameObject)UnityEngine.Object.Clone(original, false);
            clone.name = name;
            return clone;
        }
    }

    public static class RecalculateStatsAPI
    {
        public class StatHookEventArgs : EventArgs
        {
            public float moveSpeedMultAdd;
            public float critAdd;
        }

        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        /// <summary>Asked for each body's stat changes whenever its stats are recalculated.</summary>
        public static event StatHookEventHandler GetStatCoefficients;

        internal static void Invoke(CharacterBody sender, StatHookEventArgs args) => GetStatCoefficients?.Invoke(sender, args);
    }

    public static class LanguageAPI
    {
        public static void Add(string key, string value) => RoR2.Language.Set(key, value);
    }

    /// <summary>Content added by mods, as the game's catalogs see it.</summary>
    public static class ContentAddition
    {
        public static readonly List<GameObject> bodies = new List<GameObject>();
        public static readonly List<GameObject> masters = new List<GameObject>();
        public static readonly List<GameObject> projectiles = new List<GameObject>();
        public static readonly List<SurvivorDef> survivors = new List<SurvivorDef>();
        public static readonly List<Type> entityStates = new List<Type>();
        public static readonly List<BuffDef> buffs = new List<BuffDef>();
        public static readonly List<NetworkSoundEventDef> networkSoundEvents = new List<NetworkSoundEventDef>();
        public static readonly List<SkillDef> skillDefs = new List<SkillDef>();

        public static bool AddBody(GameObject body) => Add(bodies, body);
        public static bool AddMaster(GameObject master) => Add(masters, master);
        public static bool AddProjectile(GameObject projectile) => Add(projectiles, projectile);
        public static bool AddSurvivorDef(SurvivorDef survivor) => Add(survivors, survivor);
        public static bool AddBuffDef(BuffDef buff) => Add(buffs, buff);
        public static bool AddSkillDef(SkillDef skill) => Add(skillDefs, skill);

        public static bool AddEntityState(Type state, out bool wasAdded) => wasAdded = Add(entityStates, state);

        /// <summary>Sound events take their index in the order they are added.</summary>
        public static bool AddNetworkSoundEventDef(NetworkSoundEventDef def)
        {
            if (!Add(networkSoundEvents, def)) return false;
            // This stub gives the index as soon as a def is added; in RoR2 the sound event catalog
            // assigns indexes when it is built.
            def.index = (NetworkSoundEventIndex)(networkSoundEvents.Count - 1);
            return true;
        }

        private static bool Add<T>(List<T> list, T item)
        {
            if (item == null || list.Contains(item)) return false;
            list.Add(item);
            return true;
        }
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel { EveryoneMustHaveMod }

    public enum VersionStrictness { DifferentModVersionsAreOk, EveryoneNeedSameModVersion }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        /// <summary>
        /// Both levels are dropped in this stub; R2API reads them to build the mod list that
        /// networked players must share.
        /// </summary>
        public NetworkCompatibility(CompatibilityLevel compatibility = CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness versionStrictness = VersionStrictness.DifferentModVersionsAreOk) { }
    }
}
