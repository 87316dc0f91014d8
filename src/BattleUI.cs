/*
 * Runs the battle screen's HUD from the shared prewar data on HippieManager.Instance. Awake
 * subscribes to four dispatcher events, and OnDestroy removes the same delegates. Player and boss
 * HP bars redraw from that data, and damage to the player comes in through OnAttackLM. A boost
 * event raises attack on the matching heroes in the lineup list. When either HP reaches zero,
 * m_bEndGame latches, GetItemList rolls and grants the rewards, and the settlement is shown; after
 * that, HP redraws stop. Update drains a second, trailing bar on each side toward its main bar.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BattleUI : MonoBehaviour
{    
    /// <summary>
    /// Its children named a, b and c get three sprites: the one for GetKJAttribute of the boss
    /// attribute, the one for the boss attribute itself, and the one for GetKZAttribute of it.
    /// </summary>
    public Transform m_pSX;
    public Text m_pBXCount;
    public Text m_pTextBossName;
    public Image m_pHPP;
    public Image m_pHPB;
    public Image m_pBossSX;
    /// <summary>
    /// The _2 bars trail the main bars: Update lowers them toward the main fill, and the HP text
    /// follows them while they drain.
    /// </summary>
    public Image m_pHPP_2;
    public Image m_pHPB_2;
    public Text m_pHPP_Text;
    public Text m_pHPB_Text;
    public Transform m_pList;    
    /// <summary>
    /// Set once either HP reaches zero; both HP updates then return at once, so the settlement
    /// opens only one time.
    /// </summary>
    private bool m_bEndGame;
    /// <summary>
    /// The delegates returned by addEventListener are kept so OnDestroy can remove exactly these
    /// listeners.
    /// </summary>
    private UEventListener.EventListenerDelegate m_pEvent_HPP;
    private UEventListener.EventListenerDelegate m_pEvent_HPB;
    private UEventListener.EventListenerDelegate m_pEvent_BOOM;
    private UEventListener.EventListenerDelegate m_pEvent_Battle;
    void Awake()
    {        
        m_pEvent_HPP = ObjectEventDispatcher.dispatcher.addEventListener("UI_HP_Player", UpdateHPP);
        m_pEvent_HPB = ObjectEventDispatcher.dispatcher.addEventListener("UI_HP_Boss", UpdateHPB);
        m_pEvent_BOOM = ObjectEventDispatcher.dispatcher.addEventListener("UI_Boom", UpdateBoom);
        m_pEvent_Battle = ObjectEventDispatcher.dispatcher.addEventListener("UI_Battle", UpdateBattle);
    }

    void OnDestroy()
    {        
        ObjectEventDispatcher.dispatcher.removeEventListener("UI_HP_Player", m_pEvent_HPP);
        ObjectEventDispatcher.dispatcher.removeEventListener("UI_HP_Boss", m_pEvent_HPB);
        ObjectEventDispatcher.dispatcher.removeEventListener("UI_Boom", m_pEvent_BOOM);
        ObjectEventDispatcher.dispatcher.removeEventListener("UI_Battle", m_pEvent_Battle);
    }

    void Start()
    {
        UpdateList();
        // A null event makes UpdateHPB also load the attribute sprites and the boss name, which it
        // skips when called with an event.
        UpdateHPP(null);
        UpdateHPB(null);
    }

    private void UpdateBattle(UEvent e)
    {        
        HippieManager.Instance.m_pBoss.OnAttack();
    }

    private void UpdateBoom(UEvent e)
    {
        // After 0.2 seconds, each index i with a positive vListBoom entry boosts every lineup hero
        // whose nAttribute is i+1 by ceil(entry × 0.33 × hero attack). An entry of 1 at index 0
        // with attack 10 gives ceil(3.3) = 4 for attribute-1 heroes. Children with nId 0 or less
        // are skipped.
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval(0.2f);
        sequence.OnComplete(delegate()
        {
            for (int i = 0; i < HippieManager.Instance.m_tPrewarData.vListBoom.Count; i++)
            {
                if(HippieManager.Instance.m_tPrewarData.vListBoom[i] > 0)
                {
                    for (int j = 0; j < m_pList.childCount; j++)
                    {
                        OneItem mOneItem = m_pList.GetChild(j).GetComponent<OneItem>();
                        OneItemData tData = mOneItem.GetOneItemData();
                        if (tData.tHeroData.nId > 0)
                        {
                            if(tData.tHeroData.nAttribute == i+1)
                            {
                                int nAttack = Mathf.CeilToInt(HippieManager.Instance.m_tPrewarData.vListBoom[i] * 0.33f * tData.tHeroData.nAttack);
                                mOneItem.OnAddAttack(nAttack);                                                                
                            }
                        }
                    }
                }
            }
        });
    }

    private void UpdateHPP(UEvent e)
    {   
        if(m_bEndGame)return;

        int nCurHP = HippieManager.Instance.m_tPrewarData.nCurHP;
        int nHP = HippieManager.Instance.m_tPrewarData.nHP;

        m_pHPP_Text.text = string.Format("{0}/{1}", nCurHP, nHP);
        m_pHPP.fillAmount = nCurHP / (float)nHP;

        if(nCurHP <= 0)
        {
            m_bEndGame = true;
            HippieManager.Instance.ShowSettlement(false, GetItemList());
        }        
    }

    //普通
    public void OnAttackLM(bool bEnemy, int nAttack, int nAttribute)
    {               
        // Applies a spread of ±10% and then truncates toward zero, so 100 becomes 90 to 110, but a
        // hit of 1 can become 0 and show as a dodge. Negative values are healing and skip the
        // reductions below.
        nAttack = (int)(nAttack * Random.Range(0.9f,1.1f));
       
        if(nAttack > 0)
        {
            // Halo 10 cuts the hit by fValue percent: 100 with fValue 20 loses 20 and leaves 80.
            EffectData tData = HippieManager.Instance.m_pConfigManage.GetHaloValue(10,false);
            if(tData.fValue > 0)
            {
                int nRM = (int)(nAttack * tData.fValue / 100f);
                nAttack -= nRM;
            }

            // The integer Random.Range(0,100) yields 0 to 99 and the test is <=, so fValue 30
            // zeroes the hit on 31 of 100 rolls.
            EffectData tData2 = HippieManager.Instance.m_pConfigManage.GetHaloValue(11,false);
            // Effect 11 is a chance to avoid the hit entirely; the zero hit below shows the dodge.
            if(tData2.fValue > 0 && Random.Range(0,100) <= tData2.fValue)
            {                
                nAttack = 0;
            }                        
        }

        // The tip is chosen by sign: a negative value shows the restored amount, zero the dodge
        // text, and a positive value the loss with a minus sign.
        if(nAttack < 0)
        {
            ShowTextTips("回复" + (-nAttack).ToString(), nAttribute);
        }
        else if(nAttack == 0)
        {
            ShowTextTips("闪避", nAttribute);
        }
        else
        {
            ShowTextTips("-" + nAttack.ToString(), nAttribute);
        }

        // Subtracting a negative value heals. HP is capped at nHP but not floored at zero, and
        // UpdateHPP treats zero or less as defeat.
        HippieManager.Instance.m_tPrewarData.nCurHP -= nAttack;
        if(HippieManager.Instance.m_tPrewarData.nCurHP > HippieManager.Instance.m_tPrewarData.nHP)
        {
            HippieManager.Instance.m_tPrewarData.nCurHP = HippieManager.Instance.m_tPrewarData.nHP;
        }
        UpdateHPP(null);        
    }
            

    /// <summary>
    /// Rolls nRewardCount reward slots and grants each one to the save or user data as it is
    /// rolled; the list goes to ShowSettlement. Slot i gives the hero only when i equals nRandom (0
    /// to 99), so with the 0 to 4 from UpdateHPB, four slots have a 4 in 100 chance. Otherwise
    /// Random.Range(1,100) gives 1 to 99, and 59 of those pick gold worth 4% to 10% of level × 100:
    /// level 5 gives 20 to 50. The rest give 1 to level of a material with id 1 to 5.
    /// </summary>
    private List<OneItemData> GetItemList()
    {
        List<int> vID = HippieManager.Instance.m_pConfigManage.m_vHeroID;
        int nID = vID[Random.Range(0,vID.Count)];

        int nLv = HippieManager.Instance.m_tUserData.nLv;

        int nStar = 1;

        List<OneItemData> vData = new List<OneItemData>();

        int nRandom = UnityEngine.Random.Range(0,100);
        int nPGoldc = nLv * 100;

        for (int i = 0; i < HippieManager.Instance.m_tPrewarData.nRewardCount; i++)
        {
            if(i == nRandom)
            {
                SaveHeroData vSaveHero = HippieManager.Instance.m_SaveData.AddHeroData(nID,nLv,nStar);
                vData.Add(HippieManager.Instance.m_pConfigManage.GetOneItemData(vSaveHero));
            }
            else if(UnityEngine.Random.Range(1,100) < 60)
            {
                int nGC = (int)(nPGoldc * UnityEngine.Random.Range(0.04f,0.1f));
                HippieManager.Instance.m_tUserData.nGold += nGC;

                OneItemData tData = HippieManager.Instance.m_pConfigManage.GetOneItemData(1,1,1,1,0);
                tData.nCount = nGC;
                vData.Add(tData);
            }
            else
            {
                int nIDDJ = UnityEngine.Random.Range(1,6);                
                int nCount = UnityEngine.Random.Range(1,HippieManager.Instance.m_tUserData.nLv + 1);
                HippieManager.Instance.m_SaveData.AddMaterialCount(nIDDJ,nCount);
            
                OneItemData tData = HippieManager.Instance.m_pConfigManage.GetOneItemData(2,nIDDJ,1,1,0);
                tData.nCount = nCount;
                vData.Add(tData);
            }
        }

        return vData;
    }

    private void UpdateHPB(UEvent e)
    {        
        if(m_bEndGame)return;

        int nCurHP = HippieManager.Instance.m_tPrewarData.tBossData.nCurHP;
        int nHP = HippieManager.Instance.m_tPrewarData.tBossData.nHP;

        m_pHPB_Text.text = string.Format("{0}/{1}", nCurHP, nHP);
        m_pHPB.fillAmount = nCurHP / (float)nHP;

        // Reward slots are the lost fraction of boss HP × 4, floored: 60% left gives 1.6, so 1; a
        // dead boss gives 4.
        HippieManager.Instance.m_tPrewarData.nRewardCount = Mathf.FloorToInt((1f - m_pHPB.fillAmount) * 4);
        m_pBXCount.text = HippieManager.Instance.m_tPrewarData.nRewardCount.ToString();

        // The settlement opens before the null-event block below, so a boss at zero on the first
        // call still gets its sprites and name.
        if(nCurHP <= 0)
        {
            m_bEndGame = true;
            HippieManager.Instance.ShowSettlement(true, GetItemList());                 
        }               
        if(e == null)
        {
            int nBossSX = HippieManager.Instance.m_tPrewarData.tBossData.nAttribute;

            int nKJ = HippieManager.Instance.m_pConfigManage.GetKJAttribute(nBossSX);
            int nKZ = HippieManager.Instance.m_pConfigManage.GetKZAttribute(nBossSX);
            
            m_pSX.Find("a").GetComponent<Image>().sprite = Resources.Load(string.Format("UI/{0}",nKJ),typeof(Sprite)) as Sprite;
            m_pSX.Find("b").GetComponent<Image>().sprite = Resources.Load(string.Format("UI/{0}",nBossSX),typeof(Sprite)) as Sprite;
            m_pSX.Find("c").GetComponent<Image>().sprite = Resources.Load(string.Format("UI/{0}",nKZ),typeof(Sprite)) as Sprite;

            m_pTextBossName.text = string.Format("{0}Lv{1}",HippieManager.Instance.m_tPrewarData.tBossData.strName,HippieManager.Instance.m_tPrewarData.nCurLv);
            m_pBossSX.sprite = Resources.Load(string.Format("UI/{0}",HippieManager.Instance.m_tPrewarData.tBossData.nAttribute),typeof(Sprite)) as Sprite;
        }        
    }

    private void UpdateList()
    {        
        // Destroy is deferred to the end of the frame, so childCount stays fixed during this loop
        // and every old child is removed.
        for (int i = 0; i < m_pList.childCount; i++)
        {
            Destroy(m_pList.GetChild(i).gameObject);
        }
        
        PrewarData tData = HippieManager.Instance.m_tPrewarData;
        // Each index i also reads vCurHeroID[i], so that list needs at least as many entries as
        // vHeroData; nIndex is 1-based.
        for (int i = 0; i < tData.vHeroData.Count; i++)
        {                        
            OneItemData tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData(HippieManager.Instance.GetSaveHeroData(HippieManager.Instance.m_tUserData.vCurHeroID[i]));
            tOneItemData.nIndex = (i+1);
            GameObject mOneItem = Instantiate(Resources.Load("Prefabs/UI/OneItem") as GameObject);
            mOneItem.transform.SetParent(m_pList, false);
            mOneItem.GetComponent<OneItem>().SetOneItem(tOneItemData);
            mOneItem.GetComponent<OneItem>().setShowName(false);
            mOneItem.GetComponent<OneItem>().SetHideGG();
        }
    }
    

    void Update()
    {
        // The trailing bar falls 0.2 of full per second and is clamped to the main bar, so a drop
        // from full to half drains in 2.5 seconds. The text is computed from the trailing fill, so
        // with nHP 1000 at 0.75 it reads 750/1000.
        if(m_pHPB.fillAmount < m_pHPB_2.fillAmount)
        {
            m_pHPB_2.fillAmount -= 0.2f * Time.deltaTime;
            if(m_pHPB.fillAmount > m_pHPB_2.fillAmount)
            {
                m_pHPB_2.fillAmount = m_pHPB.fillAmount;
            }
            int nCurHP = (int)(HippieManager.Instance.m_tPrewarData.tBossData.nHP * m_pHPB_2.fillAmount);
            int nHP = HippieManager.Instance.m_tPrewarData.tBossData.nHP;
            m_pHPB_Text.text = string.Format("{0}/{1}",nCurHP,nHP);
        }

        if(m_pHPP.fillAmount < m_pHPP_2.fillAmount)
        {
            m_pHPP_2.fillAmount -= 0.2f * Time.deltaTime;
            if(m_pHPP.fillAmount > m_pHPP_2.fillAmount)
            {
                m_pHPP_2.fillAmount = m_pHPP.fillAmount;
            }
            int nCurHP = (int)(HippieManager.Instance.m_tPrewarData.nHP * m_pHPP_2.fillAmount);
            int nHP = HippieManager.Instance.m_tPrewarData.nHP;
            m_pHPP_Text.text = string.Format("{0}/{1}",nCurHP,nHP);
        }
    }

    //UI按钮
    public void OnPause()
    {        
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/close",false);
        HippieManager.Instance.OnInTheGame(1);               
    }

    /////////////////////////////UI///////////////////////
    //显示我方对敌@伤害
    public void ShowTextTips(string strData, int n5H)
    {
        // Spawns a floating text 3.5 units left of the player HP bar, tinted by Get5HColor; the
        // canvas is looked up by the name Canvas on every call.
        Transform aCanvas = GameObject.Find("Canvas").transform;

        GameObject pTipsTextPrefab = Resources.Load("Prefabs/UI/Battle/HareText2") as GameObject;

        GameObject pTipsText = Instantiate(pTipsTextPrefab);
        pTipsText.transform.SetParent(aCanvas, false);

        Vector3 pos = m_pHPP.transform.position;
        pos.x -= 3.5f;        
        pTipsText.transform.position = pos;

        pTipsText.GetComponent<Text>().text =  strData;
        pTipsText.GetComponent<Text>().color = HippieManager.Instance.m_pConfigManage.Get5HColor(n5H);
        
        // It scales to 1.1 in 0.1 seconds while a separate zero-height jump drops it 0.2 to 0.4
        // over 0.5 seconds. After 1 more second it fades for 0.6 seconds and is destroyed.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(pTipsText.transform.DOScale(new Vector3(1.1f,1.1f,1.1f),0.1f));

        pos.y += -Random.Range(0.2f,0.4f);
        pTipsText.transform.DOJump(pos, 0f, 1, 0.5f);

        sequence.AppendInterval(1.0f);            
        sequence.AppendCallback(delegate(){
            pTipsText.GetComponent<Text>().DOFade(0,0.6f).OnComplete(delegate (){
                Destroy(pTipsText);           
            });
        });
    }    
}
