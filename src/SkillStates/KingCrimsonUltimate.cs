/*
 * On the authority, this places the King Crimson cutscene on the Body state machine at Death
 * priority and immediately returns this skill's own machine to main. The skill itself only
 * launches the cutscene.
 */
using EntityStates;
using JJBAMod.Modules.BaseStates;
using RoR2;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    public class KingCrimsonUltimate : BaseSkillState
    {
        public override void OnEnter()
        {
            base.OnEnter();

            if (isAuthority)
            {
                EntityStateMachine body = EntityStateMachine.FindByCustomName(gameObject, "Body");
                if (body)
                {
                    body.SetInterruptState(new KingCrimsonCutscene(), InterruptPriority.Death);
                }

                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }
    }
}
