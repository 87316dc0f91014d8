/*
 * Builds the scrollable inventory of owned heroes and upgrade materials. UpdateList sorts the
 * saved heroes by nId and lists the deployed heroes first, with a selection marker. After them
 * come the remaining heroes, then every material with a nonzero count, and finally transparent
 * padding cells. The list is built on start and again whenever "UI_UpdateHero" fires, and the
 * listener is removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroList : MonoBehaviour {

    public Transform m_pList;

    public Transform m_pScroll;

    /// <summary>
    /// Kept so OnDestroy can remove the same delegate that Start registered.
    /// </summary>
    UEventListener.EventListenerDelegate m_pUpdateHero;

	// Use this for initialization
	void Start () {
        m_pUpdateHero = ObjectEventDispatcher.dispatcher.addEventListener("UI_UpdateHero", UpdateHero);
        UpdateList();
    }

    // Update is called once per frame
    void Update () {
		
	}

    private void OnDestroy()
    {
        ObjectEventDispatcher.dispatcher.removeEventListener("UI_UpdateHero", m_pUpdateHero);
    }

    private void UpdateHero(UEvent e)
    {
        UpdateList();
    }

    private void UpdateList()
    {
        ClearAllChild(m_pList.transform);

        // Sorts the shared save list in place, so the new order is also seen by any other code
        // that reads vHeroData.
        HippieManager.Instance.m_tUserData.vHeroData.Sort(delegate (SaveHeroData x, SaveHeroData y)
        {
            return x.nId.CompareTo(y.nId);
        });

        for (int i = 0; i < HippieManager.Instance.m_tUserData.vHeroData.Count; i++)
        {
            bool bIs = false;
            // A hero counts as deployed if its uid appears anywhere in vCurHeroID. The second pass
            // repeats the same test and keeps the opposite result, so each hero is listed once.
            for(int j = 0; j < HippieManager.Instance.m_tUserData.vCurHeroID.Count; j++)
            {
                if(HippieManager.Instance.m_tUserData.vCurHeroID[j] == HippieManager.Instance.m_tUserData.vHeroData[i].nUid)
                {
                    bIs = true;
                }
            }

            if (bIs)
            {
                SaveHeroData tSaveHeroData = HippieManager.Instance.m_tUserData.vHeroData[i];
                GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/OneItem") as GameObject);
                obj.transform.SetParent(m_pList.transform, false);
                OneItemData tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData(tSaveHeroData);
                obj.GetComponent<OneItem>().SetOneItem(tOneItemData);
                obj.GetComponent<OneItem>().SetTouchBC(OnTouchItem);
                obj.GetComponent<OneItem>().SetShowHalon();
                obj.GetComponent<OneItem>().setShowSelection(true);
            }
        }

        for (int i = 0; i < HippieManager.Instance.m_tUserData.vHeroData.Count; i++)
        {
            bool bIs = false;
            for (int j = 0; j < HippieManager.Instance.m_tUserData.vCurHeroID.Count; j++)
            {
                if (HippieManager.Instance.m_tUserData.vCurHeroID[j] == HippieManager.Instance.m_tUserData.vHeroData[i].nUid)
                {
                    bIs = true;
                }
            }

            if (!bIs)
            {
                SaveHeroData tSaveHeroData = HippieManager.Instance.m_tUserData.vHeroData[i];
                GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/OneItem") as GameObject);
                obj.transform.SetParent(m_pList.transform, false);
                OneItemData tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData(tSaveHeroData);
                obj.GetComponent<OneItem>().SetOneItem(tOneItemData);
                obj.GetComponent<OneItem>().SetTouchBC(OnTouchItem);
                obj.GetComponent<OneItem>().SetShowHalon();
            }
        }

        for (int i = 0; i < HippieManager.Instance.m_tUserData.vMaterialCount.Count; i++)
        {
            int nCount = HippieManager.Instance.m_tUserData.vMaterialCount[i];
            if (nCount > 0)
            {
                GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/OneItem") as GameObject);
                obj.transform.SetParent(m_pList.transform, false);
                // Material slot i maps to material id i + 1 and shows the stored amount. For
                // example, vMaterialCount[2] = 15 shows material 3 with a count of 15.
                OneItemData tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData(2, i+1, 1, 1, 0);
                tOneItemData.nCount = nCount;
                obj.GetComponent<OneItem>().SetOneItem(tOneItemData);
                obj.GetComponent<OneItem>().SetTouchBC(OnTouchItem2);
            }
        }

        // Pads to at least 20 cells so the grid keeps its size. With 7 heroes and 3 materials, 10
        // invisible Image cells are added. This works because ClearAllChild detached the old
        // children, so childCount counts only the items from this rebuild.
        int fzsl = 20 - m_pList.transform.childCount;
        if (fzsl > 0)
        {
            for(int i = 0; i < fzsl; i++)
            {
                GameObject obj = new GameObject();
                obj.AddComponent<Image>();
                obj.transform.parent = m_pList.transform;
                obj.transform.localScale = new Vector3(1, 1, 1);
                obj.GetComponent<Image>().color = new Color(0,0,0,0);
            }
        }

        // 1 is the top of a vertical ScrollRect, so the view returns to the first item after each
        // rebuild.
        m_pScroll.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    public void ClearAllChild(Transform transform)
    {
        if (transform == null)
        {
            return;
        }

        // Destroy only takes effect at the end of the frame, so childCount stays steady here, and
        // DetachChildren then empties the container immediately.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        transform.DetachChildren();
    }

    public void OnTouchItem(GameObject pObj, OneItemData tData)
    {
        // Heroes open the detail tip. Materials are wired to OnTouchItem2 instead and only show a
        // text notice.
        HippieManager.Instance.ShowTips(tData);
    }

    public void OnTouchItem2(GameObject pObj, OneItemData tData)
    {
        HippieManager.Instance.ShowTextTips("升级素材！");
    }
}
