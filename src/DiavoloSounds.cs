/*
 * Names the sound events the survivor plays, as constants and string arrays, with PunchShout
 * cycling through the shout names by step.
 */
namespace JJBAMod.Survivors.Diavolo
{
    public static class DiavoloSounds
    {
        public const string diavoloPunchHit = "Play_bandit2_m2_impact";

        public const string bloodThrow = "Play_bandit2_m2_alt_throw";

        public const string smash = "Play_Diavolo_Smash";
        public const string smashHit = "Play_Diavolo_SmashHit";
        public const string donut = "Play_Diavolo_Donut";
        public const string donutHit = "Play_Diavolo_DonutHit";

        // epitaph
        public const string epitaph = "Play_Diavolo_Epitaph";
        public const string epitaphCounter = "Play_Diavolo_EpitaphCounter";

        // time erase
        public const string timeErase = "Play_Diavolo_TimeErase";
        public const string timeEraseEnd = "Play_Diavolo_TimeEraseEnd";

        // ultimate
        public const string ultimateStart = "Play_Diavolo_HHA1";
        public const string ultimateFinish = "Play_Diavolo_HHA3";

        /// <summary>
        /// Wraps step by the array length: with three shouts, step 4 gives index 1 and plays
        /// Shout2, and steps 0, 3 and 6 all give Shout1.
        /// </summary>
        public static string PunchShout(int step)
        {
            return punchShouts[step % punchShouts.Length];
        }

        public static readonly string[] standPunchSwings = new string[]
        {
            "Play_JJBA_StandSwing1", "Play_JJBA_StandSwing2", "Play_JJBA_StandSwing3"
        };

        /// <summary>
        /// DiavoloAssets sizes its hit event array to this one and registers one network sound
        /// event per entry, in the same order.
        /// </summary>
        public static readonly string[] standPunchHits = new string[]
        {
            "Play_JJBA_StandHit1", "Play_JJBA_StandHit2", "Play_JJBA_StandHit3"
        };

        public static readonly string[] diavoloSwings = new string[]
        {
            "Play_Kira_Swing1", "Play_Kira_Swing2", "Play_Kira_Swing3"
        };

        /// <summary>
        /// Private; other code reaches it only through PunchShout.
        /// </summary>
        private static readonly string[] punchShouts = new string[]
        {
            "Play_Diavolo_Shout1", "Play_Diavolo_Shout2", "Play_Diavolo_Shout3",
        };
    }
}
