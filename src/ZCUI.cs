/*
 * Builds the boss selection list and turns a touch on a row into battle setup. UpdateList rebuilds
 * the rows from just above the player's level downward, pads the list to five children and scrolls
 * it to the top. Each row reports touches to OnTouchItem. OnTouchItem stores the chosen level and
 * boss in the shared pre-battle data, scales the boss by the team's attributes and halo rules,
 * totals the team's HP and calls OnBattle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZCUI : MonoBehaviour
{
    public Transform m_pList;
    public Transform m_pScroll;

    // Use this for initialization
    void Start()
    {
        UpdateList();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ClearAllChild(Transform transform)
    {
        if (transform == null)
        {
            return;
        }
        // Destroy takes effect at the end of the frame, so childCount stays fixed during this
        // loop. DetachChildren then empties the parent at once, so the later count in UpdateList
        // sees only new rows.
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject.Destroy(transform.GetChild(i).gameObject);
        }
        transform.DetachChildren();
    }

    void UpdateList()
    {
        ClearAllChild(m_pList.transform);

        // Sorts the player's saved hero list in place, ascending by nId.
        HippieManager.Instance.m_tUserData.vHeroData.Sort(delegate (SaveHeroData x, SaveHeroData y) {
            return x.nId.CompareTo(y.nId);
        });

        int nFirst = HippieManager.Instance.m_tUserData.nLv + 1;

        // At most ten rows, from nLv + 1 down to nLast + 1. Level 3 gives rows 4 down to 1, and
        // level 20 gives 21 down to 12.
        int nLast = nFirst - 10;
        if (nLast < 0)
        {
            nLast = 0;
        }


        for (int i = nFirst; i > nLast; i--)
        {
            GameObject pOneItem = GameObject.Instantiate(Resources.Load("Prefabs/UI/ZCItem1")) as GameObject;
            pOneItem.transform.SetParent(m_pList.transform, false);

            HeroData tBossData = HippieManager.Instance.m_pConfigManage.GetBossData(i);

            OneItemData tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData((int)OBJITEM.HERO, tBossData.nId, tBossData.nLv, tBossData.nClass, 0);
            tOneItemData.tHeroData = tBossData;
            // m_nId is assigned before SetOneItem because SetOneItem reads it to choose the new or
            // locked state.
            pOneItem.GetComponent<ZCItem>().m_nId = i;
            pOneItem.GetComponent<ZCItem>().SetTouchBC(OnTouchItem);
            pOneItem.GetComponent<ZCItem>().SetOneItem(tOneItemData);
        }

        // Transparent spacer images fill the list to five children, so four rows get one spacer.
        int nLeft = 5 - m_pList.transform.childCount;

        if (nLeft > 0)
        {
            for (int i = 0; i < nLeft; i++)
            {
                GameObject pImg = new GameObject();
                pImg.AddComponent<Image>();
                pImg.transform.SetParent(m_pList.transform, false);
                pImg.GetComponent<Image>().color = new Color(0, 0, 0, 0);
            }
        }
        
        m_pScroll.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        StartCoroutine(UpdateListPos());
    }

    public void OnTouchItem(GameObject pObj,OneItemData tData)
    {
        Debug.Log("ZCOnTouchItem");

        int nLv = pObj.GetComponent<ZCItem>().m_nId;

        HippieManager.Instance.m_tPrewarData.nCurLv = nLv;
        HippieManager.Instance.m_tPrewarData.tBossData = HippieManager.Instance.m_pConfigManage.GetBossData(nLv);

        int nHP = 0;
        int nCount5 = 0;
        int nCount2 = 0;

        bool bHas5 = false;
        bool bHas4 = false;
        bool bHas1 = false;
        bool bHas2 = false;

        float fRatio = 0;

        // HP counts only slots with nId above zero, but the attribute counts and the ratio include
        // every slot.
        for(int i = 0; i < HippieManager.Instance.m_tPrewarData.vHeroData.Count; i++)
        {
            if(HippieManager.Instance.m_tPrewarData.vHeroData[i].nId > 0)
            {
                nHP += HippieManager.Instance.m_tPrewarData.vHeroData[i].nHP;
            }

            if(HippieManager.Instance.m_tPrewarData.vHeroData[i].nAttribute == 2)
            {
                nCount2++;
                bHas2 = true;
            }
            else if(HippieManager.Instance.m_tPrewarData.vHeroData[i].nAttribute == 5)
            {
                bHas5 = true;
                nCount5++;
            }
            else if (HippieManager.Instance.m_tPrewarData.vHeroData[i].nAttribute == 4)
            {
                bHas4 = true;
            }
            else if (HippieManager.Instance.m_tPrewarData.vHeroData[i].nAttribute == 1)
            {
                bHas1 = true;
            }

            // Each slot adds 0.6 if its attribute matches GetKJAttribute, 1.4 if it matches
            // GetKZAttribute, and 1 otherwise.
            if(HippieManager.Instance.m_pConfigManage.GetKJAttribute(HippieManager.Instance.m_tPrewarData.tBossData.nAttribute) == HippieManager.Instance.m_tPrewarData.vHeroData[i].nAttribute)
            {
                fRatio += 0.6f; 
            }
            else if (HippieManager.Instance.m_pConfigManage.GetKZAttribute(HippieManager.Instance.m_tPrewarData.tBossData.nAttribute) == HippieManager.Instance.m_tPrewarData.vHeroData[i].nAttribute)
            {
                fRatio += 1.4f;
            }
            else
            {
                fRatio += 1;
            }
        }

        // The summed ratio is averaged over 6 and truncated. Six slots at 1 keep attack unchanged,
        // while two at 0.6 and four at 1 give 5.2, so attack 1000 becomes 866.
        HippieManager.Instance.m_tPrewarData.tBossData.nAttack = (int)(HippieManager.Instance.m_tPrewarData.tBossData.nAttack * fRatio / 6f);

        int nBossHalo = HippieManager.Instance.m_tPrewarData.tBossData.nHalon1;

        // Halo rules apply after the ratio. Halo 16 multiplies attack by one more than the number
        // of attribute-2 slots, and halo 21 does the same to current HP with attribute-5 slots.
        // Halos 20, 24, 27 and 30 double attack if any slot has attribute 5, 4, 1 or 2
        // respectively.
        if(nBossHalo == 16)
        {
            HippieManager.Instance.m_tPrewarData.tBossData.nAttack *= (nCount2 + 1);
        }
        else if (nBossHalo == 20)
        {
            if(bHas5)
            {
                HippieManager.Instance.m_tPrewarData.tBossData.nAttack *= 2;
            }
        }
        else if (nBossHalo == 21)
        {
            HippieManager.Instance.m_tPrewarData.tBossData.nCurHP *= (nCount5 + 1);
        }
        else if (nBossHalo == 24)
        {
            if(bHas4)
            {
                HippieManager.Instance.m_tPrewarData.tBossData.nAttack *= 2;
            }
        }
        else if (nBossHalo == 27)
        {
            if(bHas1)
            {
                HippieManager.Instance.m_tPrewarData.tBossData.nAttack *= 2;
            }
        }
        else if (nBossHalo == 30)
        {
            if(bHas2)
            {
                HippieManager.Instance.m_tPrewarData.tBossData.nAttack *= 2;
            }
        }

        HippieManager.Instance.m_tPrewarData.nHP = nHP;
        HippieManager.Instance.m_tPrewarData.nCurHP = nHP;

        HippieManager.Instance.OnBattle();
    }

    /// <summary>
    /// Resumes after the frame has rendered, then sets the scroll to the top a second time.
    /// </summary>
    IEnumerator UpdateListPos()
    {
        yield return new WaitForEndOfFrame();
        m_pScroll.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }
}
