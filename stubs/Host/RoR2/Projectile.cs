// Stand-in for RoR2's projectiles (RoR2, RoR2.Projectile): firing with owner, damage and team,
// flight from ProjectileSimple each FixedUpdate, impact on the first hurtbox of another team or
// world collider reached, impact behaviours, the impact explosion and destruction.
using System.Linq;
using UnityEngine;

namespace RoR2
{
    public class TeamFilter : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
    }
}

namespace RoR2.Projectile
{
    public struct ProjectileImpactInfo
    {
        public Collider collider;
        public Vector3 estimatedPointOfImpact;
        public Vector3 estimatedImpactNormal;
    }

    public interface IProjectileImpactBehavior
    {
        void OnProjectileImpact(ProjectileImpactInfo impactInfo);
    }

    /// <summary>
    /// The game's FireProjectileInfo also carries speed, target and damage-type overrides; none
    /// exist here, so the prefab's values stand.
    /// </summary>
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public float damage;
        public float force;
        public bool crit;
    }

    public class ProjectileManager
    {
        public static ProjectileManager instance { get; } = new ProjectileManager();

        public GameObject FireProjectile(FireProjectileInfo info)
        {
            GameObject projectile = Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            controller.owner = info.owner;
            TeamFilter filter = projectile.GetComponent<TeamFilter>();
            if (filter) filter.teamIndex = TeamComponent.GetObjectTeam(info.owner);
            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            if (damage)
            {
                damage.damage = info.damage;
                damage.force = info.force;
                damage.crit = info.crit;
            }
            return projectile;
        }
    }

    public class ProjectileController : MonoBehaviour
    {
        public GameObject owner;
        public float procCoefficient = 1f;
        public string startSound;
        public GameObject ghostPrefab;

        /// <summary>
        /// Only the start sound is played here. ghostPrefab is never spawned, while the game
        /// creates the ghost as the projectile's visible model.
        /// </summary>
        private void Start()
        {
            if (!string.IsNullOrEmpty(startSound)) Util.PlaySound(startSound, gameObject);
        }

        /// <summary>Tells every impact behaviour on the projectile what it struck.</summary>
        public void Impact(ProjectileImpactInfo impactInfo)
        {
            foreach (IProjectileImpactBehavior behaviour in GetComponents<IProjectileImpactBehavior>()) behaviour.OnProjectileImpact(impactInfo);
        }
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public bool crit;
        public float force;
        public DamageTypeCombo damageType;
    }

    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed;
        public float lifetime = 5f;
        public bool updateAfterFiring;
        private float stopwatch;

        /// <summary>
        /// In this stub, movement is a ray test along transform.forward against collider bounds
        /// each tick. The game instead moves a rigidbody and reports impacts from physics
        /// collisions. updateAfterFiring is ignored.
        /// </summary>
        private void FixedUpdate()
        {
            stopwatch += Time.fixedDeltaTime;
            Vector3 start = transform.position;
            float step = desiredForwardSpeed * Time.fixedDeltaTime;
            TeamIndex team = GetComponent<TeamFilter>() ? GetComponent<TeamFilter>().teamIndex : TeamIndex.None;
            Collider[] own = GetComponentsInChildren<Collider>();
            RaycastHit best = default;
            bool found = false;
            foreach (Collider collider in Physics.Colliders(LayerIndex.world.mask | LayerIndex.entityPrecise.mask))
            {
                HurtBox hurtBox = collider.GetComponent<HurtBox>();
                if ((hurtBox && hurtBox.teamIndex == team) || own.Contains(collider) || own.Any(c => Physics.GetIgnoreCollision(c, collider))) continue;
                if (collider.bounds.IntersectRay(new Ray(start, transform.forward), out float distance) && distance <= step && (!found || distance < best.distance))
                {
                    found = true;
                    best = new RaycastHit { collider = collider, distance = distance, point = start + transform.forward * distance, normal = -transform.forward };
                }
            }
            if (found)
            {
                transform.position = best.point;
                GetComponent<ProjectileController>().Impact(new ProjectileImpactInfo { collider = best.collider, estimatedPointOfImpact = best.point, estimatedImpactNormal = best.normal });
                return;
            }
            transform.position = start + transform.forward * step;
            if (stopwatch >= lifetime) Object.Destroy(gameObject);
        }
    }

    public class ProjectileImpactExplosion : MonoBehaviour, IProjectileImpactBehavior
    {
        public float blastRadius;
        public float blastDamageCoefficient = 1f;
        public float blastProcCoefficient = 1f;
        public bool destroyOnEnemy = true;
        public bool destroyOnWorld;
        public float lifetime = 5f;
        /// <summary>
        /// Here timerAfterImpact only stops detonation at impact, and the lifetime clock still
        /// counts from spawn. The game starts a separate timer after impact.
        /// </summary>
        public bool timerAfterImpact;
        public BlastAttack.FalloffModel falloffModel = BlastAttack.FalloffModel.Linear;
        public GameObject impactEffect;
        public GameObject explosionEffect;
        private float stopwatch;
        private bool detonated;

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            bool enemy = impactInfo.collider && impactInfo.collider.GetComponent<HurtBox>();
            if (impactEffect) EffectManager.SimpleImpactEffect(impactEffect, impactInfo.estimatedPointOfImpact, impactInfo.estimatedImpactNormal, true);
            if (!timerAfterImpact) Detonate();
            if ((enemy && destroyOnEnemy) || (!enemy && destroyOnWorld)) Object.Destroy(gameObject);
        }

        private void FixedUpdate()
        {
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch < lifetime) return;
            Detonate();
            Object.Destroy(gameObject);
        }

        private void Detonate()
        {
            if (detonated) return;
            detonated = true;
            ProjectileController controller = GetComponent<ProjectileController>();
            ProjectileDamage damage = GetComponent<ProjectileDamage>();
            if (explosionEffect) EffectManager.SpawnEffect(explosionEffect, new EffectData { origin = transform.position, scale = blastRadius }, true);
            new BlastAttack
            {
                attacker = controller ? controller.owner : null,
                inflictor = gameObject,
                teamIndex = GetComponent<TeamFilter>() ? GetComponent<TeamFilter>().teamIndex : TeamIndex.None,
                position = transform.position,
                radius = blastRadius,
                baseDamage = damage ? damage.damage * blastDamageCoefficient : 0f,
                baseForce = damage ? damage.force : 0f,
                procCoefficient = blastProcCoefficient,
                crit = damage && damage.crit,
                falloffModel = falloffModel,
                damageType = damage ? damage.damageType : default,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
            }.Fire();
        }
    }

    public class ProjectileGhostController : MonoBehaviour { }

    public class ApplyTorqueOnStart : MonoBehaviour { }
}
