namespace JJBAMod.Survivors.Diavolo
{
    /// <summary>
    /// Sound event names; they must match events in the sound bank loaded by the plugin.
    /// </summary>
    public static class DiavoloSounds
    {
        public static readonly string[] standPunchSwings = new string[]
        {
            "Play_JJBA_StandSwing1",
            "Play_JJBA_StandSwing2",
            "Play_JJBA_StandSwing3",
        };

        public static readonly string[] standPunchHits = new string[]
        {
            "Play_JJBA_StandHit1",
            "Play_JJBA_StandHit2",
            "Play_JJBA_StandHit3",
        };

        public static readonly string[] diavoloSwings = new string[]
        {
            "Play_Kira_Swing1",
            "Play_Kira_Swing2",
            "Play_Kira_Swing3",
        };

        public const string diavoloPunchHit = "Play_bandit2_m2_impact";

        //the smash and the fist, each with its swing and its hit
        public const string smash = "Play_Diavolo_Smash";
        public const string smashHit = "Play_Diavolo_SmashHit";

        public const string donut = "Play_Diavolo_Donut";
        public const string donutHit = "Play_Diavolo_DonutHit";

        //epitaph and its counter
        public const string epitaph = "Play_Diavolo_Epitaph";
        public const string epitaphCounter = "Play_Diavolo_EpitaphCounter";

        //the utility, start and end
        public const string timeErase = "Play_Diavolo_TimeErase";
        public const string timeEraseEnd = "Play_Diavolo_TimeEraseEnd";

        //the ultimate, start and finish
        public const string ultimateStart = "Play_Diavolo_HHA1";
        public const string ultimateFinish = "Play_Diavolo_HHA3";

        private static readonly string[] punchShouts = new string[]
        {
            "Play_Diavolo_Shout1",
            "Play_Diavolo_Shout2",
            "Play_Diavolo_Shout3",
        };

        /// <summary>
        /// Cycles through the shouts: step 4 with three shouts gives index 1. A negative step would
        /// give a negative index and throw.
        /// </summary>
        public static string PunchShout(int step)
        {
            return punchShouts[step % punchShouts.Length];
        }
    }
}
