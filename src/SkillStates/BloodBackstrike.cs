using JJBAMod.Survivors.Diavolo.Components;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Diavolo.SkillStates
{
    /// <summary>
    /// Blood Throw's second press: Diavolo appears behind the marked enemy as in the Epitaph
    /// counter and King Crimson strikes it for 700% and stuns; the mark is used up.
    /// </summary>
    public class BloodBackstrike : EpitaphCounter
    {
        public override void OnEnter()
        {
            base.OnEnter();
            // The counter strikes for 8 times damageStat; scaled so the backstrike lands 700%.
            damageStat *= 7f / DiavoloStaticValues.epitaphDamageCoefficient;

            DiavoloMarkTracker tracker = GetComponent<DiavoloMarkTracker>();
            if (NetworkServer.active && tracker)
            {
                tracker.Consume();
            }
        }
    }
}
