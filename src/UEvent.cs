/*
 * An event is a type string with optional params, and it gets a target when dispatched. Listeners
 * register per type string on EventDispatcher; the static ObjectEventDispatcher holds the one
 * shared instance. dispatchEvent sets the target to the sender and calls that type's listeners in
 * the order they were added.
 */
using System.Collections.Generic;
using Framework.Event;

/// <summary>
/// One event: its type names the listeners it reaches.
/// </summary>
public class UEvent
{
    public string eventType;
    public object eventParams;
    public object target;

    public UEvent(string eventType, object eventParams = null)
    {
        // target stays null until dispatchEvent sets it to the sender.
        this.eventType = eventType;
        this.eventParams = eventParams;
    }
}

public class UEventListener
{
    public delegate void EventListenerDelegate(UEvent evt);
    public delegate void LoadingBC();
    public delegate void OneItemTouchDelegate(UnityEngine.GameObject pObj, OneItemData tData);
}

/// <summary>
/// The game's one dispatcher.
/// </summary>
public class ObjectEventDispatcher
{
    public static readonly EventDispatcher dispatcher = new EventDispatcher();
}

namespace Framework.Event
{
    public class EventDispatcher
    {
        private Dictionary<string, List<UEventListener.EventListenerDelegate>> m_vListeners = new Dictionary<string, List<UEventListener.EventListenerDelegate>>();

        public UEventListener.EventListenerDelegate addEventListener(string strType, UEventListener.EventListenerDelegate pListener)
        {
            // There is no duplicate check, so a delegate added twice runs twice per event.
            if (!m_vListeners.ContainsKey(strType))
            {
                m_vListeners[strType] = new List<UEventListener.EventListenerDelegate>();
            }
            m_vListeners[strType].Add(pListener);
            // Returns the same delegate so the caller can keep it for removeEventListener; a
            // lambda can only be removed through that same instance.
            return pListener;
        }

        public void removeEventListener(string strType, UEventListener.EventListenerDelegate pListener)
        {
            if (m_vListeners.ContainsKey(strType))
            {
                // List.Remove drops only the first matching occurrence, and an emptied list stays
                // in the dictionary.
                m_vListeners[strType].Remove(pListener);
            }
        }

        // Listeners added or removed by a listener take effect from the next event on.
        public void dispatchEvent(UEvent evt, object sender)
        {
            evt.target = sender;
            if (m_vListeners.ContainsKey(evt.eventType))
            {
                foreach (UEventListener.EventListenerDelegate pListener in m_vListeners[evt.eventType].ToArray())
                {
                    // No exception is caught here, so a throwing listener stops the listeners
                    // after it.
                    pListener(evt);
                }
            }
        }
    }
}
