/*
 * Detail panel for one hero. It shows the hero's stats beside the next level's, its attribute
 * relations, its halo texts, and the material gained by decomposing or spent on a level-up.
 * SetItemData fills everything and must run before any button handler, since they all read
 * m_tOneItemData. OnFJ turns a hero that is not in the lineup into material, OnJJ hands
 * advancement to the manager, and OnSJ spends material to raise the level and redraws in place. A
 * "UI_UpdateHero" listener reloads the hero by uid so the panel follows changes made elsewhere.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeroTips : MonoBehaviour {
    public Transform m_pOneItem;
    private OneItemData m_tOneItemData;

    public Text m_pNameText;
    public Transform m_pHA;
    public Transform m_pSX;
    public Text m_pDes;

    public Transform m_pBtnFJ;
    public Transform m_pBtnSJ;

    /// <summary>
    /// Kept so OnDestroy removes the same listener that Start added.
    /// </summary>
    UEventListener.EventListenerDelegate m_pUpdateHero;

	// Use this for initialization
	void Start () {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/open");
        m_pUpdateHero = ObjectEventDispatcher.dispatcher.addEventListener("UI_UpdateHero", UpdateHero);
	}

    private void OnDestroy()
    {
        ObjectEventDispatcher.dispatcher.removeEventListener("UI_UpdateHero", m_pUpdateHero);
    }

    public void SetItemData(OneItemData oneItemData)
    {
        m_tOneItemData = oneItemData;
        m_pOneItem.GetComponent<OneItem>().SetOneItem(m_tOneItemData);
        m_pNameText.text = m_tOneItemData.strName;


        int nAttribute = m_tOneItemData.tHeroData.nAttribute;
        // kj and kz are the two related attributes shown on either side of the hero's own
        // attribute. Attribute ids are 1-based into m_vStr5H.
        int kj = HippieManager.Instance.m_pConfigManage.GetKJAttribute(nAttribute);
        int kz = HippieManager.Instance.m_pConfigManage.GetKZAttribute(nAttribute);
        // Icons load from Resources by id, so attribute 3 loads "UI/3". Slot a shows kj, slot b
        // the hero's own attribute and slot c kz.
        m_pSX.Find("a").GetComponent<Image>().sprite = Resources.Load(string.Format("UI/{0}", kj) , typeof(Sprite)) as Sprite;
        m_pSX.Find("b").GetComponent<Image>().sprite = Resources.Load(string.Format("UI/{0}", nAttribute), typeof(Sprite)) as Sprite;
        m_pSX.Find("c").GetComponent<Image>().sprite = Resources.Load(string.Format("UI/{0}", kz), typeof(Sprite)) as Sprite;

        // Next-level preview: the same hero id, class and uid requested at nLv + 1, whose values
        // fill the Next column.
        HeroData tHeroData = HippieManager.Instance.m_pConfigManage.GetHeroData(m_tOneItemData.tHeroData.nId, m_tOneItemData.tHeroData.nLv + 1, m_tOneItemData.tHeroData.nClass, m_tOneItemData.tHeroData.nUid);

        SetSXValue(m_pHA.Find("LV"), "等级", m_tOneItemData.tHeroData.nLv, tHeroData.nLv);
        SetSXValue(m_pHA.Find("HP"), "血量", m_tOneItemData.tHeroData.nHP, tHeroData.nHP);
        SetSXValue(m_pHA.Find("Attack"), "攻击", m_tOneItemData.tHeroData.nAttack, tHeroData.nAttack);

        int id = m_tOneItemData.tHeroData.nAttribute;
        // Decomposing yields twice the level in the material whose id equals the hero's attribute,
        // so a level 4 hero shows +8.
        int upgrade = m_tOneItemData.tHeroData.nLv * 2;
        OneItemData tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData(2, id, 1, 1, 0);
        tOneItemData.nCount = upgrade;
        m_pBtnFJ.Find("MIcon").GetComponent<Image>().sprite = Resources.Load(tOneItemData.strIcon, typeof(Sprite)) as Sprite;
        m_pBtnFJ.Find("MIcon").Find("Text").GetComponent<Text>().text = "+" + tOneItemData.nCount.ToString();

        // A level-up costs ten times the level in the same material, so level 4 shows -40. Both
        // buttons therefore reuse the one material icon.
        int material = m_tOneItemData.tHeroData.nLv * 10;
        m_pBtnSJ.Find("MIcon").GetComponent<Image>().sprite = Resources.Load(tOneItemData.strIcon, typeof(Sprite)) as Sprite;
        m_pBtnSJ.Find("MIcon").Find("Text").GetComponent<Text>().text = "-" + material.ToString();

        // In this template {1} takes the kz attribute name and {2} the kj name, matching the order
        // of the Format arguments below.
        string strDes = "<color=grey>{0}</color>属性输出，克<color=green>{1}</color>惧<color=red>{2}</color>。\n";
        strDes += "<color=grey>{3}</color>:出战英雄<color=grey>{4}</color>数量达到(<color=green>2/4/6</color>)时，触发{5}\n";

        CSVHaloData tCSVHaloData = HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[m_tOneItemData.tHeroData.nHalon1 - 1];
        // The halo text receives its three tier values joined into a single "(a/b/c)" argument,
        // such as "(5/10/20)", rather than one value.
        string str = string.Format(tCSVHaloData.strDes, "(" + tCSVHaloData.vValue[0].ToString() + "/" + tCSVHaloData.vValue[1].ToString() + "/" + tCSVHaloData.vValue[2].ToString() + ")");
        strDes = string.Format(strDes
            , HippieManager.Instance.m_pConfigManage.m_vStr5H[nAttribute - 1]
            , HippieManager.Instance.m_pConfigManage.m_vStr5H[kz - 1]
            , HippieManager.Instance.m_pConfigManage.m_vStr5H[kj - 1]
            , tCSVHaloData.strName
            , tCSVHaloData.strName
            , str);

        // The first Format has already replaced {0} to {5}, so the second Format only fills the
        // placeholders of the appended line.
        if (m_tOneItemData.tHeroData.nHalon2 > 0)
        {
            CSVHaloData tCSVHaloData2 = HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[m_tOneItemData.tHeroData.nHalon2 - 1];
            string str2 = string.Format(tCSVHaloData2.strDes, "(" + tCSVHaloData2.vValue[0].ToString() + "/" + tCSVHaloData2.vValue[1].ToString() + "/" + tCSVHaloData2.vValue[2].ToString() + ")");
            strDes += "<color=grey>{0}</color>:出战英雄<color=grey>{1}</color>数量达到(<color=green>2/4/6</color>)时，触发{2}\n";
            strDes = string.Format(strDes,
                tCSVHaloData2.strName,
                tCSVHaloData2.strName,
                str2);
        }

        m_pDes.text = strDes;
    }

    private void SetSXValue(Transform p, string strName, int nV1, int nV2)
    {
        p.Find("Tips").GetComponent<Text>().text = strName;
        p.Find("Cur").GetComponent<Text>().text = nV1.ToString();
        p.Find("Next").GetComponent<Text>().text = nV2.ToString();
    }

    // Update is called once per frame
    void Update () {
		
	}

    private void UpdateHero(UEvent e)
    {
        // Reloaded by uid. The panel is redrawn only when the result has a uid above zero.
        m_tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData((int)OBJITEM.HERO, 0, 0, 0, m_tOneItemData.tHeroData.nUid);
        if (m_tOneItemData.tHeroData.nUid > 0)
        {
            SetItemData(m_tOneItemData);
        }
    }

    public void OnClose()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/close");
        Destroy(gameObject);
    }

    public void OnFJ()
    {
        // A hero whose uid is in the lineup cannot be decomposed.
        for(int i = 0; i < HippieManager.Instance.m_tUserData.vCurHeroID.Count; i++)
        {
            if (m_tOneItemData.tHeroData.nUid == HippieManager.Instance.m_tUserData.vCurHeroID[i])
            {
                HippieManager.Instance.ShowTextTips("不能分解出战英雄!");
                return;
            }
        }

        OneItemData tOneItemData;
        List<OneItemData> vOneItemData = new List<OneItemData>();
        int id = m_tOneItemData.tHeroData.nAttribute;
        int upgrade = m_tOneItemData.tHeroData.nLv * 2;
        // The material is credited before the hero is removed. Saving and the "UI_UpdateHero"
        // broadcast let the hero list rebuild before this panel closes.
        HippieManager.Instance.m_SaveData.AddMaterialCount(id, upgrade);
        tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData(2, id, 1, 1, 0);
        tOneItemData.nCount = upgrade;
        vOneItemData.Add(tOneItemData);

        HippieManager.Instance.m_SaveData.UnAddHeroData(m_tOneItemData.tHeroData.nUid);
        HippieManager.Instance.OnCongratulations(vOneItemData);
        HippieManager.Instance.m_SaveData.SaveJson();

        UEvent tEvent = new UEvent("UI_UpdateHero", null);
        ObjectEventDispatcher.dispatcher.dispatchEvent(tEvent , this);
        
        OnClose();
    }

    public void OnJJ()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click");
        // Advancing needs level (class + 1) * 5, so class 2 needs level 15. Class 7 or above is
        // refused before the level is checked.
        int nLv = (m_tOneItemData.tHeroData.nClass + 1) * 5;
        if (m_tOneItemData.tHeroData.nClass >= 7)
        {
            HippieManager.Instance.ShowTextTips("阶级已满！");
            return;
        }

        if (m_tOneItemData.tHeroData.nLv < nLv)
        {
            HippieManager.Instance.ShowTextTips(string.Format("需要等级达到{0}级！", nLv));
            return;
        }

        HippieManager.Instance.OnAdvancedHeroList(m_tOneItemData);
        OnClose();
    }

    public void OnSJ()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click");
        int id = m_tOneItemData.tHeroData.nAttribute;
        int material = m_tOneItemData.tHeroData.nLv * 10;
        // The level cap is the user's level rounded up to the next multiple of ten: user level 23
        // gives 30, and user level 30 gives 40. A hero at or above the cap is refused.
        int nLv = (HippieManager.Instance.m_tUserData.nLv / 10 + 1) * 10;
        // Attribute ids are 1-based, hence id - 1 into vMaterialCount.
        if (HippieManager.Instance.m_tUserData.vMaterialCount[id - 1] < material)
        {
            HippieManager.Instance.ShowTextTips("素材不够！");
            return;
        }

        if (m_tOneItemData.tHeroData.nLv >= nLv)
        {
            // The message shows the hero's level divided by ten plus one, so a level 30 hero shows
            // 4.
            HippieManager.Instance.ShowTextTips(string.Format("需要关卡等级达到{0}级！", m_tOneItemData.tHeroData.nLv / 10 + 1));
            return;
        }

        for (int i = 0; i < HippieManager.Instance.m_tUserData.vHeroData.Count; i++)
        {
            if (HippieManager.Instance.m_tUserData.vHeroData[i].nUid == m_tOneItemData.tHeroData.nUid)
            {
                // The entry is read, incremented and written back, so the list holds the new level
                // whether SaveHeroData is a value type or a reference type.
                SaveHeroData tSaveHeroData = HippieManager.Instance.m_tUserData.vHeroData[i];
                tSaveHeroData.nLv++;
                HippieManager.Instance.m_tUserData.vHeroData[i] = tSaveHeroData;

                // Material is deducted and saved only after the matching hero is found. The panel
                // then reloads that hero by uid so it shows the new level and costs.
                HippieManager.Instance.m_SaveData.UnAddMaterialCount(id, material);
                HippieManager.Instance.m_SaveData.SaveJson();

                m_tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData((int)OBJITEM.HERO, 0, 0, 0, tSaveHeroData.nUid);
                SetItemData(m_tOneItemData);
                HippieManager.Instance.ShowTextTips("升级成功！");
                break;
            }
        }
    }
}
