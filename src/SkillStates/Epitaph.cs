/*
 * Holds a guard stance for the epitaph window: the server grants the epitaph buff for that time,
 * and the authority polls each tick for the triggered buff. When it appears the state switches to
 * EpitaphCounter aimed at a found attacker; otherwise it returns to main once the window has
 * passed. Leaving the state by any path clears the guard buff on the server.
 */
using EntityStates;
using JJBAMod.Modules.Stands;
using RoR2;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    /// <summary>
    /// Epitaph: a 1.2 s guard stance. If the epitaph buff is triggered while it lasts, King Crimson
    /// counters with <see cref="EpitaphCounter"/>.
    /// </summary>
    public class Epitaph : BaseSkillState
    {
        private StandUser standUser;

        public override void OnEnter()
        {
            base.OnEnter();
            this.standUser = base.GetComponent<StandUser>();

            Util.PlaySound(DiavoloSounds.epitaph, base.gameObject);

            if (this.standUser)
            {
                this.standUser.UseStand(DiavoloStaticValues.epitaphStandCost);
                // The stand faces the body's forward direction, or the transform's when there is
                // no CharacterDirection, for the whole epitaph window.
                this.standUser.BeginAction(base.characterDirection ? base.characterDirection.forward : base.transform.forward, 1.2f, DiavoloStaticValues.epitaphWindow);
                this.standUser.PlayStandAnimation("EpitaphStance", 0.05f);
            }

            if (NetworkServer.active)
            {
                // Buffs are changed on the server only, so the guard buff is granted there and
                // times out with the window.
                base.characterBody.AddTimedBuff(DiavoloAssets.epitaphBuff, DiavoloStaticValues.epitaphWindow);
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (!base.isAuthority)
            {
                return;
            }

            // Nothing here sets the triggered buff; the authority only polls it and moves to the
            // counter on the first tick it is present.
            if (base.characterBody.HasBuff(DiavoloAssets.epitaphTriggeredBuff))
            {
                // the counter goes to the tracked target, else the nearest enemy
                HurtBox attacker = FindAttacker();
                // When no attacker is found the counter receives a reference built from null.
                this.outer.SetNextState(new EpitaphCounter { target = HurtBoxReference.FromHurtBox(attacker) });
                return;
            }

            if (base.fixedAge >= DiavoloStaticValues.epitaphWindow)
            {
                this.outer.SetNextStateToMain();
            }
        }

        /// <summary>The locked target if there is one, else the nearest living enemy within 40 m.</summary>
        private HurtBox FindAttacker()
        {
            StandTracker standTracker = StandTracker.Of(base.gameObject);
            HurtBox tracked = standTracker ? standTracker.GetTrackingTarget() : null;
            if (tracked)
            {
                return tracked;
            }

            HurtBox nearest = null;
            // Starting from the squared range means only bodies strictly closer than
            // epitaphCounterRange can win, and comparing squares avoids square roots; with no such
            // enemy the result stays null.
            float bestDistanceSqr = DiavoloStaticValues.epitaphCounterRange * DiavoloStaticValues.epitaphCounterRange;
            TeamIndex myTeam = base.GetTeam();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                // Skips destroyed or dead bodies, those lacking a health or team component or a
                // main hurt box, and any on Diavolo's own team.
                if (!body || !body.healthComponent || !body.healthComponent.alive
                    || !body.teamComponent || body.teamComponent.teamIndex == myTeam || !body.mainHurtBox)
                {
                    continue;
                }
                float distanceSqr = (body.corePosition - base.characterBody.corePosition).sqrMagnitude;
                if (distanceSqr < bestDistanceSqr)
                {
                    bestDistanceSqr = distanceSqr;
                    nearest = body.mainHurtBox;
                }
            }
            return nearest;
        }

        public override void OnExit()
        {
            if (NetworkServer.active)
            {
                // Cleared here as well as timed out, so leaving early for the counter or an
                // interrupt ends the guard at once.
                base.characterBody.ClearTimedBuffs(DiavoloAssets.epitaphBuff);
            }
            base.OnExit();
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            // Same minimum as Donut, so only PrioritySkill activations can interrupt the stance.
            return InterruptPriority.PrioritySkill;
        }
    }
}
