/*
 * Shows the six-slot battle lineup and the halo bonuses it turns on. UpdateList rebuilds both
 * lists from the saved lineup in vCurHeroID. Each slot becomes an OneItem, and the halo ids of the
 * heroes present are counted into at most five halo badges, each with a level chosen from its
 * count. Tapping a slot stores its 1-based position in m_nIndex and opens the hero chooser. The
 * chosen hero's uid is written into that slot and saved, and then the lists are rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FormationUI : MonoBehaviour
{
    public Transform m_pSXList;
    public Transform m_pHeroList1;
    /// <summary>
    /// 1-based slot index of the last tapped lineup entry. OnTouchItem sets it and OnTouchItem2
    /// reads it, so the first must run before the second.
    /// </summary>
    private int m_nIndex = 0;

    // Use this for initialization
    void Start () {
        UpdateList(null);
    }
    
    // Update is called once per frame
    void Update () {
		
	}

    private void UpdateList(UEvent e)
    {
        ClearAllChild(m_pSXList);
        ClearAllChild(m_pHeroList1);

        //英雄属性统计
        Dictionary<int, int> yxData = new Dictionary<int, int>();
        Dictionary<int, int> tfData = new Dictionary<int, int>();

        // Assumes vCurHeroID holds at least six entries. Every slot gets an item even when it is
        // empty, but only slots whose hero has nId above zero add to the halo count.
        for(int i = 0; i < 6; i++)
        {
            SaveHeroData tSaveHeroData = HippieManager.Instance.GetSaveHeroData(HippieManager.Instance.m_tUserData.vCurHeroID[i]);
            OneItemData tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData(tSaveHeroData);
            // Stored 1-based so OnTouchItem can hand it back and OnTouchItem2 can index vCurHeroID
            // with m_nIndex - 1.
            tOneItemData.nIndex = i + 1;

            GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/OneItem") as GameObject);
            obj.transform.SetParent(m_pHeroList1.transform, false);
            obj.GetComponent<OneItem>().SetOneItem(tOneItemData);
            obj.GetComponent<OneItem>().SetTouchBC(OnTouchItem);

            if(tOneItemData.tHeroData.nId > 0)
            {
                obj.GetComponent<OneItem>().SetShowHalon();

                if (tfData.ContainsKey(tOneItemData.tHeroData.nAttribute))
                    tfData[tOneItemData.tHeroData.nAttribute]++;
                else
                    tfData[tOneItemData.tHeroData.nAttribute] = 1;

                // Every placed hero counts once for nHalon1, and nHalon2 counts only when it is
                // positive, so one hero can add to two halo counts.
                if (yxData.ContainsKey(tOneItemData.tHeroData.nHalon1))
                    yxData[tOneItemData.tHeroData.nHalon1]++;
                else
                    yxData[tOneItemData.tHeroData.nHalon1] = 1;

                if (tOneItemData.tHeroData.nHalon2 > 0)
                {
                    if (yxData.ContainsKey(tOneItemData.tHeroData.nHalon2))
                        yxData[tOneItemData.tHeroData.nHalon2]++;
                    else
                        yxData[tOneItemData.tHeroData.nHalon2] = 1;
                }
            }
        }

        // Rebuilt in ascending halo id order so the badges below appear from the lowest id up.
        yxData = yxData.OrderBy(p => p.Key).ToDictionary(p => p.Key, o => o.Value);

        int index = 0;
        foreach (var item in yxData)
        {
            index++;
            // Caps the display at five badges. When there are more distinct halos, those with the
            // highest ids are not shown.
            if(index > 5)
            {
                break;
            }
            GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/C1") as GameObject);
            obj.transform.SetParent(m_pSXList.transform, false);
            // Halo ids are 1-based, hence item.Key - 1 into m_vStrGH and m_vCSVHaloData.
            obj.transform.Find("Icon").Find("Text").GetComponent<Text>().text = HippieManager.Instance.m_pConfigManage.m_vStrGH[item.Key - 1];
            obj.transform.Find("Count").GetComponent<Text>().text = "x" + item.Value.ToString();
            EffectData tEffectData = new EffectData();
            tEffectData.nID = item.Key;
            tEffectData.nCount = item.Value;

            // Count to level: 8 or more gives 3, 4 to 7 gives 2, and 2 or 3 gives 1. A lone hero
            // leaves nLv unassigned and the halo inactive. For example, a count of 5 gives level
            // 2.
            if (tEffectData.nCount >= 8)
            {
                tEffectData.nLv = 3;
            }
            else if (tEffectData.nCount >= 4)
            {
                tEffectData.nLv = 2;
            }
            else if (tEffectData.nCount >= 2)
            {
                tEffectData.nLv = 1;
            }

            if (tEffectData.nLv > 0)
            {
                // The level is 1-based, so vValue[nLv - 1] picks the bonus for that tier, which is
                // then formatted into the halo's description.
                tEffectData.fValue = HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[tEffectData.nID - 1].vValue[tEffectData.nLv - 1];
                tEffectData.strName = HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[tEffectData.nID - 1].strName;
                tEffectData.strDes = string.Format(HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[tEffectData.nID - 1].strDes, tEffectData.fValue);
            }
            obj.GetComponent<Halo>().SetEffectData(tEffectData);
        }
    }

    public void OnTouchItem(GameObject pObj, OneItemData tData)
    {
        m_nIndex = tData.nIndex;
        // Passes the slot's current hero id to the chooser, with OnTouchItem2 as the callback that
        // receives the pick.
        HippieManager.Instance.OnChoiceHeroList(OnTouchItem2, tData.tHeroData.nId);
    }

    public void OnTouchItem2(GameObject pObj, OneItemData tData)
    {
        // Saving right away persists the lineup change before the lists are rebuilt from the
        // updated data.
        HippieManager.Instance.m_tUserData.vCurHeroID[m_nIndex - 1] = tData.tHeroData.nUid;
        HippieManager.Instance.m_SaveData.SaveJson();
        UpdateList(null);
    }


    public void ClearAllChild(Transform transform)
    {
        if(transform == null)
        {
            return;
        }

        // Destroy only takes effect at the end of the frame, so childCount stays constant during
        // the loop. DetachChildren then empties the container at once, so items added in the same
        // frame are not mixed with the ones being removed.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        transform.DetachChildren();
    }
}
