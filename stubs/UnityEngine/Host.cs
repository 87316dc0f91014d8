// Stand-in for the Unity player loop: the scene's root objects, frames of fixed game time,
// the messages sent to MonoBehaviours, coroutines, Invoke and Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> s_vRoots = new List<GameObject>();
        private static readonly List<Coroutine> s_vRoutines = new List<Coroutine>();
        private static readonly List<(float fAt, MonoBehaviour pMB, string strName, int nFrame)> s_vInvokes = new List<(float, MonoBehaviour, string, int)>();
        private static readonly List<(float fAt, Object pObj)> s_vDestroys = new List<(float, Object)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_vMethods = new Dictionary<(Type, string), MethodInfo>();
        internal static HashSet<KeyCode> s_vKeysDown = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_vKeysNext = new HashSet<KeyCode>();

        // Tween engines and the like advance with the frames through this hook.
        public static event Action<float> Ticked;
        public static event Action Cleared;

        public static IReadOnlyList<GameObject> Roots
        {
            get { return s_vRoots; }
        }

        public static void PressKey(KeyCode key)
        {
            s_vKeysNext.Add(key);
        }

        public static void Run(float fSeconds)
        {
            float fEnd = Time.time + fSeconds - Time.deltaTime / 2;
            while (Time.time < fEnd)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            s_vKeysDown = s_vKeysNext;
            s_vKeysNext = new HashSet<KeyCode>();
            Time.time += Time.deltaTime;
            Time.frameCount++;
            List<MonoBehaviour> vBehaviours = Behaviours();
            foreach (MonoBehaviour mb in vBehaviours)
            {
                if (IsLive(mb))
                {
                    if (!mb.m_bStarted)
                    {
                        mb.m_bStarted = true;
                        Send(mb, "Start");
                    }
                    if (IsLive(mb))
                    {
                        Send(mb, "Update");
                    }
                }
            }
            RunRoutines(false);
            foreach (var tInvoke in s_vInvokes.Where(i => i.fAt <= Time.time && i.nFrame < Time.frameCount).ToList())
            {
                s_vInvokes.Remove(tInvoke);
                if (tInvoke.pMB)
                {
                    Send(tInvoke.pMB, tInvoke.strName);
                }
            }
            foreach (Animator pAnimator in AllActive().SelectMany(go => go.m_vComponents).OfType<Animator>().ToList())
            {
                if (IsLive(pAnimator))
                {
                    Guard(() => pAnimator.Tick(Time.deltaTime));
                }
            }
            Guard(() => Ticked?.Invoke(Time.deltaTime));
            foreach (MonoBehaviour mb in vBehaviours)
            {
                if (IsLive(mb) && mb.m_bStarted)
                {
                    Send(mb, "LateUpdate");
                }
            }
            RunRoutines(true);
            foreach (var tDestroy in s_vDestroys.Where(d => d.fAt <= Time.time).ToList())
            {
                s_vDestroys.Remove(tDestroy);
                DestroyNow(tDestroy.pObj);
            }
        }

        public static void SendAll(string strMessage, params object[] vArgs)
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (IsLive(mb))
                {
                    Send(mb, strMessage, vArgs);
                }
            }
        }

        // Destroys the whole scene at once and forgets every pending frame job.
        public static void Clear()
        {
            foreach (GameObject go in s_vRoots.ToList())
            {
                DestroyNow(go);
            }
            s_vRoots.Clear();
            s_vRoutines.Clear();
            s_vInvokes.Clear();
            s_vDestroys.Clear();
            Cleared?.Invoke();
        }

        internal static IEnumerable<GameObject> AllActive()
        {
            foreach (GameObject go in s_vRoots.ToList())
            {
                foreach (GameObject g in ActiveTree(go))
                {
                    yield return g;
                }
            }
        }

        private static IEnumerable<GameObject> ActiveTree(GameObject go)
        {
            if (go.m_bDestroyed || !go.m_bActive)
            {
                yield break;
            }
            yield return go;
            foreach (Transform c in go.transform.m_vChildren.ToList())
            {
                foreach (GameObject g in ActiveTree(c.gameObject))
                {
                    yield return g;
                }
            }
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return AllActive().SelectMany(go => go.m_vComponents).OfType<MonoBehaviour>().ToList();
        }

        private static bool IsLive(Behaviour mb)
        {
            return mb && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_pGameObject = go;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(c) == null)
                {
                    f.SetValue(c, Activator.CreateInstance(f.FieldType));
                }
            }
            go.m_vComponents.Add(c);
            return c;
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (!mb.m_bAwoken)
            {
                mb.m_bAwoken = true;
                Send(mb, "Awake");
            }
        }

        internal static void AwakeTree(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour mb in go.m_vComponents.OfType<MonoBehaviour>().ToList())
            {
                Awake(mb);
            }
            foreach (Transform c in go.transform.m_vChildren.ToList())
            {
                AwakeTree(c.gameObject);
            }
        }

        // Calls the named method of a component, if it has one; an exception is logged and the
        // frame goes on.
        public static void Send(Component c, string strName, params object[] vArgs)
        {
            MethodInfo m = FindMethod(c.GetType(), strName, vArgs.Length);
            if (m != null)
            {
                Guard(() => m.Invoke(c, vArgs));
            }
        }

        internal static MethodInfo FindMethod(Type type, string strName, int nArgs)
        {
            if (!s_vMethods.TryGetValue((type, strName + nArgs), out MethodInfo m))
            {
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(i => i.Name == strName && i.GetParameters().Length == nArgs);
                }
                s_vMethods[(type, strName + nArgs)] = m;
            }
            return m;
        }

        private static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_pOwner = mb, m_pRoutine = routine };
            if (Step(c))
            {
                s_vRoutines.Add(c);
            }
            return c;
        }

        private static bool Step(Coroutine c)
        {
            bool bMore = false;
            Guard(() => bMore = c.m_pRoutine.MoveNext());
            if (bMore)
            {
                c.m_pWait = c.m_pRoutine.Current;
                c.m_nFrame = Time.frameCount;
                if (c.m_pWait is WaitForSeconds w)
                {
                    c.m_fResumeAt = Time.time + w.m_fSeconds;
                }
            }
            return bMore;
        }

        private static void RunRoutines(bool bEndOfFrame)
        {
            foreach (Coroutine c in s_vRoutines.ToList())
            {
                if (!c.m_pOwner || !c.m_pOwner.gameObject.activeInHierarchy)
                {
                    s_vRoutines.Remove(c);
                    continue;
                }
                // Any yielded value other than WaitForSeconds or WaitForEndOfFrame, including a
                // Coroutine, resumes on the next frame here, whereas Unity waits for a yielded
                // Coroutine to finish.
                bool bReady = bEndOfFrame ? c.m_pWait is WaitForEndOfFrame
                    : c.m_pWait is WaitForSeconds ? c.m_fResumeAt <= Time.time : !(c.m_pWait is WaitForEndOfFrame) && c.m_nFrame < Time.frameCount;
                if (bReady && !Step(c))
                {
                    s_vRoutines.Remove(c);
                }
            }
        }

        internal static void Invoke(MonoBehaviour mb, string strName, float fTime)
        {
            s_vInvokes.Add((Time.time + fTime, mb, strName, Time.frameCount));
        }

        internal static void Destroy(Object obj, float fTime)
        {
            if (!ReferenceEquals(obj, null))
            {
                s_vDestroys.Add((Time.time + fTime, obj));
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.m_bDestroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform c in go.transform.m_vChildren.ToList())
                {
                    DestroyNow(c.gameObject);
                }
                foreach (Component c in go.m_vComponents.ToList())
                {
                    DestroyComponent(c);
                }
                go.m_bDestroyed = true;
                Transform t = go.transform;
                if (ReferenceEquals(t.m_pParent, null))
                {
                    s_vRoots.Remove(go);
                }
                else
                {
                    t.m_pParent.m_vChildren.Remove(t);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.m_vComponents.Remove(c);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb && mb.m_bAwoken)
            {
                Send(mb, "OnDestroy");
            }
            c.m_bDestroyed = true;
        }
    }
}
