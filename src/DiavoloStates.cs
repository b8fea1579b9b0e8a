/*
 * Registers the survivor's eleven skill state types with Content.AddEntityState, one call per
 * type, so the content code knows each of them.
 */
using JJBAMod.Modules;
using JJBAMod.Survivors.Diavolo.SkillStates;

namespace JJBAMod.Survivors.Diavolo
{
    public static class DiavoloStates
    {
        public static void Init()
        {
            Content.AddEntityState(typeof(KingCrimsonPunch));
            Content.AddEntityState(typeof(KingCrimsonSmash));
            Content.AddEntityState(typeof(BloodThrow));
            Content.AddEntityState(typeof(BloodThrowFire));
            Content.AddEntityState(typeof(BloodBackstrike));
            Content.AddEntityState(typeof(TimeErase));
            Content.AddEntityState(typeof(Donut));
            Content.AddEntityState(typeof(Epitaph));
            Content.AddEntityState(typeof(EpitaphCounter));
            Content.AddEntityState(typeof(KingCrimsonUltimate));
            Content.AddEntityState(typeof(KingCrimsonCutscene));
        }
    }
}
