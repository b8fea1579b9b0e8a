/*
 * Briefly removes the user from play. On the server it adds the time-erased, cloak and hidden
 * invincibility buffs for eraseDuration, spawns a smoke effect, and resets each AI target that
 * points at this body. The state itself ends on the authority after a fixed 0.3 s, while the buffs
 * run on their own timers. Callers can set eraseDuration and silent before entering, as the
 * cutscene does.
 */
using EntityStates;
using JJBAMod.Modules.BaseStates;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    public class TimeErase : BaseSkillState
    {
        public static float baseDuration = 0.3f;

        /// <summary>
        /// This defaults to the regular erase time and can be overridden per instance in an object
        /// initializer.
        /// </summary>
        public float eraseDuration = DiavoloStaticValues.timeEraseDuration;
        public bool silent;

        public override void OnEnter()
        {
            base.OnEnter();
            if (!silent)
            {
                Util.PlaySound(DiavoloSounds.timeErase, gameObject);
                PlayAnimation("Gesture, Override", "TimeErase", "ThrowBomb.playbackRate", 0.7f);
            }

            // Buffs, effects and AI changes happen only on the server, while sound and animation
            // play on every peer.
            if (!NetworkServer.active)
            {
                return;
            }

            characterBody.AddTimedBuff(DiavoloAssets.timeErasedBuff, eraseDuration);
            characterBody.AddTimedBuff(RoR2Content.Buffs.Cloak, eraseDuration);
            characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, eraseDuration);

            GameObject pop = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/ImpactEffects/Bandit2SmokeBomb");
            if (pop)
            {
                EffectManager.SpawnEffect(pop, new EffectData { origin = characterBody.corePosition, scale = 6f }, true);
            }

            foreach (CharacterMaster enemy in CharacterMaster.readOnlyInstancesList)
            {
                // A null master is swapped for an empty array, so the inner loop simply skips it.
                foreach (CharacterAI.BaseAI ai in enemy ? enemy.aiComponents : System.Array.Empty<CharacterAI.BaseAI>())
                {
                    if (ai && ai.currentEnemy != null && ai.currentEnemy.gameObject == gameObject)
                    {
                        // Resetting the target makes that AI drop the user as its current enemy.
                        ai.currentEnemy.Reset();
                    }
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (isAuthority && fixedAge >= baseDuration)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
