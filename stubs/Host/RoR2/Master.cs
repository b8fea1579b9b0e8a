// Stand-in for RoR2's masters and AI (RoR2, RoR2.CharacterAI): masters with their AI components,
// the AI's current enemy, and skill driver settings.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2
{
    public class CharacterMaster : MonoBehaviour
    {
        private static readonly List<CharacterMaster> instances = new List<CharacterMaster>();
        public static IReadOnlyList<CharacterMaster> readOnlyInstancesList => instances;

        public GameObject bodyPrefab;

        public CharacterAI.BaseAI[] aiComponents => GetComponents<CharacterAI.BaseAI>();

        private void OnEnable() => instances.Add(this);
        private void OnDisable() => instances.Remove(this);
    }
}

namespace RoR2.CharacterAI
{
    /// <summary>
    /// Nothing in this stub reads the AI or skill driver fields: no enemy is sought and no driver
    /// is chosen or run, unlike the game's AI.
    /// </summary>
    public class BaseAI : MonoBehaviour
    {
        public class Target
        {
            public GameObject gameObject;

            public void Reset() => gameObject = null;
        }

        public Target currentEnemy;
        public float aimVectorDampTime;
        public float aimVectorMaxSpeed;

        private void Awake() => currentEnemy = new Target();
    }

    public class AISkillDriver : MonoBehaviour
    {
        public enum TargetType { CurrentEnemy }
        public enum MovementType { ChaseMoveTarget = 1, StrafeMovetarget }
        public enum AimType { AtMoveTarget = 1 }
        public enum ButtonPressType { Hold }

        public string customName;
        public SkillSlot skillSlot;
        public Skills.SkillDef requiredSkill;
        public bool requireSkillReady;
        public bool requireEquipmentReady;
        public float minUserHealthFraction = float.NegativeInfinity;
        public float maxUserHealthFraction = float.PositiveInfinity;
        public float minTargetHealthFraction = float.NegativeInfinity;
        public float maxTargetHealthFraction = float.PositiveInfinity;
        public float minDistance;
        public float maxDistance = float.PositiveInfinity;
        public bool selectionRequiresTargetLoS;
        public bool selectionRequiresOnGround;
        public bool selectionRequiresAimTarget;
        public int maxTimesSelected = -1;
        public TargetType moveTargetType;
        public bool activationRequiresTargetLoS;
        public bool activationRequiresAimTargetLoS;
        public bool activationRequiresAimConfirmation;
        public MovementType movementType;
        public float moveInputScale = 1f;
        public AimType aimType;
        public bool ignoreNodeGraph;
        public bool shouldSprint;
        public bool shouldFireEquipment;
        public ButtonPressType buttonPressType;
        public float driverUpdateTimerOverride = -1f;
        public bool resetCurrentEnemyOnNextDriverSelection;
        public bool noRepeat;
        public AISkillDriver nextHighPriorityOverride;
    }
}
