/*
 * Ticker that shows the latest news entry each time "UI_News" fires. It registers in Start and
 * unregisters in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniNewsUI : MonoBehaviour
{
    UEventListener.EventListenerDelegate m_pNews;

    // Use this for initialization
    void Start()
    {
        m_pNews = ObjectEventDispatcher.dispatcher.addEventListener("UI_News", UpdateUI);
    }

    private void OnDestroy()
    {
        ObjectEventDispatcher.dispatcher.removeEventListener("UI_News", m_pNews);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void UpdateUI(UEvent e)
    {
        // The newest entry is the last one in m_vNews. An empty list leaves the text as it was.
        if(HippieManager.Instance.m_vNews.Count > 0)
        {
            transform.Find("Text").GetComponent<Text>().text = HippieManager.Instance.m_vNews[HippieManager.Instance.m_vNews.Count - 1];
        }
    }
}
