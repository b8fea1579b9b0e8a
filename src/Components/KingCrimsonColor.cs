/*
 * Once at Start, swaps the stand model to the alternate when both components exist, the skin index
 * is odd (1, 3, 5, not 0 or 2) and that model has loaded.
 */
using JJBAMod.Modules.Stands;
using RoR2;
using UnityEngine;

namespace JJBAMod.Survivors.Diavolo.Components
{
    // Odd skins wear King Crimson's alt model.
    public class KingCrimsonColor : MonoBehaviour
    {
        private void Start()
        {
            CharacterBody body = GetComponent<CharacterBody>();
            StandUser standUser = GetComponent<StandUser>();
            if (body && standUser && body.skinIndex % 2 == 1 && DiavoloAssets.kingCrimsonAltModel)
                standUser.SetStandModel(DiavoloAssets.kingCrimsonAltModel);
        }
    }
}
