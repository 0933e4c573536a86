// Engine stand-in: UnityEngine.Animator keeps the parameters it is given; no animation, state machine or IK runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AvatarIKGoal
    {
        LeftHand = 2,
        RightHand = 3
    }

    public enum AvatarIKHint
    {
        LeftElbow = 2,
        RightElbow = 3
    }

    public enum HumanBodyBones
    {
        Chest = 8,
        Head = 10,
        LeftHand = 17,
        RightHand = 18
    }

    /// <summary>A parameter of the animator's controller: the stand-in lists the names of Animator._parameterNames.</summary>
    public class AnimatorControllerParameter
    {
        internal AnimatorControllerParameter(string name)
        {
            this.name = name;
        }

        public string name { get; }

        public int nameHash => Animator.StringToHash(name);
    }

    /// <summary>The state a layer is in. No state machine runs, so no state carries a tag.</summary>
    public struct AnimatorStateInfo
    {
        public bool IsTag(string tag)
        {
            return false;
        }
    }

    public class Animator : Behaviour
    {
        private const uint FnvOffset = 2166136261;
        private const uint FnvPrime = 16777619;

        /// <summary>The names of the controller's parameters (a prefab may list them); <see cref="parameters"/> reports them.</summary>
        [SerializeField]
        private string[] _parameterNames = new string[0];

        /// <summary>The values given by SetFloat, SetBool, SetInteger and SetTrigger, by name hash.</summary>
        [NonSerialized]
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        /// <summary>A stable hash of the name (32-bit FNV-1a of its UTF-8 bytes): the same in every run.</summary>
        public static int StringToHash(string name)
        {
            var hash = FnvOffset;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? string.Empty))
            {
                hash ^= b;
                hash *= FnvPrime;
            }

            return unchecked((int)hash);
        }

        public Quaternion deltaRotation => Quaternion.identity;

        public bool isHuman => false;

        public AnimatorControllerParameter[] parameters =>
            (_parameterNames ?? new string[0]).Select(n => new AnimatorControllerParameter(n)).ToArray();

        /// <summary>There is no skeleton: every bone is the animator's own transform.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            return transform;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return default;
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return default;
        }

        public int GetLayerIndex(string layerName)
        {
            return 0;
        }

        public float GetFloat(int id)
        {
            return _values.TryGetValue(id, out var value) && value is float f ? f : 0f;
        }

        public void SetFloat(string name, float value)
        {
            _values[StringToHash(name)] = value;
        }

        public void SetFloat(int id, float value)
        {
            _values[id] = value;
        }

        /// <summary>No damping runs: the value is kept as given.</summary>
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            _values[id] = value;
        }

        public void SetBool(string name, bool value)
        {
            _values[StringToHash(name)] = value;
        }

        public void SetInteger(string name, int value)
        {
            _values[StringToHash(name)] = value;
        }

        public void SetTrigger(string name)
        {
            _values[StringToHash(name)] = true;
        }

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition)
        {
        }

        public void SetIKPositionWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation)
        {
        }

        public void SetIKRotationWeight(AvatarIKGoal goal, float value)
        {
        }

        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition)
        {
        }

        public void SetIKHintPositionWeight(AvatarIKHint hint, float value)
        {
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
        }

        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
        {
        }
    }

    /// <summary>A script on an animator state. No state machine runs, so nothing calls these.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
