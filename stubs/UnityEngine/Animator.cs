// Part of the Unity engine stand-in: the Animator holds its parameters, triggers and played state; nothing animates.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    [Serializable]
    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type = AnimatorControllerParameterType.Float;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;
        public int nameHash => Animator.StringToHash(name);
    }

    // An animator controller asset: a placeholder, or a Resources asset declaring its parameters.
    public class RuntimeAnimatorController : Object
    {
        [SerializeField] internal AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        public int fullPathHash => hash;
        public int shortNameHash => hash;
        /// <summary>
        /// Progress and length are fixed at zero in this stub, unlike Unity, which reports the
        /// playing state's real values.
        /// </summary>
        public float normalizedTime => 0f;
        public float length => 0f;
        public float speed => 1f;
        public bool loop => false;
        public int tagHash => 0;
        public bool IsName(string name) => hash != 0 && Animator.StringToHash(name) == hash;
        /// <summary>
        /// This always gives false in this stub, unlike Unity, which compares the state's tag.
        /// </summary>
        public bool IsTag(string tag) => false;
    }

    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController controller;
        readonly Dictionary<int, object> values = new Dictionary<int, object>();
        int state;

        public float speed = 1f;
        public bool applyRootMotion;
        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;

        public RuntimeAnimatorController runtimeAnimatorController { get => controller; set => controller = value; }
        public bool isInitialized => controller != null;
        public AnimatorControllerParameter[] parameters => controller == null ? new AnimatorControllerParameter[0] : (AnimatorControllerParameter[])controller.parameters.Clone();
        public int parameterCount => parameters.Length;

        // A stable hash of a name (FNV-1a).
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
                h = (h ^ c) * 16777619;
            return (int)h;
        }

        T Get<T>(int id)
        {
            if (values.TryGetValue(id, out var v))
                return (T)Convert.ChangeType(v, typeof(T));
            if (controller != null)
                foreach (var p in controller.parameters)
                    if (p.nameHash == id)
                        return (T)(object)(typeof(T) == typeof(float) ? p.defaultFloat : typeof(T) == typeof(int) ? (object)p.defaultInt : p.defaultBool);
            return default;
        }

        public void SetFloat(string name, float value) => values[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => values[id] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => values[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => values[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetBool(string name, bool value) => values[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => values[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);

        // A trigger is a bool that stays set until reset (no state machine consumes it here).
        public void SetTrigger(string name) => values[StringToHash(name)] = true;
        public void SetTrigger(int id) => values[id] = true;
        public void ResetTrigger(string name) => values[StringToHash(name)] = false;
        public void ResetTrigger(int id) => values[id] = false;

        /// <summary>
        /// The layer and normalizedTime arguments are ignored in this stub, unlike Unity, which
        /// uses them. The named state simply becomes current.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => state = StringToHash(stateName);
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => state = stateNameHash;
        /// <summary>
        /// This switches state at once in this stub, unlike Unity, which blends into the state over
        /// the given duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) => Play(stateName, layer);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { hash = state };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
        /// <summary>
        /// This always gives false in this stub, unlike Unity, which reports whether a transition
        /// is under way.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
        public T GetBehaviour<T>() where T : StateMachineBehaviour => null;
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour => new T[0];
        public void Rebind() => values.Clear();
        /// <summary>
        /// This does nothing in this stub, unlike Unity, which evaluates the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }
}
