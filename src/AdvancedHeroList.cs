/*
 * Builds a picker for advancing one hero. SetItemData stores the target hero and fills m_pList
 * with the player's other heroes that share its nId and nClass and are not in vCurHeroID, then
 * pads the list with invisible images up to twenty rows. Tapping rows through OnTouchItem keeps
 * the two most recent picks highlighted. OnAdvanced checks that there are two picks and that the
 * level requirement is met, removes both picked heroes from vHeroData, raises the target's nClass
 * by one, saves, broadcasts UI_UpdateHero and closes the panel. All hero data is read and written
 * through HippieManager.Instance.m_tUserData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AdvancedHeroList : MonoBehaviour
{
    public Transform        m_pList;
    public Transform  m_pScroll;
    /// <summary>
    /// Hero being advanced, set by SetItemData; UpdateList and OnAdvanced both read it, so
    /// SetItemData must run before either.
    /// </summary>
    private OneItemData     m_tOneItemData;
    /// <summary>
    /// Transforms of the picked rows, oldest first, never more than two; the list is created in
    /// Start.
    /// </summary>
    private List<Transform> m_vTouchOneItem;
    void Start ()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/open", false);
        m_vTouchOneItem = new List<Transform>();
    }

    void Update ()
    {
    }

    /// <summary>
    /// Linear scan that returns true when nUid appears in vCurHeroID, whose empty slots hold 0.
    /// </summary>
    private bool IsCurUID(int nUid)
    {
        bool bIs = false;
        for (int i = 0; i < HippieManager.Instance.m_tUserData.vCurHeroID.Count; i++)
        {
            if (HippieManager.Instance.m_tUserData.vCurHeroID[i] == nUid) {
                bIs = true;
                break;
            }
        }
        return bIs;
    }

    private void UpdateList()
    {
        // Clears the old rows, then sorts vHeroData itself by nId, so the order of the saved list
        // changes too.
        ClearAllChild(m_pList.transform);
        //使用sort进行排序
        HippieManager.Instance.m_tUserData.vHeroData.Sort(delegate (SaveHeroData x, SaveHeroData y) {
            return x.nId.CompareTo(y.nId);
        });

        for (int i = 0; i < HippieManager.Instance.m_tUserData.vHeroData.Count; i++)
        {
            SaveHeroData tSaveHeroData = HippieManager.Instance.m_tUserData.vHeroData[i];
            // A row is shown only for a different hero (by uid) with the same nId and nClass that
            // is not in vCurHeroID, so the target itself never appears.
            if (m_tOneItemData.tHeroData.nUid != tSaveHeroData.nUid &&
                m_tOneItemData.tHeroData.nId == tSaveHeroData.nId &&
                m_tOneItemData.tHeroData.nClass == tSaveHeroData.nClass &&
                !IsCurUID(tSaveHeroData.nUid)
                )
            {
                GameObject pFirst           = Instantiate(Resources.Load("Prefabs/UI/OneItem") as GameObject);
                pFirst.transform.SetParent(m_pList.transform, false);
                OneItemData tData           = HippieManager.Instance.m_pConfigManage.GetOneItemData(tSaveHeroData);
                pFirst.GetComponent<OneItem>().SetOneItem(tData);
                pFirst.GetComponent<OneItem>().SetTouchBC(OnTouchItem);
            }
            
        }
        // ClearAllChild detached the old rows, so childCount counts only the new ones: 3 matches
        // give 17 blank fillers, and 25 matches give a negative nAdd and no fillers.
        int nAdd = 20 - m_pList.transform.childCount;
        if (nAdd > 0)
        {
            for (int i = 0; i < nAdd; i++)
            {
                GameObject mImg = new GameObject();
                mImg.AddComponent<UnityEngine.UI.Image>();
                // Assigning parent keeps the world transform, which is why the scale is reset to 1
                // on the next line.
                mImg.transform.parent = m_pList.transform;
                mImg.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                mImg.GetComponent<Image>().color = new Color(0, 0, 0,0);
            }                      

        }
        // A value of 1 is the top of a vertical ScrollRect, so the list opens scrolled to its
        // start.
        m_pScroll.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }
    
    public void SetItemData(OneItemData tOneItemData)
    {
        m_tOneItemData = tOneItemData;
        UpdateList();
    }

    public void ClearAllChild(Transform transform)
    {
        if (transform == null)
        {
            return;
        }
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        // Destroy only takes effect at the end of the frame, so DetachChildren empties the
        // hierarchy at once; UpdateList relies on this for its childCount.
        transform.DetachChildren();
    }

    public void OnTouchItem(GameObject pObj,OneItemData tData)
    {
        // A hero already selected is not added twice, so two picks are always two heroes.
        if (m_vTouchOneItem.Contains(pObj.transform))
        {
            return;
        }
        //在上次的基础上增加一个被选中的对象
        m_vTouchOneItem.Add(pObj.transform);

        pObj.transform.GetComponent<OneItem>().setShowSelection(true);

        // The cap is two, oldest out first: picks A, B, C leave B and C selected and A cleared.
        if (m_vTouchOneItem.Count > 2)
        {
            //超过两个则去掉上一个
            m_vTouchOneItem[0].GetComponent<OneItem>().setShowSelection(false);
            m_vTouchOneItem.RemoveAt(0);
        }
    }

    //点击关闭
    public void OnClose()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/close", false);
        Destroy(gameObject);
    }

    //升级
    public void OnAdvanced()
    {
            // The click sound plays even when a check below refuses the advance.
            HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click", false);
        if (m_vTouchOneItem.Count < 2)
        {
            HippieManager.Instance.ShowTextTips("需要选择两个英雄！");
            return ;
        }

        // Requires nLv ≥ (nClass − 1) × 10: class 1 always passes, and class 3 needs level 20.
        if (m_tOneItemData.tHeroData.nLv < (m_tOneItemData.tHeroData.nClass - 1) * 10)
        {
            HippieManager.Instance.ShowTextTips("需要关卡等级达到" + (m_tOneItemData.tHeroData.nClass - 1) * 10 + "级！");
            return;
        }

        // Each picked hero is removed by uid, first match only, and both are gone from vHeroData
        // before the target is looked up.
        for (int i = 0; i < m_vTouchOneItem.Count; i++)
        {
            int nSelectUid = m_vTouchOneItem[i].GetComponent<OneItem>().GetOneItemData().tHeroData.nUid;
            for (int j = 0; j < HippieManager.Instance.m_tUserData.vHeroData.Count; j++)
            {
                if (HippieManager.Instance.m_tUserData.vHeroData[j].nUid == nSelectUid)
                {
                    HippieManager.Instance.m_tUserData.vHeroData.RemoveAt(j);
                    break;
                }
            }
        }

        for (int i = 0; i < HippieManager.Instance.m_tUserData.vHeroData.Count; i++)
        {
            if (HippieManager.Instance.m_tUserData.vHeroData[i].nUid == m_tOneItemData.tHeroData.nUid)
            {
                SaveHeroData tHeroData = HippieManager.Instance.m_tUserData.vHeroData[i];
                tHeroData.nClass++;

                // Writing the copy back at index i stores the change whether SaveHeroData is a
                // class or a struct.
                HippieManager.Instance.m_tUserData.vHeroData[i] = tHeroData;

                // Saves to disk only after a successful advance, then notifies UI_UpdateHero
                // listeners and closes the panel.
                HippieManager.Instance.m_SaveData.SaveJson();
                ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("UI_UpdateHero", null), this);
                HippieManager.Instance.ShowTextTips("进阶成功！");
                OnClose();
                return;

            }
        }
    }
}
