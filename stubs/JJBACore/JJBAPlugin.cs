// Replacement of the JJBACore plugin: the core that stand-user survivors load after.
using System;
using BepInEx;
using JJBAMod.Modules;

namespace JJBAMod
{
    [BepInPlugin("com.teltelix.JJBACore", "JJBACore", "1.0.0")]
    public class JJBAPlugin : BaseUnityPlugin
    {
        private void Awake()
        {
            Log.Init(Logger);
            Language.Add("KEYWORD_JJBA_STAND", "<style=cKeywordName>Stand</style><style=cSub>Spends the stand meter. A stand whose meter runs dry breaks until it has refilled.</style>");
        }

        /// <summary>Runs a survivor's setup; a failure is logged instead of stopping the game's loading.</summary>
        public static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
    }
}
