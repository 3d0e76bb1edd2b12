// Part of the Unity engine stand-in: scripts, their messages (found by reflection), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakeCalled, startCalled, onEnableCalled, tornDown;
        internal Messages scriptMessages => Messages.For(GetType());

        public bool useGUILayout { get; set; } = true;

        internal override void Sync()
        {
            if (tornDown || gameObject.isAsset || gameObject.destroyed)
                return;
            bool live = gameObject.activeInHierarchy;
            if (live && !awakeCalled)
            {
                awakeCalled = true;
                Player.AddBehaviour(this);
                Messages.Call(this, scriptMessages.Awake);
                if (tornDown)
                    return;
                live = gameObject.activeInHierarchy;
            }
            bool on = live && enabled;
            if (on && !onEnableCalled)
            {
                onEnableCalled = true;
                Messages.Call(this, scriptMessages.OnEnable);
            }
            else if (!on && onEnableCalled)
            {
                onEnableCalled = false;
                Messages.Call(this, scriptMessages.OnDisable);
            }
            if (!live)
                Coroutines.StopAll(this);
        }

        internal override void Teardown()
        {
            if (tornDown)
                return;
            tornDown = true;
            if (onEnableCalled)
            {
                onEnableCalled = false;
                Messages.Call(this, scriptMessages.OnDisable);
            }
            Coroutines.StopAll(this);
            Coroutines.CancelInvokes(this, null);
            if (awakeCalled)
                Messages.Call(this, scriptMessages.OnDestroy);
            Player.RemoveBehaviour(this);
        }

        internal void RunStart()
        {
            startCalled = true;
            if (scriptMessages.Start == null)
                return;
            if (Messages.Call(this, scriptMessages.Start) is IEnumerator routine)
                StartCoroutine(routine);
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = Messages.FindWithArgument(GetType(), methodName, value);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
            return Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, c => c.routine == routine);
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        public void Invoke(string methodName, float time) => Coroutines.AddInvoke(this, methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Coroutines.AddInvoke(this, methodName, time, repeatRate);
        public void CancelInvoke() => Coroutines.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => Coroutines.CancelInvokes(this, methodName);
        public bool IsInvoking() => Coroutines.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Coroutines.IsInvoking(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }

    // The Unity messages a script class declares, looked up once per class.
    internal sealed class Messages
    {
        static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Only these eight messages are looked up. Unity also sends FixedUpdate, OnGUI,
        /// OnApplicationFocus, OnApplicationQuit and the collision and trigger callbacks, none of
        /// which are part of this table.
        /// </summary>
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause;

        public static Messages For(Type type)
        {
            if (cache.TryGetValue(type, out var m))
                return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"),
                OnEnable = Find(type, "OnEnable"),
                Start = Find(type, "Start"),
                Update = Find(type, "Update"),
                LateUpdate = Find(type, "LateUpdate"),
                OnDisable = Find(type, "OnDisable"),
                OnDestroy = Find(type, "OnDestroy"),
                OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
            };
            cache[type] = m;
            return m;
        }

        // The most derived method of that name and parameters, whatever its access.
        public static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var method = t.GetMethod(name, Declared, null, parameters, null);
                if (method != null)
                    return method;
            }
            return null;
        }

        // A method taking no argument or one argument that value fits, for SendMessage and StartCoroutine(string).
        public static MethodInfo FindWithArgument(Type type, string name, object value)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo none = null;
                foreach (var method in t.GetMethods(Declared))
                {
                    if (method.Name != name)
                        continue;
                    var ps = method.GetParameters();
                    if (ps.Length == 0)
                        none = method;
                    else if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        return method;
                }
                if (none != null)
                    return none;
            }
            return null;
        }

        // Calls a message like the engine does: an exception is logged and does not reach the caller.
        public static object Call(MonoBehaviour target, MethodInfo method, object[] args = null)
        {
            if (method == null)
                return null;
            try
            {
                return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return null;
            }
        }
    }
}
