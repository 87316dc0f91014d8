/*
 * Full news panel that lists every entry of m_vNews newest first. It pads the list to at least 20
 * rows with transparent images, scrolls to the top and destroys itself on close.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsList : MonoBehaviour
{
    public Transform m_pScroll;
    public Transform m_pList;

    // Use this for initialization
    void Start () {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/open");
        UpdateList();
	}
	
	// Update is called once per frame
	void Update () {

    }

    private void UpdateList()
    {
        ClearAllChild(m_pList.transform);

        for(int i = HippieManager.Instance.m_vNews.Count - 1; i >= 0; i--)
        {
            GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/News") as GameObject);
            obj.transform.SetParent(m_pList.transform, false);
            obj.transform.Find("Text").GetComponent<Text>().text = HippieManager.Instance.m_vNews[i];
        }

        // ClearAllChild detached the old rows, so childCount counts only the new entries. For
        // example, 6 news items get 14 blank rows.
        int fzsl = 20 - m_pList.transform.childCount;
        if (fzsl > 0)
        {
            for (int i = 0; i < fzsl; i++)
            {
                GameObject obj = new GameObject();
                obj.AddComponent<Image>();
                obj.transform.parent = m_pList.transform;
                obj.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            }
        }

        m_pScroll.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    public void ClearAllChild(Transform transform)
    {
        if (transform == null)
        {
            return;
        }

        // Destroy takes effect only at the end of the frame, so childCount stays the same while
        // looping.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        transform.DetachChildren();
    }

    public void OnClose()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/close");
        Destroy(gameObject);
    }
}
