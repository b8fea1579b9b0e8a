/*
 * Lets the blood skill's stand check pass while the mark tracker has a target, as long as the
 * stand is neither broken nor sealed; every other case falls back to the base check.
 */
using JJBAMod.Modules.Stands;
using RoR2;
using UnityEngine;

namespace JJBAMod.Survivors.Diavolo
{
    public class BloodThrowSkillDef : StandSkillDef
    {
        protected override bool StandAvailable(GenericSkill skillSlot)
        {
            CharacterBody body = skillSlot.characterBody;
            StandUser standUser = body ? body.GetComponent<StandUser>() : null;
            Components.DiavoloMarkTracker tracker = body ? body.GetComponent<Components.DiavoloMarkTracker>() : null;
            if (standUser && tracker && tracker.HasTarget)
            {
                return standUser.IsBroken == false && standUser.IsSealed == false;
            }
            return base.StandAvailable(skillSlot);
        }
    }
}
