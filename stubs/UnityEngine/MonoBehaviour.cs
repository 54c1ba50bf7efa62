// Stand-in for Unity's MonoBehaviour (the engine is not rebuilt): coroutines and Invoke by method name; the life cycle is run by EngineCore.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public static void print(object message) => Debug.Log(message);

        // ----- coroutines -----
        public Coroutine StartCoroutine(IEnumerator routine) => EngineCore.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = value != null ? EngineCore.FindMethod(GetType(), methodName, 1) : null;
            m ??= EngineCore.FindMethod(GetType(), methodName, 0) ?? EngineCore.FindMethod(GetType(), methodName, 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value };
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(this, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            return EngineCore.StartCoroutine(this, routine, methodName);
        }
        [Obsolete] public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

        public void StopCoroutine(IEnumerator routine) { if (routine != null) EngineCore.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) EngineCore.StopCoroutines(this, c => c == routine); }
        public void StopCoroutine(string methodName) => EngineCore.StopCoroutines(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => EngineCore.StopCoroutines(this, null);

        // ----- Invoke -----
        public void Invoke(string methodName, float time) => EngineCore.AddInvoke(this, methodName, time, 0f);
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // A repeat rate of exactly 0 is refused here: an error is logged and nothing is
            // scheduled. Unity's InvokeRepeating accepts 0 as a single delayed call, and for other
            // rates up to 0.00001 it throws a UnityException instead of logging.
            if (repeatRate <= 0f) { Debug.LogError("Invoke repeat rate has to be larger than 0.00001F"); return; }
            EngineCore.AddInvoke(this, methodName, time, repeatRate);
        }
        public void CancelInvoke() => EngineCore.CancelInvokes(this, null);
        public void CancelInvoke(string methodName) => EngineCore.CancelInvokes(this, methodName);
        public bool IsInvoking() => EngineCore.invokes.Exists(e => e.owner == this);
        public bool IsInvoking(string methodName) => EngineCore.invokes.Exists(e => e.owner == this && e.name == methodName);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here, through Activator with non-public constructors allowed.
        /// Unity's CreateInstance also calls the new object's Awake and OnEnable, and this stub
        /// does not.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
        public static ScriptableObject CreateInstance(string className) => CreateInstance(EngineCore.FindType(className, typeof(ScriptableObject)));
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }
}
