// Replacement of JJBACore's stand skill: ready only while the stand can pay for it.
using RoR2;
using RoR2.Skills;

namespace JJBAMod.Modules.Stands
{
    public class StandSkillDef : SkillDef
    {
        public float standCost;

        /// <summary>A stand user that is neither broken nor sealed and has the cost in meter.</summary>
        protected virtual bool StandAvailable(GenericSkill skillSlot)
        {
            StandUser standUser = skillSlot.characterBody ? skillSlot.characterBody.GetComponent<StandUser>() : null;
            return standUser && standUser.CanUseStand(standCost);
        }

        public override bool IsReady(GenericSkill skillSlot) => base.IsReady(skillSlot) && StandAvailable(skillSlot);
    }
}
