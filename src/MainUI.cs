/*
 * Main screen that switches between panels hosted under m_pMiniUI and animates the gold counter.
 * Each tab button plays a click, removes the current panel and creates its own prefab in the same
 * container. The ZC panel opens on start, while the news list opens over the canvas instead. Gold
 * is rechecked through the manager on start and again whenever the app regains focus.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainUI : MonoBehaviour {
    public Transform m_pMiniUI;
    public Text m_pGoldText;
    public Text m_pWinning;
    public Text m_pGKText;
    UEventListener.EventListenerDelegate m_pEvent_Gold;

    // Use this for initialization
    void Start () {
        // The delegate is kept so OnDestroy can unregister the same listener.
        m_pEvent_Gold = ObjectEventDispatcher.dispatcher.addEventListener("UI_UpdateGold", OnUpdateGold);
        OnUpdateGold(null);
        OnZK();
        // Both labels are driven by the user's nLv, and the income shown per second equals that
        // level.
        m_pWinning.text = string.Format("当前收益：{0}/S", HippieManager.Instance.m_tUserData.nLv);
        m_pGKText.text = string.Format("联盟等级：{0}", HippieManager.Instance.m_tUserData.nLv);
        HippieManager.Instance.CheckGold();
    }

    private void OnDestroy()
    {
        ObjectEventDispatcher.dispatcher.removeEventListener("UI_UpdateGold", m_pEvent_Gold);
    }

    // Update is called once per frame
    void Update () {
        // The label itself holds the displayed value. It must already contain an integer when the
        // first frame runs, since only this method writes it. Each frame it moves a deltaTime * 10
        // share of the gap toward nGold. For example, going from 100 toward 200 at deltaTime
        // 0.016, it shows 116.
        int nOldGold = int.Parse(m_pGoldText.text);
        if (nOldGold > HippieManager.Instance.m_tUserData.nGold)
        {
            int gold = Mathf.FloorToInt(Mathf.Lerp(nOldGold, HippieManager.Instance.m_tUserData.nGold, Time.deltaTime * 10));
            // When the step rounds to no change, moving by one keeps the counter from stalling
            // short of the target.
            if (gold == nOldGold)
            {
                gold--;
            }
            m_pGoldText.text = gold.ToString();
        }
        else if (nOldGold < HippieManager.Instance.m_tUserData.nGold)
        {
            int gold = Mathf.FloorToInt(Mathf.Lerp(nOldGold, HippieManager.Instance.m_tUserData.nGold, Time.deltaTime * 10));
            if (gold == nOldGold)
            {
                gold++;
            }
            m_pGoldText.text = gold.ToString();
        }
    }

    private void OnUpdateGold(UEvent e)
    {
    }

    public void OnRW()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click");
        RemoveMiniUI();
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/UI/Task") as GameObject);
        go.transform.SetParent(m_pMiniUI, false);
    }

    public void OnZX()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click");
        // Destroy takes effect only at the end of the frame, so the old panel stays until then
        // while the new one is added next to it.
        RemoveMiniUI();
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/UI/Formation") as GameObject);
        go.transform.SetParent(m_pMiniUI, false);
    }

    public void OnZK()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click");
        RemoveMiniUI();
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/UI/ZC") as GameObject);
        go.transform.SetParent(m_pMiniUI, false);
    }

    public void OnHero()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click");
        RemoveMiniUI();
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/UI/Hero") as GameObject);
        go.transform.SetParent(m_pMiniUI, false);
    }

    public void OnShop()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click");
        RemoveMiniUI();
        GameObject go = GameObject.Instantiate(Resources.Load("Prefabs/UI/Shop") as GameObject);
        go.transform.SetParent(m_pMiniUI, false);
    }

    public void OnNewsList()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click");
        // Parented under Canvas/UI rather than m_pMiniUI, so it opens on top without closing the
        // current panel.
        GameObject go = Resources.Load("Prefabs/UI/NewsList") as GameObject;
        Transform parent = GameObject.Find("Canvas").transform.Find("UI");
        GameObject uiPanel = GameObject.Instantiate(go);
        uiPanel.transform.SetParent(parent, false);
    }

    private void RemoveMiniUI()
    {
        for (int i = 0; i < m_pMiniUI.childCount; i++)
        {
            Destroy(m_pMiniUI.GetChild(i).gameObject);
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Debug.Log("回到游戏");
            HippieManager.Instance.CheckGold();
        }
        else
        {
            Debug.Log("切出游戏");
        }
    }
}
