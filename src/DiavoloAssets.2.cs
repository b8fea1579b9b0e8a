using RoR2;
using UnityEngine;
using JJBAMod.Modules;
using JJBAMod.Survivors.Diavolo.Components;

namespace JJBAMod.Survivors.Diavolo
{
    /// <summary>
    /// Holds the fighter's shared assets, sound events and buffs; all fields stay null until Init
    /// runs.
    /// </summary>
    public static class DiavoloAssets
    {
        public static GameObject kingCrimsonModel;
        public static GameObject kingCrimsonAltModel;

        public static Texture cutInTexture;

        public static NetworkSoundEventDef[] standPunchHitSoundEvents;
        public static NetworkSoundEventDef diavoloPunchHitSoundEvent;
        public static NetworkSoundEventDef donutHitSoundEvent;
        public static NetworkSoundEventDef smashHitSoundEvent;

        public static BuffDef epitaphBuff;
        public static BuffDef epitaphTriggeredBuff;
        public static BuffDef timeErasedBuff;

        public static BuffDef resultBuff;

        private static AssetBundle _assetBundle;

        /// <summary>
        /// Must run after the bundle is loaded and before anything reads these fields; it also
        /// starts DiavoloHooks last so hooks see filled fields.
        /// </summary>
        public static void Init(AssetBundle assetBundle)
        {
            _assetBundle = assetBundle;

            // One network event per hit name, index-aligned with DiavoloSounds.standPunchHits.
            standPunchHitSoundEvents = new NetworkSoundEventDef[DiavoloSounds.standPunchHits.Length];
            for (int i = 0; i < standPunchHitSoundEvents.Length; i++)
            {
                standPunchHitSoundEvents[i] = Content.CreateAndAddNetworkSoundEventDef(DiavoloSounds.standPunchHits[i]);
            }

            diavoloPunchHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef(DiavoloSounds.diavoloPunchHit);
            donutHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef(DiavoloSounds.donutHit);
            smashHitSoundEvent = Content.CreateAndAddNetworkSoundEventDef(DiavoloSounds.smashHit);

            //buffs
            Color crimson = new Color(0.85f, 0.15f, 0.3f);
            // Both epitaph buffs share one icon and differ only by colour.
            epitaphBuff = Content.CreateAndAddBuff("bdDiavoloEpitaph", Icon("texDiavoloStandSpecial"), crimson, false, false);
            epitaphTriggeredBuff = Content.CreateAndAddBuff("bdDiavoloEpitaphTriggered", Icon("texDiavoloStandSpecial"), Color.white, false, false);
            timeErasedBuff = Content.CreateAndAddBuff("bdDiavoloTimeErased", Icon("texDiavoloUtility"), crimson, false, false);

            resultBuff = Content.CreateAndAddBuff("bdDiavoloResult", Icon("texDiavoloUltimate"), new Color(1f, 0.55f, 0.65f), false, false);

            kingCrimsonModel = _assetBundle.LoadAsset<GameObject>("mdlKingCrimson");
            kingCrimsonAltModel = _assetBundle.LoadAsset<GameObject>("mdlKingCrimson1");
            cutInTexture = _assetBundle.LoadAsset<Texture2D>("texDiavoloCutIn");

            // The cutscene reads its camera track from a static field, so it needs this call
            // before it plays.
            SkillStates.KingCrimsonCutscene.track = JJBAMod.Modules.Stands.StandCinematic.LoadTrack(
                _assetBundle.LoadAsset<TextAsset>("DiavoloUltimateCamera"));

            JJBAMod.Modules.Asset.ConvertAllRenderersToHopooShader(kingCrimsonModel);
            // The alternate model may be absent from the bundle; only the main model is converted
            // unconditionally.
            if (kingCrimsonAltModel)
            {
                JJBAMod.Modules.Asset.ConvertAllRenderersToHopooShader(kingCrimsonAltModel);
            }

            DiavoloHooks.Init();
        }

        /// <summary>
        /// Falls back to the generic icon when the named sprite is missing, so a buff never gets a
        /// null sprite unless the fallback is missing too.
        /// </summary>
        private static Sprite Icon(string name)
        {
            Sprite sprite = _assetBundle.LoadAsset<Sprite>(name);
            return sprite ? sprite : _assetBundle.LoadAsset<Sprite>("texDiavoloIcon");
        }
    }
}
