// Stand-in for UnityEngine.UI: the Text, Image, Button, ScrollRect and CanvasScaler components,
// and UnityEngine.Events for the button's listeners.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> m_vListeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_vListeners.Add(call);
        }

        public virtual void Invoke()
        {
            foreach (UnityAction a in m_vListeners.ToList())
            {
                a();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        private string m_strText = "";

        public string text
        {
            get { return m_strText; }
            set { m_strText = value ?? ""; }
        }

        public Color color = Color.white;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        private float m_fFillAmount = 1;

        // Unity keeps the fill within 0 to 1.
        public float fillAmount
        {
            get { return m_fFillAmount; }
            set { m_fFillAmount = System.Math.Clamp(value, 0f, 1f); }
        }

        public Material material = new Material();
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
            internal string m_strMethod;
            internal Button m_pButton;

            // A call set in the prefab goes to the nearest component, on the button or a parent,
            // that has the method.
            public override void Invoke()
            {
                // Runtime listeners run before the prefab's call here, whereas Unity runs
                // persistent calls first and runtime listeners after them.
                base.Invoke();
                for (Transform t = m_pButton.transform; m_strMethod != null && !ReferenceEquals(t, null); t = t.parent)
                {
                    MonoBehaviour mb = t.gameObject.m_vComponents.OfType<MonoBehaviour>().FirstOrDefault(c => Host.FindMethod(c.GetType(), m_strMethod, 0) != null);
                    if (mb != null)
                    {
                        Host.Send(mb, m_strMethod);
                        return;
                    }
                }
            }
        }

        private ButtonClickedEvent m_pOnClick;

        /// <summary>
        /// There is no setter here, unlike Unity's onClick, which can be replaced.
        /// </summary>
        public ButtonClickedEvent onClick
        {
            get
            {
                if (m_pOnClick == null)
                {
                    m_pOnClick = new ButtonClickedEvent();
                }
                m_pOnClick.m_pButton = this;
                return m_pOnClick;
            }
        }

        internal override void OnCloned()
        {
            m_pOnClick = new ButtonClickedEvent { m_strMethod = m_pOnClick?.m_strMethod };
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// This is a plain field that moves nothing here, whereas in Unity it is a property whose
        /// setter scrolls the content.
        /// </summary>
        public float verticalNormalizedPosition;
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight;
    }
}
