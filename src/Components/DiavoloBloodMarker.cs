/*
 * When the blood projectile hits something, the server finds the struck body through the
 * collider's hurt box. It gives that body the blood mark debuff for six seconds and stores it as
 * the target on the owner's mark tracker, which Blood Throw's next press checks to choose the
 * backstrike.
 */
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Diavolo.Components
{
    /// <summary>
    /// On the blood projectile: the body it strikes is marked for 6 seconds and handed to the
    /// owner's mark tracker.
    /// </summary>
    public class DiavoloBloodMarker : MonoBehaviour, IProjectileImpactBehavior
    {
        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            HurtBox hurtBox = impactInfo.collider ? impactInfo.collider.GetComponent<HurtBox>() : null;
            CharacterBody victim = hurtBox && hurtBox.healthComponent ? hurtBox.healthComponent.body : null;
            // Clients, and colliders without a hurt box tied to a health component, stop here.
            if (!NetworkServer.active || !victim)
            {
                return;
            }

            victim.AddTimedBuff(DiavoloAssets.bloodMarkDebuff, 6f);
            ProjectileController controller = GetComponent<ProjectileController>();
            DiavoloMarkTracker tracker = controller && controller.owner ? controller.owner.GetComponent<DiavoloMarkTracker>() : null;
            if (tracker)
            {
                // Overwrites any earlier target, so only the latest marked body can be backstruck.
                tracker.target = victim;
            }
        }
    }
}
