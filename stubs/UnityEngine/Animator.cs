// Stand-in for Unity's Animator: integer parameters, speed, and a controller (a .controller file
// under Resources) that maps one parameter's value to a state with a clip length and events; an
// event sends its function, with its string, to the object's components as Unity does.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public string parameter { get; set; }
        public List<AnimatorState> states { get; set; }
    }

    public class AnimatorState
    {
        public int value { get; set; }
        public string name { get; set; }
        public float length { get; set; }
        public List<AnimationEvent> events { get; set; } = new List<AnimationEvent>();
    }

    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal string m_strName;
        public float normalizedTime;

        public bool IsName(string name)
        {
            return m_strName == name;
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        private Dictionary<string, int> m_vInts = new Dictionary<string, int>();
        private AnimatorState m_pState;
        private float m_fTime;

        internal override void OnCloned()
        {
            m_vInts = new Dictionary<string, int>(m_vInts);
        }

        public void SetInteger(string name, int value)
        {
            // Any name is stored here, while Unity's Animator warns about and ignores a parameter
            // that its controller does not define.
            m_vInts[name] = value;
        }

        public int GetInteger(string name)
        {
            return m_vInts.TryGetValue(name, out int n) ? n : 0;
        }

        /// <summary>
        /// The layerIndex is ignored because this stub has a single layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo
            {
                m_strName = m_pState?.name,
                normalizedTime = m_pState == null || m_pState.length <= 0 ? 0 : m_fTime / m_pState.length
            };
        }

        // Moves to the state the parameter asks for, or plays the current one on, firing the
        // events that the clip passes.
        internal void Tick(float fDelta)
        {
            if (runtimeAnimatorController == null)
            {
                return;
            }
            int nValue = GetInteger(runtimeAnimatorController.parameter);
            AnimatorState pState = runtimeAnimatorController.states.FirstOrDefault(s => s.value == nValue);
            if (pState != m_pState)
            {
                m_pState = pState;
                m_fTime = 0;
                return;
            }
            if (pState == null || pState.length <= 0)
            {
                return;
            }
            // Every state loops here and its events fire again on each pass, whereas in Unity a
            // non-looping clip holds its last frame and its events do not repeat.
            float fOld = m_fTime % pState.length;
            m_fTime += fDelta * speed;
            float fNew = m_fTime % pState.length;
            foreach (AnimationEvent e in pState.events)
            {
                bool bPassed = fNew >= fOld ? e.time > fOld && e.time <= fNew : e.time > fOld || e.time <= fNew;
                if (bPassed)
                {
                    foreach (MonoBehaviour mb in gameObject.m_vComponents.OfType<MonoBehaviour>().ToList())
                    {
                        if (mb)
                        {
                            Host.Send(mb, e.functionName, e.stringParameter);
                        }
                    }
                }
            }
        }
    }
}
