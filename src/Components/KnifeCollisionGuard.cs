using RoR2.Projectile;
using UnityEngine;

namespace JJBAMod.Survivors.Diavolo.Components
{
    /// <summary>
    /// On a fast thrown projectile: it never collides with the one who threw it, even on the
    /// first step when it starts inside the thrower.
    /// </summary>
    public class KnifeCollisionGuard : MonoBehaviour
    {
        private void Start()
        {
            ProjectileController controller = GetComponent<ProjectileController>();
            if (!controller || !controller.owner)
            {
                return;
            }

            foreach (Collider own in GetComponentsInChildren<Collider>())
            {
                foreach (Collider owner in controller.owner.GetComponentsInChildren<Collider>())
                {
                    Physics.IgnoreCollision(own, owner);
                }
            }
        }
    }
}
