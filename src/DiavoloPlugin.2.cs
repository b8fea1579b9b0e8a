using BepInEx;
using R2API;
using R2API.Utils;
using UnityEngine;
using JJBAMod.Survivors.Diavolo;

namespace JJBAMod.Survivors.Diavolo
{
    /// <summary>
    /// The core mod must load first because the shared modules used here come from it.
    /// </summary>
    [BepInDependency("com.teltelix.JJBACore", BepInDependency.DependencyFlags.HardDependency)]

    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]

    [BepInPlugin("com.teltelix.JJBADiavolo", "JJBADiavolo", "1.0.2")]
    public class DiavoloPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Bundles and the sound bank are registered before the survivor is built so its asset
        /// loads can find them.
        /// </summary>
        private void Awake()
        {
            var assemblyDir = System.IO.Path.GetDirectoryName(Info.Location);
            JJBAMod.Modules.Asset.AddBundleFolder(assemblyDir);
            JJBAMod.Modules.SoundBanks.Add(assemblyDir, "JJBADiavolo.bnk");
            // Wrapped so a failure while building the survivor goes through the core's error
            // handling instead of propagating out of Awake.
            JJBAPlugin.Safely(() => new DiavoloSurvivor().Initialize());

        }
    }
}
