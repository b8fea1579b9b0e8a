using EntityStates;
using JJBAMod.Survivors.Diavolo.Components;
using RoR2;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    /// <summary>
    /// Blood Throw's entry: with a live mark King Crimson strikes from behind the marked enemy,
    /// else the blood is thrown.
    /// </summary>
    public class BloodThrow : BaseSkillState
    {
        public override void OnEnter()
        {
            base.OnEnter();

            if (isAuthority)
            {
                DiavoloMarkTracker tracker = GetComponent<DiavoloMarkTracker>();
                if (tracker && tracker.HasTarget)
                {
                    outer.SetNextState(new BloodBackstrike { target = HurtBoxReference.FromHurtBox(tracker.target.mainHurtBox) });
                }
                else
                {
                    outer.SetNextState(new BloodThrowFire());
                }
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.PrioritySkill;
        }
    }
}
