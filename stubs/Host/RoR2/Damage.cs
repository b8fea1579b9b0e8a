// Stand-in for RoR2's damage: damage info and types, overlap attacks through hitbox groups, blast
// attacks with falloff, and the On.RoR2.HealthComponent.TakeDamageProcess hook event.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2
{
    /// <summary>
    /// Only three of the game's damage flags are defined in this stub, so other flags cannot be set
    /// or combined.
    /// </summary>
    [Flags]
    public enum DamageType : uint
    {
        Generic = 0,
        Stun1s = 1 << 5,
        BleedOnHit = 1 << 10,
    }

    public enum DamageTypeExtended : uint { Generic = 0 }

    public enum DamageSource : uint { NoneSpecified = 0, Primary = 1, Secondary = 2, Utility = 4, Special = 8 }

    public struct DamageTypeCombo
    {
        public DamageType damageType;
        public DamageTypeExtended damageTypeExtended;
        public DamageSource damageSource;

        public DamageTypeCombo(DamageType damageType, DamageTypeExtended damageTypeExtended, DamageSource damageSource)
        {
            this.damageType = damageType;
            this.damageTypeExtended = damageTypeExtended;
            this.damageSource = damageSource;
        }

        public static DamageTypeCombo GenericPrimary => new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, DamageSource.Primary);
        public static DamageTypeCombo GenericSecondary => new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, DamageSource.Secondary);
        public static DamageTypeCombo GenericSpecial => new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, DamageSource.Special);

        public static DamageTypeCombo operator |(DamageTypeCombo combo, DamageType type) =>
            new DamageTypeCombo(combo.damageType | type, combo.damageTypeExtended, combo.damageSource);

        public static implicit operator DamageTypeCombo(DamageType type) => new DamageTypeCombo(type, DamageTypeExtended.Generic, DamageSource.NoneSpecified);
    }

    public class DamageInfo
    {
        public GameObject attacker;
        public GameObject inflictor;
        public float damage;
        public bool crit;
        public Vector3 position;
        public Vector3 force;
        public float procCoefficient = 1f;
        public DamageTypeCombo damageType;
        public bool rejected;
    }

    public enum AttackerFiltering { NeverHitSelf = 2 }

    public static class TeamRules
    {
        /// <summary>Bodies of the attacker's own team are never hit.</summary>
        public static bool CanHit(TeamIndex attackerTeam, HurtBox hurtBox) =>
            hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.alive && hurtBox.teamIndex != attackerTeam;
    }

    public class OverlapAttack
    {
        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public float damage;
        public float procCoefficient = 1f;
        public GameObject hitEffectPrefab;
        public Vector3 forceVector;
        public float pushAwayForce;
        public HitBoxGroup hitBoxGroup;
        public bool isCrit;
        public DamageTypeCombo damageType;
        public NetworkSoundEventIndex impactSound = NetworkSoundEventIndex.Invalid;

        /// <summary>Healths already hit; each is hit once over every Fire of this attack.</summary>
        private readonly List<HealthComponent> ignoredHealthComponentList = new List<HealthComponent>();

        /// <summary>
        /// Hits come from testing each active hitbox's world-space axis-aligned bounds against
        /// every collider on the entity layer, where the game tests each hitbox's own rotated box.
        /// A hit here only calls TakeDamage and the effect helpers, with no on-hit item procs as in
        /// the game.
        /// </summary>
        public bool Fire()
        {
            if (!hitBoxGroup) return false;
            Bounds[] boxes = hitBoxGroup.hitBoxes.Where(h => h && h.gameObject.activeInHierarchy).Select(h => h.bounds).ToArray();
            bool hit = false;
            foreach (Collider collider in Physics.Colliders(LayerIndex.entityPrecise.mask))
            {
                HurtBox hurtBox = collider.GetComponent<HurtBox>();
                if (!TeamRules.CanHit(teamIndex, hurtBox) || ignoredHealthComponentList.Contains(hurtBox.healthComponent)) continue;
                if (!boxes.Any(b => b.Intersects(collider.bounds))) continue;
                ignoredHealthComponentList.Add(hurtBox.healthComponent);
                hit = true;
                Vector3 away = (hurtBox.transform.position - (attacker ? attacker.transform.position : hurtBox.transform.position)).normalized;
                hurtBox.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = attacker,
                    inflictor = inflictor,
                    damage = damage,
                    crit = isCrit,
                    position = collider.bounds.center,
                    force = forceVector + away * pushAwayForce,
                    procCoefficient = procCoefficient,
                    damageType = damageType,
                });
                if (hitEffectPrefab) EffectManager.SimpleImpactEffect(hitEffectPrefab, collider.bounds.center, -away, true);
                if (impactSound != NetworkSoundEventIndex.Invalid) EffectManager.SimpleSoundEffect(impactSound, collider.bounds.center, true);
            }
            return hit;
        }
    }

    public class BlastAttack
    {
        public enum FalloffModel { None, Linear, SweetSpot }

        public GameObject attacker;
        public GameObject inflictor;
        public TeamIndex teamIndex;
        public Vector3 position;
        public float radius;
        public float baseDamage;
        public float baseForce;
        public Vector3 bonusForce;
        public float procCoefficient = 1f;
        public bool crit;
        public FalloffModel falloffModel = FalloffModel.Linear;
        public DamageTypeCombo damageType;
        public AttackerFiltering attackerFiltering;

        /// <summary>
        /// Hits each health with a hurtbox within the radius once. Linear falloff scales by
        /// 1 - distance/radius (at least a quarter); SweetSpot is full within a quarter of the
        /// radius and half beyond.
        /// </summary>
        public void Fire()
        {
            var hit = new HashSet<HealthComponent>();
            foreach (Collider collider in Physics.OverlapSphere(position, radius, LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Collide))
            {
                HurtBox hurtBox = collider.GetComponent<HurtBox>();
                if (!TeamRules.CanHit(teamIndex, hurtBox) || !hit.Add(hurtBox.healthComponent)) continue;
                if (attackerFiltering == AttackerFiltering.NeverHitSelf && hurtBox.healthComponent.gameObject == attacker) continue;
                float distance = (collider.ClosestPoint(position) - position).magnitude;
                float fraction = radius > 0f ? distance / radius : 0f;
                float falloff = falloffModel == FalloffModel.Linear ? Math.Max(0.25f, 1f - fraction)
                    : falloffModel == FalloffModel.SweetSpot ? (fraction <= 0.25f ? 1f : 0.5f) : 1f;
                Vector3 direction = (collider.bounds.center - position).normalized;
                hurtBox.healthComponent.TakeDamage(new DamageInfo
                {
                    attacker = attacker,
                    inflictor = inflictor,
                    damage = baseDamage * falloff,
                    crit = crit,
                    position = collider.bounds.center,
                    force = direction * baseForce * falloff + bonusForce,
                    procCoefficient = procCoefficient,
                    damageType = damageType,
                });
            }
        }
    }
}

namespace On.RoR2
{
    /// <summary>The hook event for HealthComponent.TakeDamageProcess; the last hook added runs outermost.</summary>
    public static class HealthComponent
    {
        public delegate void orig_TakeDamageProcess(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        public delegate void hook_TakeDamageProcess(orig_TakeDamageProcess orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        private static readonly System.Collections.Generic.List<hook_TakeDamageProcess> hooks = new System.Collections.Generic.List<hook_TakeDamageProcess>();

        public static event hook_TakeDamageProcess TakeDamageProcess
        {
            add => hooks.Add(value);
            remove => hooks.Remove(value);
        }

        /// <summary>
        /// The event only stores delegates in a list, so hooks take effect only when Run is called.
        /// A MonoMod hook instead detours TakeDamageProcess itself, so every call passes through
        /// it.
        /// </summary>
        internal static void Run(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo)
        {
            orig_TakeDamageProcess chain = (s, d) => s.TakeDamageProcess(d);
            foreach (hook_TakeDamageProcess hook in hooks.ToArray())
            {
                orig_TakeDamageProcess inner = chain;
                chain = (s, d) => hook(inner, s, d);
            }
            chain(self, damageInfo);
        }
    }
}
