/*
 * Tuning constants for the survivor's skills, grouped per skill. Being const, each value is
 * substituted at compile time into every place that uses it.
 */
namespace JJBAMod.Survivors.Diavolo
{
    public static class DiavoloStaticValues
    {
        public const float punchDamageCoefficient = 2.8f;
        public const float diavoloPunchDamageCoefficient = 1.2f;
        public const float punchLockOnRange = 15f;
        public const float punchStandCost = 4f;

        public const float smashDamageCoefficient = 4.5f;
        public const float smashRadius = 7f;
        public const float smashReach = 3f;
        public const float smashStandCost = 14f;

        public const float timeEraseDuration = 2.5f;
        public const float timeEraseSpeedBonus = 0.6f;
        /// <summary>
        /// Seconds of the result buff granted on the server when the erasure ends.
        /// </summary>
        public const float resultDuration = 2f;
        public const float timeEraseStandCost = 22f;
        public const float timeEraseCooldown = 9f;

        /// <summary>
        /// Radius of the projectile sweep around the user's core position.
        /// </summary>
        public const float eraseProjectileRadius = 10f;
        /// <summary>
        /// Multiplies body.damage for the resume strike, e.g. 6 × 12 = 72.
        /// </summary>
        public const float eraseStrikeDamageCoefficient = 6f;
        /// <summary>
        /// Compared squared when gathering victims, so 16 becomes 256.
        /// </summary>
        public const float eraseStrikeRange = 16f;
        /// <summary>
        /// Cap on victims after sorting nearest-first; it must stay zero or more because it is used
        /// as a RemoveRange index.
        /// </summary>
        public const int eraseStrikeTargets = 3;

        public const float donutDamageCoefficient = 9f;
        public const float donutStandCost = 28f;
        public const float donutCooldown = 8f;

        public const float epitaphWindow = 1.2f;
        public const float epitaphDamageCoefficient = 8f;
        public const float epitaphStandCost = 12f;
        public const float epitaphCooldown = 7f;

        public const float epitaphCounterRange = 40f;

        public const float ultimateRadius = 30f;
        public const float ultimateDamageCoefficient = 18f;
        public const float ultimateHitInterval = 0.07f;
        public const float ultimateEraseDuration = 5f;
        public const float ultimateStandCost = 50f;
        public const float ultimateCooldown = 45f;
    }
}
