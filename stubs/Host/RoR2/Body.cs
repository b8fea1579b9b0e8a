// Stand-in for RoR2's bodies: stats recalculated through RecalculateStatsAPI, timed buffs, health
// with the TakeDamageProcess hook chain, teams, hurtboxes, hitboxes, models and skins.
using System;
using System.Collections.Generic;
using System.Linq;
using R2API;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum TeamIndex { None = -1, Player = 1, Monster }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;

        public static TeamIndex GetObjectTeam(GameObject gameObject)
        {
            TeamComponent team = gameObject ? gameObject.GetComponent<TeamComponent>() : null;
            return team ? team.teamIndex : TeamIndex.None;
        }
    }

    public class CharacterBody : MonoBehaviour
    {
        private static readonly List<CharacterBody> instances = new List<CharacterBody>();
        public static IReadOnlyList<CharacterBody> readOnlyInstancesList => instances;

        public string baseNameToken;
        public string subtitleNameToken;
        public float baseMaxHealth = 100f;
        public float baseMoveSpeed = 7f;
        public float baseDamage = 12f;
        public float baseAttackSpeed = 1f;
        public float baseCrit = 1f;
        public float radius = 1f;
        public uint skinIndex;
        public HurtBox mainHurtBox;

        private Dictionary<BuffDef, int> buffs;
        private List<(BuffDef buff, float timer)> timedBuffs;

        public float maxHealth { get; private set; }
        public float moveSpeed { get; private set; }
        public float damage { get; private set; }
        public float attackSpeed { get; private set; }
        public float crit { get; private set; }

        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public TeamComponent teamComponent => GetComponent<TeamComponent>();
        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        /// <summary>
        /// Always true in this stub, so every state acts as the authority; in RoR2 it depends on
        /// which peer controls the body.
        /// </summary>
        public bool hasEffectiveAuthority => true;
        public Vector3 footPosition => transform.position;
        public Vector3 corePosition => transform.position + Vector3.up * radius;

        private void Awake()
        {
            buffs = new Dictionary<BuffDef, int>();
            timedBuffs = new List<(BuffDef, float)>();
            RecalculateStats();
            if (healthComponent) healthComponent.health = maxHealth;
        }

        private void OnEnable() => instances.Add(this);
        private void OnDisable() => instances.Remove(this);

        private void Start()
        {
            ModelSkinController skins = modelLocator && modelLocator.modelTransform ? modelLocator.modelTransform.GetComponent<ModelSkinController>() : null;
            if (skins) skins.ApplySkin((int)skinIndex);
        }

        private void FixedUpdate()
        {
            if (!NetworkServer.active) return;
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                (BuffDef buff, float timer) = timedBuffs[i];
                timer -= Time.fixedDeltaTime;
                timedBuffs[i] = (buff, timer);
                if (timer <= 0f)
                {
                    timedBuffs.RemoveAt(i);
                    RemoveBuff(buff);
                }
            }
        }

        /// <summary>
        /// Only the hook's moveSpeedMultAdd and critAdd are applied here, and health, damage and
        /// attack speed stay at their base values; RoR2 also scales stats with level, items and the
        /// hook's other fields.
        /// </summary>
        public void RecalculateStats()
        {
            var args = new RecalculateStatsAPI.StatHookEventArgs();
            RecalculateStatsAPI.Invoke(this, args);
            maxHealth = baseMaxHealth;
            moveSpeed = baseMoveSpeed * (1f + args.moveSpeedMultAdd);
            damage = baseDamage;
            attackSpeed = baseAttackSpeed;
            crit = baseCrit + args.critAdd;
        }

        public int GetBuffCount(BuffDef buff) => buff && buffs.TryGetValue(buff, out int count) ? count : 0;
        public bool HasBuff(BuffDef buff) => GetBuffCount(buff) > 0;

        public void AddBuff(BuffDef buff)
        {
            if (!buff || (!buff.canStack && HasBuff(buff))) return;
            buffs[buff] = GetBuffCount(buff) + 1;
            RecalculateStats();
        }

        public void RemoveBuff(BuffDef buff)
        {
            if (!HasBuff(buff)) return;
            buffs[buff]--;
            RecalculateStats();
        }

        /// <summary>A stacking buff gains a timed stack; a single buff has its timer raised to the new duration.</summary>
        public void AddTimedBuff(BuffDef buff, float duration)
        {
            if (!buff) return;
            int existing = timedBuffs.FindIndex(t => t.buff == buff);
            if (!buff.canStack && existing >= 0 && HasBuff(buff))
            {
                timedBuffs[existing] = (buff, Math.Max(timedBuffs[existing].timer, duration));
                return;
            }
            if (!buff.canStack) timedBuffs.RemoveAll(t => t.buff == buff);
            timedBuffs.Add((buff, duration));
            AddBuff(buff);
        }

        public void ClearTimedBuffs(BuffDef buff)
        {
            foreach (var timed in timedBuffs.Where(t => t.buff == buff).ToList())
            {
                timedBuffs.Remove(timed);
                RemoveBuff(buff);
            }
        }

        /// <summary>Buffs held now, with their stacks.</summary>
        public IEnumerable<KeyValuePair<BuffDef, int>> activeBuffs => buffs.Where(b => b.Value > 0);
    }

    public class HealthComponent : MonoBehaviour
    {
        public float health;

        public CharacterBody body => GetComponent<CharacterBody>();
        public float fullHealth => body ? body.maxHealth : health;
        public bool alive => health > 0f;

        /// <summary>Runs the TakeDamageProcess hooks around the process.</summary>
        public void TakeDamage(DamageInfo damageInfo) => On.RoR2.HealthComponent.Run(this, damageInfo);

        /// <summary>Rejected or hidden-invincible: no damage. Crit doubles; Stun1s stuns; BleedOnHit bleeds.</summary>
        internal void TakeDamageProcess(DamageInfo damageInfo)
        {
            if (!alive || damageInfo.rejected) return;
            if (body && body.HasBuff(RoR2Content.Buffs.HiddenInvincibility))
            {
                damageInfo.rejected = true;
                return;
            }
            // Damage here goes straight to health, with no armor, shield or barrier, which RoR2
            // applies first.
            health = Math.Max(0f, health - damageInfo.damage * (damageInfo.crit ? 2f : 1f));
            DamageType type = damageInfo.damageType.damageType;
            SetStateOnHurt setStateOnHurt = GetComponent<SetStateOnHurt>();
            if ((type & DamageType.Stun1s) != 0 && setStateOnHurt && setStateOnHurt.canBeStunned) setStateOnHurt.SetStun(1f);
            // In this stub bleeding is only a 3 s buff that deals no damage; in RoR2 bleed-on-hit
            // inflicts a damage-over-time that wears health down.
            if ((type & DamageType.BleedOnHit) != 0 && body) body.AddTimedBuff(RoR2Content.Buffs.Bleeding, 3f);
        }
    }

    public class SetStateOnHurt : MonoBehaviour
    {
        public bool canBeStunned = true;
        public float stunTimer;

        public bool isStunned => stunTimer > 0f;

        /// <summary>
        /// Only a timer counts down in this stub; RoR2 also puts the body's state machine into a
        /// stun state.
        /// </summary>
        public void SetStun(float duration) => stunTimer = Math.Max(stunTimer, duration);

        private void FixedUpdate() => stunTimer = Math.Max(0f, stunTimer - Time.fixedDeltaTime);
    }

    public class HurtBox : MonoBehaviour
    {
        public HealthComponent healthComponent;
        public short indexInGroup;

        public TeamIndex teamIndex => healthComponent && healthComponent.body && healthComponent.body.teamComponent ? healthComponent.body.teamComponent.teamIndex : TeamIndex.None;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = new HurtBox[0];
    }

    public struct HurtBoxReference
    {
        public GameObject rootObject;
        public byte hurtBoxIndexPlusOne;

        public static HurtBoxReference FromHurtBox(HurtBox hurtBox) => hurtBox && hurtBox.healthComponent
            ? new HurtBoxReference { rootObject = hurtBox.healthComponent.gameObject, hurtBoxIndexPlusOne = (byte)(hurtBox.indexInGroup + 1) }
            : default;

        public HurtBox ResolveHurtBox()
        {
            if (!rootObject || hurtBoxIndexPlusOne == 0) return null;
            ModelLocator locator = rootObject.GetComponent<ModelLocator>();
            HurtBoxGroup group = locator && locator.modelTransform ? locator.modelTransform.GetComponent<HurtBoxGroup>() : null;
            return group && hurtBoxIndexPlusOne <= group.hurtBoxes.Length ? group.hurtBoxes[hurtBoxIndexPlusOne - 1] : null;
        }
    }

    public static class NetworkExtensions
    {
        public static void Write(this NetworkWriter writer, HurtBoxReference reference)
        {
            writer.Write(reference.rootObject);
            writer.Write(reference.hurtBoxIndexPlusOne);
        }

        public static HurtBoxReference ReadHurtBoxReference(this NetworkReader reader) =>
            new HurtBoxReference { rootObject = reader.ReadGameObject(), hurtBoxIndexPlusOne = reader.ReadByte() };
    }

    public class HitBox : MonoBehaviour
    {
        /// <summary>The box: the transform's position, sized by its scale.</summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class HitBoxGroup : MonoBehaviour
    {
        public string groupName;
        public HitBox[] hitBoxes = new HitBox[0];
    }

    public class InputBankTest : MonoBehaviour
    {
        /// <summary>
        /// Aim is fixed to the body's facing in this stub; RoR2 takes it from player or AI input.
        /// </summary>
        public Vector3 aimDirection => transform.forward;

        public Vector3 aimOrigin => GetComponent<CharacterBody>() ? GetComponent<CharacterBody>().corePosition : transform.position;
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Vector3 forward
        {
            get => transform.forward;
            set
            {
                value.y = 0f;
                if (value.sqrMagnitude > 0f) transform.forward = value;
            }
        }
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
        public Transform modelBaseTransform;
    }

    public class ChildLocator : MonoBehaviour
    {
        [Serializable]
        public struct NameTransformPair
        {
            public string name;
            public Transform transform;
        }

        public NameTransformPair[] transformPairs = new NameTransformPair[0];

        public Transform FindChild(string childName) => transformPairs.FirstOrDefault(p => p.name == childName).transform;
    }

    public class CharacterModel : MonoBehaviour
    {
        [Serializable]
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
        }

        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
    }

    public class SkinDef : ScriptableObject
    {
        public string nameToken;
        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];

        /// <summary>Puts each skin material on the model's renderer with the same index.</summary>
        public void ApplySkin(int skinIndex)
        {
            CharacterModel model = GetComponent<CharacterModel>();
            if (skinIndex < 0 || skinIndex >= skins.Length || !model) return;
            // This stub matches skin materials to renderers by array position; RoR2 skin entries
            // name the renderer each material goes to.
            for (int i = 0; i < skins[skinIndex].rendererInfos.Length && i < model.baseRendererInfos.Length; i++)
            {
                if (model.baseRendererInfos[i].renderer) model.baseRendererInfos[i].renderer.sharedMaterial = skins[skinIndex].rendererInfos[i].defaultMaterial;
            }
        }
    }
}
