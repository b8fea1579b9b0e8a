// Replacement of JJBACore's stands: the stand definition, the stand user with its meter, stand
// model, hitbox and actions, and the tracker that picks the stand's target.
using RoR2;
using UnityEngine;

namespace JJBAMod.Modules.Stands
{
    public class StandDefinition
    {
        public string standNameToken;
        public Color color = Color.white;
        public GameObject standModelPrefab;
        public float modelScale = 1f;
        public float actionModelScale = 1f;
        public Vector3 standOffset;
        public float standoffFromTarget = 1f;
        public Vector3 hitboxCenter;
        public Vector3 hitboxSize = Vector3.one;
        public float maxGauge = 100f;
    }

    public static class Stands
    {
        public static StandUser AddStandUser(GameObject bodyPrefab, string standUserName, StandDefinition definition)
        {
            StandUser standUser = bodyPrefab.AddComponent<StandUser>();
            standUser.standUserName = standUserName;
            standUser.definition = definition;
            return standUser;
        }
    }

    public class StandUser : MonoBehaviour
    {
        /// <summary>Meter regained each second.</summary>
        public const float gaugeRegen = 4f;

        public string standUserName;
        public StandDefinition definition;
        public float gauge;

        private HurtBox actionTarget;
        private Vector3 actionPoint;
        private float actionAge;
        private float actionDuration;
        private float actionArriveTime;
        private Vector3 actionStart;

        public bool IsBroken { get; private set; }
        public bool IsSealed { get; set; }
        public GameObject StandObject { get; private set; }
        public HitBoxGroup hitBoxGroup { get; private set; }
        public Vector3 StandPosition => StandObject ? StandObject.transform.position : transform.position;
        public Vector3 ActionDirection { get; private set; }
        public bool InAction => actionAge < actionDuration;

        private void Awake()
        {
            gauge = definition.maxGauge;
            ActionDirection = transform.forward;
            SetStandModel(definition.standModelPrefab);
        }

        private void OnDestroy()
        {
            if (StandObject) Object.Destroy(StandObject);
        }

        public bool CanUseStand(float cost) => !IsBroken && !IsSealed && gauge >= cost;

        /// <summary>Spends meter; a meter run dry breaks the stand until it has refilled.</summary>
        public void UseStand(float cost)
        {
            gauge = Mathf.Max(0f, gauge - cost);
            if (gauge <= 0f) IsBroken = true;
        }

        /// <summary>The stand model, scaled, with one hitbox at the definition's centre and size.</summary>
        public void SetStandModel(GameObject standModelPrefab)
        {
            if (StandObject) Object.DestroyImmediate(StandObject);
            StandObject = standModelPrefab ? Object.Instantiate(standModelPrefab) : new GameObject();
            StandObject.name = standUserName + "Stand";
            StandObject.transform.localScale = Vector3.one * definition.modelScale;
            GameObject hitBox = new GameObject("StandHitbox");
            hitBox.transform.SetParent(StandObject.transform, false);
            hitBox.transform.localPosition = definition.hitboxCenter / definition.modelScale;
            hitBox.transform.localScale = definition.hitboxSize / definition.modelScale;
            hitBoxGroup = StandObject.AddComponent<HitBoxGroup>();
            hitBoxGroup.groupName = "Stand";
            hitBoxGroup.hitBoxes = new[] { hitBox.AddComponent<HitBox>() };
            if (!StandObject.GetComponent<Animator>()) StandObject.AddComponent<Animator>();
            Follow(1f);
        }

        /// <summary>The stand flies to the target, standing off from it, by arriveTime, and comes back when the action ends.</summary>
        public void BeginTargetedAction(HurtBox target, float duration, float arriveTime)
        {
            Begin(duration, arriveTime);
            actionTarget = target;
            Vector3 toTarget = target.transform.position - transform.position;
            toTarget.y = 0f;
            ActionDirection = toTarget.sqrMagnitude > 0f ? toTarget.normalized : transform.forward;
        }

        /// <summary>The stand moves the given distance along the direction and comes back when the action ends.</summary>
        public void BeginAction(Vector3 direction, float distance, float duration)
        {
            Begin(duration, duration * 0.2f);
            actionTarget = null;
            direction.y = 0f;
            ActionDirection = direction.sqrMagnitude > 0f ? direction.normalized : transform.forward;
            actionPoint = transform.position + ActionDirection * distance;
        }

        private void Begin(float duration, float arriveTime)
        {
            actionStart = StandPosition;
            actionAge = 0f;
            actionDuration = duration;
            actionArriveTime = arriveTime;
            if (StandObject) StandObject.transform.localScale = Vector3.one * definition.modelScale * definition.actionModelScale;
        }

        public void PlayStandAnimation(string animationName, float crossfade)
        {
            Animator animator = StandObject ? StandObject.GetComponent<Animator>() : null;
            if (animator) animator.Play(animationName);
        }

        private void FixedUpdate()
        {
            gauge = Mathf.Min(definition.maxGauge, gauge + gaugeRegen * Time.fixedDeltaTime);
            if (IsBroken && gauge >= definition.maxGauge) IsBroken = false;

            if (!StandObject) return;
            if (!InAction)
            {
                StandObject.transform.localScale = Vector3.one * definition.modelScale;
                Follow(0.5f);
                return;
            }
            actionAge += Time.fixedDeltaTime;
            if (actionTarget)
            {
                Vector3 toTarget = actionTarget.transform.position - transform.position;
                toTarget.y = 0f;
                actionPoint = actionTarget.transform.position - toTarget.normalized * definition.standoffFromTarget;
                actionPoint.y = transform.position.y;
            }
            float t = actionArriveTime > 0f ? actionAge / actionArriveTime : 1f;
            StandObject.transform.SetPositionAndRotation(Vector3.Lerp(actionStart, actionPoint, t), Quaternion.LookRotation(ActionDirection));
        }

        /// <summary>Moves the stand the given share of the way back to its place beside the user.</summary>
        private void Follow(float share) =>
            StandObject.transform.SetPositionAndRotation(Vector3.Lerp(StandObject.transform.position, transform.TransformPoint(definition.standOffset), share), transform.rotation);
    }

    public class StandTracker : MonoBehaviour
    {
        public float maxTrackingDistance = 20f;

        public static StandTracker Of(GameObject gameObject) => gameObject ? gameObject.GetComponent<StandTracker>() : null;

        /// <summary>The nearest living enemy hurtbox within range and in front of the aim, else null.</summary>
        public HurtBox GetTrackingTarget()
        {
            CharacterBody body = GetComponent<CharacterBody>();
            InputBankTest inputBank = GetComponent<InputBankTest>();
            Vector3 aim = inputBank ? inputBank.aimDirection : transform.forward;
            TeamIndex team = TeamComponent.GetObjectTeam(gameObject);
            HurtBox best = null;
            float bestDistance = maxTrackingDistance;
            foreach (CharacterBody other in CharacterBody.readOnlyInstancesList)
            {
                if (!other || other == body || !other.healthComponent || !other.healthComponent.alive || !other.mainHurtBox) continue;
                if (other.teamComponent && other.teamComponent.teamIndex == team) continue;
                Vector3 toOther = other.corePosition - body.corePosition;
                if (toOther.magnitude > bestDistance || Vector3.Dot(toOther, aim) <= 0f) continue;
                bestDistance = toOther.magnitude;
                best = other.mainHurtBox;
            }
            return best;
        }
    }
}
