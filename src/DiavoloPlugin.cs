/*
 * BepInEx entry point: Awake points asset loading and the sound bank at the plugin's own folder,
 * then builds the survivor inside JJBAPlugin.Safely.
 */
using BepInEx;
using JJBAMod.Modules;
using R2API.Utils;
using System.IO;

namespace JJBAMod.Survivors.Diavolo
{
    /// <summary>
    /// Loads only alongside the core mod, and every player must run this exact version.
    /// </summary>
    [BepInDependency("com.teltelix.JJBACore", BepInDependency.DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.EveryoneNeedSameModVersion)]
    [BepInPlugin("com.teltelix.JJBADiavolo", "JJBADiavolo", "1.0.3")]
    public class DiavoloPlugin : BaseUnityPlugin
    {
        private void Awake()
        {
            string path = Path.GetDirectoryName(Info.Location);
            Asset.AddBundleFolder(path);
            SoundBanks.Add(path, "JJBADiavolo.bnk");

            JJBAPlugin.Safely(() => { new DiavoloSurvivor().Initialize(); });
        }
    }
}
