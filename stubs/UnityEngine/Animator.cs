// Engine stand-in: UnityEngine.Animator keeps the parameters it is given and plays placeholders for the missing clips,
// listed in its _clips: a clip plays while its parameter holds, sends its events to the object's scripts (disabled ones
// too) as Unity's AnimationEvent does and, with applyRootMotion, moves the object; a layer's state is the clip playing
// on it. The humanoid's bones are the objects of the prefab named as the bones (Head, Chest, LeftHand, RightHand). Each
// frame, after the clips, the IK pass sends OnAnimatorIK(0) to the object's scripts, then turns the head bone towards the
// look-at position by its weight. With root motion through a CharacterController, the body falls while it has no ground
// under it. No state machine, blending or other IK solving runs.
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

    /// <summary>The state a layer is in: the tag of the clip placeholder playing on it, if any.</summary>
    public struct AnimatorStateInfo
    {
        private readonly string _tag;

        internal AnimatorStateInfo(string tag)
        {
            _tag = tag;
        }

        public bool IsTag(string tag)
        {
            return _tag != null && _tag == tag;
        }
    }

    /// <summary>
    /// A placeholder for a missing clip, kept in Animator._clips. It starts when its parameter holds (a bool true, a
    /// trigger set, which starting consumes, a float or an int not 0) and plays through its length, again while the
    /// parameter still holds. Play time crossing an event's time sends the event; rootMotion is a velocity in the
    /// object's local axes, times the parameter's value when that is a float. The objects under the animator named in
    /// activates are set active when it starts, as a clip's curve on their active state does, and stay so.
    /// </summary>
    [Serializable]
    internal sealed class AnimatorClip
    {
        public string name;
        public string parameter;
        public float length = 1f;
        public int layer;
        public string tag;
        public Vector3 rootMotion;
        public AnimatorClipEvent[] events = new AnimatorClipEvent[0];
        public string[] activates = new string[0];
    }

    /// <summary>An event of a clip placeholder: the method called at the time, with an optional fixed argument.</summary>
    [Serializable]
    internal sealed class AnimatorClipEvent
    {
        public float time;
        public string function;
        public string argument;
    }

    public class Animator : Behaviour
    {
        private const uint FnvOffset = 2166136261;
        private const uint FnvPrime = 16777619;

        /// <summary>How fast a falling body gains speed, in m/s².</summary>
        private const float Gravity = 9.81f;

        /// <summary>The names of the controller's parameters (a prefab may list them); <see cref="parameters"/> reports them.</summary>
        [SerializeField]
        private string[] _parameterNames = new string[0];

        /// <summary>The placeholders for the controller's missing clips.</summary>
        [SerializeField]
        private AnimatorClip[] _clips = new AnimatorClip[0];

        [SerializeField]
        private bool _applyRootMotion;

        /// <summary>The values given by SetFloat, SetBool, SetInteger and SetTrigger, by name hash.</summary>
        [NonSerialized]
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        /// <summary>The parameters set by SetTrigger and not yet consumed by a clip.</summary>
        [NonSerialized]
        private readonly HashSet<int> _triggers = new HashSet<int>();

        /// <summary>The clips playing, with their play time.</summary>
        [NonSerialized]
        private readonly Dictionary<AnimatorClip, float> _playing = new Dictionary<AnimatorClip, float>();

        /// <summary>What SetLookAtPosition and SetLookAtWeight gave in this frame's IK pass.</summary>
        [NonSerialized]
        private Vector3 _lookAtPosition;

        [NonSerialized]
        private float _lookAtWeight;

        /// <summary>The head bone's own rotation, in its parent, before any look-at turned it.</summary>
        [NonSerialized]
        private Quaternion? _headPose;

        /// <summary>How fast the body falls, while root motion moves it through a CharacterController with no ground
        /// under it.</summary>
        [NonSerialized]
        private float _fallSpeed;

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

        public bool applyRootMotion
        {
            get { return _applyRootMotion; }
            set { _applyRootMotion = value; }
        }

        /// <summary>A humanoid avatar: the prefab holds bones.</summary>
        public bool isHuman => Enum.GetValues(typeof(HumanBodyBones)).Cast<HumanBodyBones>().Any(b => Bone(b) != null);

        public AnimatorControllerParameter[] parameters =>
            (_parameterNames ?? new string[0]).Select(n => new AnimatorControllerParameter(n)).ToArray();

        /// <summary>The object of the prefab named as the bone; the animator's own transform where the prefab has none.</summary>
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            return Bone(humanBoneId) ?? transform;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_playing.Keys.FirstOrDefault(c => c.layer == layerIndex)?.tag);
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
            _triggers.Add(StringToHash(name));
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
            _lookAtPosition = lookAtPosition;
        }

        /// <summary>The head turns by weight × headWeight; the body, eyes and clamp are not solved.</summary>
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
        {
            _lookAtWeight = weight * headWeight;
        }

        /// <summary>One frame of the animator: the clips play (their events sent), root motion moves the object, then
        /// the IK pass.</summary>
        internal void Step(float deltaTime)
        {
            var motion = Vector3.zero;
            foreach (var clip in _clips)
            {
                if (!_playing.TryGetValue(clip, out var time))
                {
                    if (!Holds(clip))
                    {
                        continue;
                    }

                    time = 0f;
                    foreach (var name in clip.activates)
                    {
                        Below(name)?.gameObject.SetActive(true);
                    }
                }

                motion += clip.rootMotion * (_values.TryGetValue(StringToHash(clip.parameter), out var value) && value is float f ? f : 1f);
                _playing[clip] = time;
                Play(clip, time, deltaTime);
            }

            if (IsDestroyed)
            {
                return;
            }

            var controller = GetComponent<CharacterController>();
            if (_applyRootMotion && controller != null)
            {
                _fallSpeed = controller.isGrounded ? 0f : _fallSpeed + Gravity * deltaTime;
                controller.Move(transform.rotation * (motion * deltaTime) + Vector3.down * (_fallSpeed * deltaTime));
            }
            else if (_applyRootMotion && motion != Vector3.zero)
            {
                transform.position += transform.rotation * (motion * deltaTime);
            }

            _lookAtWeight = 0f;
            Engine.SendToScripts(gameObject, "OnAnimatorIK", 0);
            LookAt();
        }

        /// <summary>The object of the prefab, below the animator, named as the bone.</summary>
        private Transform Bone(HumanBodyBones bone)
        {
            return Below(bone.ToString());
        }

        /// <summary>The first object of the prefab, below the animator, of that name.</summary>
        private Transform Below(string name)
        {
            return GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t != transform && t.name == name);
        }

        /// <summary>The IK pass's look-at: the head bone, from its own pose, turns towards the look-at position by the weight
        /// OnAnimatorIK gave.</summary>
        private void LookAt()
        {
            var head = Bone(HumanBodyBones.Head);
            if (head == null || IsDestroyed)
            {
                return;
            }

            _headPose ??= head.localRotation;
            head.localRotation = _headPose.Value;
            var direction = _lookAtPosition - head.position;
            if (_lookAtWeight > 0f && direction != Vector3.zero)
            {
                head.rotation = Quaternion.Lerp(head.rotation, Quaternion.LookRotation(direction), Mathf.Clamp01(_lookAtWeight));
            }
        }

        /// <summary>Plays the clip on from the time: sends the events it passes and loops at its end while its
        /// parameter holds, else stops.</summary>
        private void Play(AnimatorClip clip, float time, float deltaTime)
        {
            var length = Mathf.Max(clip.length, 0.01f);
            while (true)
            {
                var end = time + deltaTime;
                foreach (var clipEvent in clip.events.Where(e => e.time >= time && e.time < Mathf.Min(end, length)))
                {
                    if (!Engine.SendToScripts(gameObject, clipEvent.function, clipEvent.argument, true))
                    {
                        Debug.LogError($"AnimationEvent '{clipEvent.function}' on animation '{clip.name}' has no receiver!");
                    }
                }

                if (end < length)
                {
                    _playing[clip] = end;
                    return;
                }

                if (!Holds(clip))
                {
                    _playing.Remove(clip);
                    return;
                }

                deltaTime = end - length;
                time = 0f;
            }
        }

        /// <summary>Whether the clip's parameter holds; a trigger that starts it is consumed.</summary>
        private bool Holds(AnimatorClip clip)
        {
            var id = StringToHash(clip.parameter);
            if (!_values.TryGetValue(id, out var value) || Equals(value, false) || Equals(value, 0f) || Equals(value, 0))
            {
                return false;
            }

            if (_triggers.Remove(id))
            {
                _values[id] = false;
            }

            return true;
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
