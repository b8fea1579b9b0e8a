// Replacement of JJBACore's survivor base: builds the body, model, display and survivor from the
// survivor's settings; the survivor adds its machines, skills, skins and master.
using JJBAMod.Modules;
using RoR2;
using UnityEngine;

namespace JJBAMod.Modules.Characters
{
    public class BodyInfo
    {
        public string bodyName;
        public string bodyNameToken;
        public string subtitleNameToken;
        public Texture characterPortrait;
        public Color bodyColor = Color.white;
        public int sortPosition = 100;
        public GameObject crosshair;
        public GameObject podPrefab;
        public float maxHealth = 100f;
        public float healthRegen = 1f;
        public float armor;
        public float moveSpeed = 7f;
        public int jumpCount = 1;
        public float cameraParamsVerticalOffset = 1.37f;
        public float cameraParamsDepth = -10f;
    }

    public class CustomRendererInfo
    {
        public string childName;
    }

    public abstract class ItemDisplaysBase { }

    public abstract class SurvivorBase<T> where T : SurvivorBase<T>
    {
        public abstract string assetBundleName { get; }
        public abstract string bodyName { get; }
        public abstract string masterName { get; }
        public abstract string modelPrefabName { get; }
        public abstract string displayPrefabName { get; }
        public abstract string survivorTokenPrefix { get; }
        public abstract BodyInfo bodyInfo { get; }
        public abstract CustomRendererInfo[] customRendererInfos { get; }
        public abstract UnlockableDef characterUnlockableDef { get; }
        public abstract ItemDisplaysBase itemDisplays { get; }

        public abstract AssetBundle assetBundle { get; protected set; }
        public abstract GameObject bodyPrefab { get; protected set; }
        public abstract CharacterBody prefabCharacterBody { get; protected set; }
        public abstract GameObject characterModelObject { get; protected set; }
        public abstract CharacterModel prefabCharacterModel { get; protected set; }
        public abstract GameObject displayPrefab { get; protected set; }

        public virtual void Initialize()
        {
            if (!assetBundle) assetBundle = Asset.LoadAssetBundle(assetBundleName);
            InitializeCharacter();
        }

        /// <summary>
        /// The model first, since the renderer infos are read from it; then the body around it, the
        /// character model, the display and the survivor.
        /// </summary>
        public virtual void InitializeCharacter()
        {
            characterModelObject = Prefabs.LoadCharacterModel(assetBundle, modelPrefabName);
            bodyPrefab = Prefabs.CreateBodyPrefab(characterModelObject, bodyInfo);
            prefabCharacterBody = bodyPrefab.GetComponent<CharacterBody>();
            prefabCharacterModel = Prefabs.SetupCharacterModel(bodyPrefab, customRendererInfos);
            displayPrefab = Prefabs.CreateDisplayPrefab(assetBundle, displayPrefabName, bodyPrefab);
            Prefabs.RegisterNewSurvivor(bodyPrefab, survivorTokenPrefix);
        }

        public abstract void InitializeEntityStateMachines();
        public abstract void InitializeSkills();
        public abstract void InitializeSkins();
        public abstract void InitializeCharacterMaster();
    }
}
