// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Transform, MonoBehaviour): only the members the game's scripts call, doing the real work.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_bDestroyed;
        private string m_strName = "";

        public virtual string name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        internal Object CloneRaw()
        {
            return (Object)MemberwiseClone();
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_bDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object o)
        {
            return o is Object p ? this == p : IsNull(this) && o == null;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Prefab.Clone(original);
        }

        public static Object Instantiate(Object original)
        {
            return Prefab.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            Host.Destroy(obj, 0);
        }

        public static void Destroy(Object obj, float t)
        {
            Host.Destroy(obj, t);
        }

        public static Object FindObjectOfType(Type type)
        {
            return Host.AllActive().SelectMany(go => go.m_vComponents).FirstOrDefault(c => type.IsInstanceOfType(c));
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_vComponents = new List<Component>();
        internal bool m_bActive = true;
        internal bool m_bAsset;

        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when a tag is set that is not
        /// defined in the tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool bInScene)
        {
            this.name = name;
            // Every object gets a RectTransform here, while Unity gives a plain Transform to
            // objects that are not UI elements.
            RectTransform t = new RectTransform();
            t.m_pGameObject = this;
            m_vComponents.Add(t);
            if (bInScene)
            {
                Host.s_vRoots.Add(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)m_vComponents[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_bActive; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_bDestroyed || !m_bActive)
                {
                    return false;
                }
                Transform p = transform.parent;
                return ReferenceEquals(p, null) ? !m_bAsset && Host.s_vRoots.Contains(this) : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool bActive)
        {
            // Passing false only clears the flag here, whereas Unity also calls OnDisable on the
            // object's enabled behaviours.
            m_bActive = bActive;
            if (bActive)
            {
                Host.AwakeTree(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = Host.CreateComponent(this, type);
            if (activeInHierarchy && c is MonoBehaviour mb)
            {
                Host.Awake(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return type == null ? null : m_vComponents.FirstOrDefault(c => !c.m_bDestroyed && type.IsInstanceOfType(c));
        }

        /// <summary>
        /// Only the object's own name is compared here, whereas Unity treats a name containing '/'
        /// as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            return Host.AllActive().FirstOrDefault(go => go.name == name);
        }
    }

    public class Component : Object
    {
        internal GameObject m_pGameObject;

        public GameObject gameObject
        {
            get { return m_pGameObject; }
        }

        public Transform transform
        {
            get { return m_pGameObject.transform; }
        }

        public override string name
        {
            get { return m_pGameObject.name; }
            set { m_pGameObject.name = value; }
        }

        public string tag
        {
            get { return m_pGameObject.tag; }
            set { m_pGameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return m_pGameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_pGameObject.GetComponent(type);
        }

        // Engine components copy their own mutable state when a prefab is instantiated.
        internal virtual void OnCloned()
        {
        }
    }

    public class Transform : Component
    {
        internal Transform m_pParent;
        internal readonly List<Transform> m_vChildren = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>
        /// Parent scale and rotation are ignored here, so world position is just the sum of the
        /// local offsets, unlike Unity, which applies them.
        /// </summary>
        public Vector3 position
        {
            get { return ReferenceEquals(m_pParent, null) ? localPosition : m_pParent.position + localPosition; }
            set { localPosition = ReferenceEquals(m_pParent, null) ? value : value - m_pParent.position; }
        }

        public Transform parent
        {
            get { return m_pParent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 vWorld = position;
            if (ReferenceEquals(m_pParent, null))
            {
                Host.s_vRoots.Remove(gameObject);
            }
            else
            {
                m_pParent.m_vChildren.Remove(this);
            }
            m_pParent = p;
            if (ReferenceEquals(p, null))
            {
                Host.s_vRoots.Add(gameObject);
            }
            else
            {
                p.m_vChildren.Add(this);
            }
            if (worldPositionStays)
            {
                position = vWorld;
            }
            Host.AwakeTree(gameObject);
        }

        public int childCount
        {
            get { return m_vChildren.Count; }
        }

        public Transform GetChild(int i)
        {
            return m_vChildren[i];
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string strPart in path.Split('/'))
            {
                t = t.m_vChildren.FirstOrDefault(c => c.name == strPart);
                if (ReferenceEquals(t, null))
                {
                    return null;
                }
            }
            return t;
        }

        public void DetachChildren()
        {
            foreach (Transform c in m_vChildren.ToList())
            {
                c.SetParent(null, true);
            }
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> v = new List<T>();
            Collect(this, v);
            return v.ToArray();
        }

        private static void Collect<T>(Transform t, List<T> v)
        {
            if (!t.gameObject.activeInHierarchy && !ReferenceEquals(t.m_pParent, null))
            {
                return;
            }
            v.AddRange(t.gameObject.m_vComponents.Where(c => !c.m_bDestroyed).OfType<T>());
            foreach (Transform c in t.m_vChildren)
            {
                Collect(c, v);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_bAwoken;
        internal bool m_bStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Host.StartCoroutine(this, routine);
        }

        public void Invoke(string methodName, float time)
        {
            Host.Invoke(this, methodName, time);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_pOwner;
        internal IEnumerator m_pRoutine;
        internal object m_pWait;
        internal float m_fResumeAt;
        internal int m_nFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_fSeconds;

        public WaitForSeconds(float seconds)
        {
            m_fSeconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
