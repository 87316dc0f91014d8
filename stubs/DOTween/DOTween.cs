// Stand-in for the DOTween tween engine (DG.Tweening): tweens on transforms, texts and images,
// and sequences of tweens, intervals and callbacks, advanced by the engine's frames. Callbacks run
// in order; a tween whose target or linked object was destroyed stops quietly.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal TweenCallback m_pOnComplete;
        internal bool m_bKilled;
        internal bool m_bNested;
        internal GameObject m_pLink;

        protected Tween()
        {
            DOTween.Add(this);
        }

        // Runs the tween on by fDelta seconds: the time left over once it has finished, or -1
        // while it runs.
        internal abstract float Advance(float fDelta);

        internal abstract void Restart();
    }

    public sealed class Tweener : Tween
    {
        private readonly UnityEngine.Object m_pTarget;
        private readonly float m_fDuration;
        private readonly Action m_pStart;
        private readonly Action<float> m_pApply;
        private float m_fElapsed;
        private bool m_bStarted;

        internal Tweener(UnityEngine.Object pTarget, float fDuration, Action pStart, Action<float> pApply)
        {
            m_pTarget = pTarget;
            m_fDuration = fDuration;
            m_pStart = pStart;
            m_pApply = pApply;
        }

        internal override float Advance(float fDelta)
        {
            if (!ReferenceEquals(m_pTarget, null) && m_pTarget == null)
            {
                m_bKilled = true;
                return -1;
            }
            if (!m_bStarted)
            {
                m_bStarted = true;
                m_pStart?.Invoke();
            }
            m_fElapsed += fDelta;
            float p = m_fDuration <= 0 ? 1 : Math.Min(1, m_fElapsed / m_fDuration);
            m_pApply?.Invoke(1 - (1 - p) * (1 - p));
            return m_fElapsed >= m_fDuration ? m_fElapsed - m_fDuration : -1;
        }

        internal override void Restart()
        {
            m_fElapsed = 0;
            // Resetting m_bStarted makes the start action run again, so on each pass of a looped
            // Sequence a move re-reads the current value as its start, which is the previous
            // pass's end; DOTween's restart loops rewind to the first start value.
            m_bStarted = false;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<object> m_vSteps = new List<object>();
        private int m_nStep;
        private int m_nLoops = 1;

        public Sequence Append(Tween t)
        {
            t.m_bNested = true;
            m_vSteps.Add(t);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            return Append(new Tweener(null, interval, null, null));
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            m_vSteps.Add(callback);
            return this;
        }

        public Sequence SetLoops(int loops)
        {
            m_nLoops = loops;
            return this;
        }

        internal override float Advance(float fDelta)
        {
            while (true)
            {
                while (m_nStep < m_vSteps.Count)
                {
                    if (m_vSteps[m_nStep] is TweenCallback pCallback)
                    {
                        m_nStep++;
                        pCallback?.Invoke();
                        continue;
                    }
                    Tween t = (Tween)m_vSteps[m_nStep];
                    float fLeft = t.Advance(fDelta);
                    if (t.m_bKilled)
                    {
                        m_bKilled = true;
                        return -1;
                    }
                    if (fLeft < 0)
                    {
                        return -1;
                    }
                    m_nStep++;
                    t.m_pOnComplete?.Invoke();
                    fDelta = fLeft;
                }
                if (m_nLoops == 1 || (m_nLoops < 0 && fDelta <= 0))
                {
                    return m_nLoops == 1 ? fDelta : -1;
                }
                m_nLoops = m_nLoops < 0 ? m_nLoops : m_nLoops - 1;
                Restart();
            }
        }

        internal override void Restart()
        {
            m_nStep = 0;
            foreach (Tween t in m_vSteps.OfType<Tween>())
            {
                t.Restart();
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> s_vTweens = new List<Tween>();
        private static bool s_bHooked;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Add(Tween t)
        {
            if (!s_bHooked)
            {
                s_bHooked = true;
                Host.Ticked += Update;
                Host.Cleared += s_vTweens.Clear;
            }
            s_vTweens.Add(t);
        }

        private static void Update(float fDelta)
        {
            foreach (Tween t in s_vTweens.ToList())
            {
                if (t.m_bNested)
                {
                    s_vTweens.Remove(t);
                    continue;
                }
                float fLeft = -1;
                try
                {
                    // A tween linked to a destroyed object is killed before it runs on.
                    t.m_bKilled |= !ReferenceEquals(t.m_pLink, null) && t.m_pLink == null;
                    fLeft = t.m_bKilled ? -1 : t.Advance(fDelta);
                    if (fLeft >= 0 && !t.m_bKilled)
                    {
                        s_vTweens.Remove(t);
                        t.m_pOnComplete?.Invoke();
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    t.m_bKilled = true;
                }
                if (t.m_bKilled)
                {
                    s_vTweens.Remove(t);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.m_pOnComplete = action;
            return t;
        }

        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            t.m_pLink = gameObject;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener Move(Transform t, float fDuration, Func<Vector3> pGet, Action<Vector3> pSet, Func<Vector3, Vector3> pEnd)
        {
            Vector3 vFrom = Vector3.zero;
            Vector3 vTo = Vector3.zero;
            return new Tweener(t, fDuration, () => { vFrom = pGet(); vTo = pEnd(vFrom); }, p => pSet(Vector3.Lerp(vFrom, vTo, p)));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Move(target, duration, () => target.position, v => target.position = v, v => endValue);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Move(target, duration, () => target.position, v => target.position = v, v => new Vector3(v.x, endValue, v.z));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Move(target, duration, () => target.localPosition, v => target.localPosition = v, v => endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Move(target, duration, () => target.localPosition, v => target.localPosition = v, v => new Vector3(v.x, endValue, v.z));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Move(target, duration, () => target.localScale, v => target.localScale = v, v => endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Moves in a straight line to endValue while hopping numJumps arcs of jumpPower high.
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            Vector3 vFrom = Vector3.zero;
            return new Tweener(target, duration, () => vFrom = target.position, p =>
            {
                Vector3 v = Vector3.Lerp(vFrom, endValue, p);
                float f = p * numJumps % 1;
                v.y += p >= 1 ? 0 : jumpPower * 4 * f * (1 - f);
                target.position = v;
            });
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            float fFrom = 0;
            return new Tweener(target, duration, () => fFrom = target.color.a, p =>
            {
                Color c = target.color;
                c.a = fFrom + (endValue - fFrom) * p;
                target.color = c;
            });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color cFrom = Color.white;
            return new Tweener(target, duration, () => cFrom = target.color, p => target.color = new Color(
                cFrom.r + (endValue.r - cFrom.r) * p, cFrom.g + (endValue.g - cFrom.g) * p, cFrom.b + (endValue.b - cFrom.b) * p, cFrom.a + (endValue.a - cFrom.a) * p));
        }
    }
}
