using JJBAMod.Modules;
using JJBAMod.Survivors.Diavolo.SkillStates;

namespace JJBAMod.Survivors.Diavolo
{
    /// <summary>
    /// Registers every skill state so the game can create and network them by type.
    /// </summary>
    public static class DiavoloStates
    {
        /// <summary>
        /// A state used by the skills but left out here cannot be networked.
        /// </summary>
        public static void Init()
        {
            Content.AddEntityState(typeof(KingCrimsonPunch));
            Content.AddEntityState(typeof(KingCrimsonSmash));
            Content.AddEntityState(typeof(TimeErase));
            Content.AddEntityState(typeof(Donut));
            Content.AddEntityState(typeof(Epitaph));
            Content.AddEntityState(typeof(EpitaphCounter));
            Content.AddEntityState(typeof(KingCrimsonUltimate));
            Content.AddEntityState(typeof(KingCrimsonCutscene));
        }
    }
}
