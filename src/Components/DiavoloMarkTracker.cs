using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace JJBAMod.Survivors.Diavolo.Components
{
    /// <summary>
    /// The enemy Diavolo's blood last marked. A target counts only while it lives and still
    /// carries the mark.
    /// </summary>
    public class DiavoloMarkTracker : MonoBehaviour
    {
        public CharacterBody target;

        public bool HasTarget => target && target.healthComponent && target.healthComponent.alive && target.HasBuff(DiavoloAssets.bloodMarkDebuff);

        /// <summary>Uses up the mark: the debuff is cleared and the target forgotten.</summary>
        public void Consume()
        {
            if (target && NetworkServer.active)
            {
                target.ClearTimedBuffs(DiavoloAssets.bloodMarkDebuff);
            }
            target = null;
        }
    }
}
