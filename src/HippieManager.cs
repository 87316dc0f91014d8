/*
 * Central game singleton: InitGame builds the config, save, sound and ad helpers, loads user data,
 * then calls OnInTheGame. OnInTheGame shows the loading screen and, in its callback, builds the
 * main UI and starts GameScene. Screens are prefabs loaded from Resources under the "Canvas"
 * object: "BaseUI" holds one full screen (main or battle) and is cleared before each swap, while
 * "UI" holds popups. m_tUserData feeds the gold and offline-income logic. m_bShowOffLine pauses
 * gold drops, offline checks and MiniEnemy updates while the offline popup is up.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework.Event;
using DG.Tweening;
using System.Collections.Generic;

public class HippieManager : MonoBehaviour
{
    //坐标缩放
    public float m_fPosScale = 0;
    //屏幕差值
    public Vector2 m_vSizeDifference = Vector2.zero;
    //创建一个世界公用的玩家位置
    private Transform m_pCurPlayer;
    //---------------------------------------
    public SoundManager m_pSoundManager;
    public SaveData m_SaveData;
    public ConfigManage m_pConfigManage;
    //---------------------------------------
    public GameObject m_pRockerTool; //战斗摇杆
    /// <summary>
    /// Loaded from SaveData.ReadJson in InitGame; read here for nGold, nLv, nProfitTime, nNextUid
    /// and vHeroData.
    /// </summary>
    public UserData m_tUserData;
    public bool m_bStartGame = false; //角色是否入场
    /// <summary>
    /// Set true by ShowOffLine; while true, CheckGold and AddGoldByEnemy return at once and
    /// MiniEnemy.Update does nothing.
    /// </summary>
    public bool m_bShowOffLine = false; //是否显示离线挂机界面
    //---------------------------------------
    public PrewarData m_tPrewarData; //选了几个英雄做上阵
    //---------------------------------------
    public List<string> m_vNews;
    public Boss m_pBoss;
    /// <summary>
    /// Assigned by ShowBattleUI; the first AddNL overload reads its "HeroList", so the battle
    /// screen must already be built.
    /// </summary>
    public BattleUI m_pBattleUI; //挑战界面
    //------------------------------------------------------------
    public void InitGame()
    {
        //      对象存储
        m_tPrewarData = new PrewarData();
        //      主角入场
        m_bStartGame = false;
        //--------------初始化公共主数据------
        m_pConfigManage = new ConfigManage();
        // Config must be initialised before its GetNetTime runs as a coroutine on this object;
        // InitGame does not wait for the coroutine, and CheckGold later reads time through
        // m_pConfigManage.GetTime.
        m_pConfigManage.Init();

        m_SaveData = new SaveData();

        m_pSoundManager = new SoundManager();
        m_pSoundManager.Init();

        //首先获得网络时间
        StartCoroutine(m_pConfigManage.GetNetTime());
        //-------------广告系统初始化---------
        m_pVideoAd = new VideoAd();
        m_pVideoAd.InitAdNative();
        //---------------------------------根据GameData.cs---------------------------------

        m_tUserData = m_SaveData.ReadJson();
        // Called last so the main UI and GameScene start with the save data already loaded.
        OnInTheGame();
    }

    /// <summary>
    /// Looks up "CanvasLoading" by name on every call; OnInTheGame and OnBattle do their scene
    /// setup inside pBC, which is handed to Loading.ShowLoading.
    /// </summary>
    public void ShowLoading(bool bShow, UEventListener.LoadingBC pBC = null)
    {
        GameObject pLoading = GameObject.Find("CanvasLoading");
        if (bShow)
        {
            pLoading.GetComponent<Loading>().ShowLoading(pBC);
        }
        else
        {
            pLoading.GetComponent<Loading>().HideLoading();
        }
    }

    // 显示复活界面。
    public void OnShowResurrection()
    {
        Transform pUI = GameObject.Find("Canvas").transform.Find("UI");
        GameObject pResurrectionObj = Instantiate(Resources.Load("Prefabs/UI/Resurrection")) as GameObject;
        pResurrectionObj.transform.SetParent(pUI, false);
    }

    public static HippieManager _instance;
    /// <summary>
    /// Lazy lookup: the first access searches the scene with FindObjectOfType and caches the result
    /// in _instance; later accesses reuse it.
    /// </summary>
    public static HippieManager Instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = FindObjectOfType(typeof(HippieManager)) as HippieManager;
            }

            return _instance;
        }
    }

    public void ShowTextTips(string strData)
    {
        ShowTextTips(strData, 0);
    }

    //nType=0 普通的白色
    public void ShowTextTips(string strData, int nType)
    {
        Transform pUI = GameObject.Find("Canvas").transform;
        GameObject pTipsTextPrefab = (GameObject)Resources.Load("Prefabs/UI/TipsText");
        GameObject pTipsText = Instantiate(pTipsTextPrefab);
        pTipsText.transform.SetParent(pUI, false);
        pTipsText.transform.position = pUI.position;

        Text pText = pTipsText.transform.Find("Text").GetComponent<Text>();
        pText.text = strData;
        // nType 0 gives pale yellow and 1 gives green; any other value keeps the prefab's own text
        // colour.
        if (nType == 0)
        {
            pText.color = new Color(255 / 255f, 255 / 255f, 160 / 255f, 1);
        }
        else if (nType == 1)
        {
            pText.color = new Color(0 / 255f, 255 / 255f, 0 / 255f, 1);
        }

        //调整大小
        pText.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 100);

        // Timeline: scale to 1.1 over 0.1 s, hold 1.5 s, then fade for 0.6 s and destroy, about
        // 2.2 s in total.
        Sequence pSequence = DOTween.Sequence();
        pSequence.Append(pText.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f));
        // This rise of 60 units is a separate tween, not part of the sequence, so it runs
        // alongside the scale-up.
        pText.transform.DOLocalMoveY((pText.transform.localPosition.y + 60), 0.5f);
        pSequence.AppendInterval(1.5f);
        pSequence.AppendCallback(delegate
        {
            pText.GetComponent<Text>().DOFade(0, 0.6f).OnComplete(
            delegate
            {
                GameObject.Destroy(pTipsText);
            });
        });

        // Every tip shown here is also recorded in the news list.
        AddNews(strData);
    }

    void LateUpdate()
    {
        //更新主角
        UpdatePlayer();
    }


    //进入游戏
    public void OnInTheGame(int nID = 1)
    {
        // The main UI and scene start only inside the loading callback, and the loading screen is
        // hidden afterwards.
        ShowLoading(true, delegate
        {
            GameObject pGameScene = GameObject.Find("GameScene");
            ShowMainUI();
            pGameScene.GetComponent<GameScene>().OnStartGame(true);

            ShowLoading(false);
        });
    }

    public void ShowMainUI()
    {
        Transform pUI = GameObject.Find("Canvas").transform.Find("BaseUI");
        // Destroy is deferred to the end of the frame, so childCount stays the same during this
        // loop and each child is visited once.
        for (int i = 0; i < pUI.childCount; i++)
        {
            GameObject.Destroy(pUI.GetChild(i).gameObject);
        }
        GameObject pMainUIObj = Instantiate(Resources.Load("Prefabs/UI/MainUI")) as GameObject;
        pMainUIObj.transform.SetParent(pUI, false);
        // The name matters: AddGoldByEnemy finds the coin target through the path
        // "BaseUI/MainUI/Money".
        pMainUIObj.name = "MainUI";
    }

    public void ShowBattleUI()
    {
        Transform pUI = GameObject.Find("Canvas").transform.Find("BaseUI");
        for (int i = 0; i < pUI.childCount; i++)
        {
            GameObject.Destroy(pUI.GetChild(i).gameObject);
        }
        GameObject pBattleUIObj = Instantiate(Resources.Load("Prefabs/UI/BattleUI")) as GameObject;
        pBattleUIObj.transform.SetParent(pUI, false);
        // Cached for AddNL, which reads the battle screen's hero slots.
        m_pBattleUI = pBattleUIObj.transform.GetComponent<BattleUI>();
    }

    public VideoAd m_pVideoAd;
    //Android广告回调--------------
    public void OnADCallback(string str1)
    {
    }
    //属性加点相关
    public int GetEffectLv(int nID)
    {
        return 0;
    }

    public int GetEffectValue(int nID)
    {
        return 0;
    }

    public Transform GetCurPlayer()
    {
        if (m_pCurPlayer == null)
        {
            UpdatePlayer();
        }
        return m_pCurPlayer;
    }

    public void UpdatePlayer()
    {
        m_pCurPlayer = null;
    }

    /// <summary>
    /// Increments before returning, so a stored 5 becomes 6 and 6 is returned; the new value is not
    /// saved here.
    /// </summary>
    public int GetNextUid()
    {
        m_tUserData.nNextUid++;
        return m_tUserData.nNextUid;
    }

    public void OnCongratulations(List<OneItemData> tList)
    {
        // Clears the popup layer first so this popup is the only one showing.
        RemoveMiniUI();
        Transform pUI = GameObject.Find("Canvas").transform.Find("UI");
        GameObject pCongratulationsObj = Instantiate(Resources.Load("Prefabs/UI/Congratulations")) as GameObject;
        pCongratulationsObj.transform.SetParent(pUI, false);
        pCongratulationsObj.GetComponent<Congratulations>().UpdateList(tList);
    }

    public void OnChoiceHeroList(UEventListener.OneItemTouchDelegate pOneItemTouchDelegate, int nChoiceHeroID)
    {
        RemoveMiniUI();
        Transform pUI = GameObject.Find("Canvas").transform.Find("UI");
        GameObject pChoiceHeroListObj = Instantiate(Resources.Load("Prefabs/UI/ChoiceHeroList")) as GameObject;
        pChoiceHeroListObj.transform.SetParent(pUI, false);
        pChoiceHeroListObj.GetComponent<ChoiceHeroList>().SetOneItemTouchDelegate(pOneItemTouchDelegate, nChoiceHeroID);
    }

    private void RemoveMiniUI()
    {
        Transform pUI = GameObject.Find("Canvas").transform.Find("UI");
        for (int i = 0; i < pUI.childCount; i++)
        {
            GameObject.Destroy(pUI.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Linear search by nUid that stops at the first match; when nothing matches, a newly
    /// constructed SaveHeroData is returned instead of null.
    /// </summary>
    public SaveHeroData GetSaveHeroData(int nUid)
    {
        SaveHeroData data = new SaveHeroData();
        for (int i = 0; i < Instance.m_tUserData.vHeroData.Count; i++)
        {
            if (Instance.m_tUserData.vHeroData[i].nUid == nUid)
            {
                data = Instance.m_tUserData.vHeroData[i];
                break;
            }
        }
        return data;
    }

    public void AddNews(string strData)
    {
        m_vNews.Add(strData);
        // Keeps at most 100 entries: the 101st add drops the oldest one at index 0.
        if (m_vNews.Count > 100)
        {
            m_vNews.RemoveAt(0);
        }
        // Raises "UI_News" with this manager as sender so listeners can refresh the news display.
        ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("UI_News"), this);
    }

    //bWin==true 胜利
    public void ShowSettlement(bool bWin, List<OneItemData> tList)
    {
        Transform pUI = GameObject.Find("Canvas").transform.Find("UI");
        GameObject pSettlementObj = Instantiate(Resources.Load("Prefabs/UI/Settlement")) as GameObject;
        pSettlementObj.transform.SetParent(pUI, false);
        pSettlementObj.GetComponent<Settlement>().UpdateList(tList, bWin);
    }

    //显示英雄提示信息
    public void ShowTips(OneItemData oneItemData)
    {
        Transform pUI = GameObject.Find("Canvas").transform.Find("UI");
        GameObject pHeroTipsObj = Instantiate(Resources.Load("Prefabs/UI/HeroTips")) as GameObject;
        pHeroTipsObj.transform.SetParent(pUI, false);
        pHeroTipsObj.GetComponent<HeroTips>().SetItemData(oneItemData);
    }

    //显示高级英雄招募界面
    public void OnAdvancedHeroList(OneItemData oneItemData)
    {
        Transform pUI = GameObject.Find("Canvas").transform.Find("UI");
        GameObject pAdvancedHeroListObj = Instantiate(Resources.Load("Prefabs/UI/AdvancedHeroList")) as GameObject;
        pAdvancedHeroListObj.transform.SetParent(pUI, false);
        pAdvancedHeroListObj.GetComponent<AdvancedHeroList>().SetItemData(oneItemData);
    }

    //显示离线挂机提示
    public void ShowOffLine(int nGold)
    {
        // Set before the popup is built, so enemy updates and gold drops pause immediately; the
        // popup is named "OffLine" so it can be found by name.
        m_bShowOffLine = true;
        Transform pUI = GameObject.Find("Canvas").transform.Find("UI");
        GameObject pOffLineObj = Instantiate(Resources.Load("Prefabs/UI/OffLine")) as GameObject;
        pOffLineObj.transform.SetParent(pUI, false);
        pOffLineObj.transform.name = "OffLine";
        pOffLineObj.GetComponent<OffLine>().UpdateData(nGold);
    }




    public void OnBattle()
    {
        ShowLoading(true, delegate
        {
            GameObject pGameScene = GameObject.Find("GameScene");
            ShowBattleUI();
            pGameScene.GetComponent<GameScene>().OnBattle();

            ShowLoading(false);
        });
    }

    public void AddGoldByEnemy(Vector3 pos)
    {
        if (Instance.m_bShowOffLine)//离线挂机提示在界面显示的时候不加金币
        {
            return;
        }
        Transform pUI = GameObject.Find("Canvas").transform.Find("BaseUI");
        // The integer Range excludes its upper bound, so each kill spawns 2 to 4 coins.
        int nGold = UnityEngine.Random.Range(2, 5);
        Transform pTarget = GameObject.Find("Canvas").transform.Find("BaseUI").Find("MainUI").Find("Money");
        for (int i = 0; i < nGold; i++)
        {
            GameObject pPrefab = Instantiate(Resources.Load("Prefabs/UI/DropGold")) as GameObject;
            pPrefab.transform.SetParent(pUI, false);
            pPrefab.transform.position = pos;
            // Coins start at the enemy's world position and fly to the Money icon; this only plays
            // the visual and adds no gold to m_tUserData.
            pPrefab.GetComponent<DropGold>().m_posEnd = pTarget.transform.position;
        }
    }

    public void CheckGold()
    {
        if (Instance.m_bShowOffLine)//离线挂机提示在界面显示的时候不加金币
        {
            return;
        }
        //更新离线挂机
        long now_time = Instance.m_pConfigManage.GetTime(true);
        // Idle seconds since the last payout, capped at 3600; zero or negative idle time pays
        // nothing.
        long nIdleTime = now_time - m_tUserData.nProfitTime;
        if (nIdleTime > 3600)
        {//1小时内有效
            nIdleTime = 3600;
        }

        if (nIdleTime > 0)
        {
            int nGold = 0;
            // Example with nLv 3: 300 idle seconds adds 900 gold at once; 5000 idle seconds is
            // capped to 3600, and 10800 is offered through the offline popup instead.
            if (nIdleTime > 600)
            {//超过10分钟一次性领取
                nGold = (int)nIdleTime * m_tUserData.nLv;
                ShowOffLine(nGold);
            }
            else
            {
                // The cast applies to nIdleTime before the multiply, which is safe because the
                // value has already been capped at 3600.
                nGold = (int)nIdleTime * m_tUserData.nLv;
                m_tUserData.nGold += nGold;
                // Only the direct-payout path resets nProfitTime and saves; the popup path leaves
                // both unchanged here.
                m_tUserData.nProfitTime = now_time;
                Instance.m_SaveData.SaveJson();
            }
        }
    }


    public void AddNL(int nEID, Vector3 pos)
    {
        Transform pUI = GameObject.Find("Canvas").transform.Find("BaseUI");
        Transform pHeroList = m_pBattleUI.transform.Find("HeroList");
        // Each hero slot whose attribute equals nEID gets its own orb, so two matching slots
        // produce two orbs.
        for (int i = 0; i < pHeroList.childCount; i++)
        {
            Transform pTarget = pHeroList.GetChild(i);
            if (pTarget.GetComponent<OneItem>().GetOneItemData().tHeroData.nAttribute == nEID)
            {//属性相同吸收
                GameObject pPrefab = Resources.Load(string.Format("Prefabs/NL/NL_{0}", nEID)) as GameObject;
                GameObject pNL = Instantiate(pPrefab);
                pNL.transform.SetParent(pUI, false);
                pNL.transform.position = pos;
                pNL.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                pNL.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);
                Sequence pSequence = DOTween.Sequence();

                // The slot position is read once at spawn, so the jump goes to where the slot was,
                // not to where it later moves.
                Vector3 targetPos = pTarget.position;
                // A random delay of 0–0.2 s staggers orbs spawned in the same frame; the jump
                // itself takes 0.3 s.
                pSequence.AppendInterval(UnityEngine.Random.Range(0, 0.2f));

                pSequence.Append(pNL.transform.DOJump(targetPos, 1f, 1, 0.3f));
                pSequence.OnComplete(
                delegate
                {
                    Destroy(pNL);
                });
            }
        }
    }

    /// <summary>
    /// Flies a single orb from bePos to endpos instead of searching hero slots; the random delay is
    /// shorter, 0–0.1 s.
    /// </summary>
    public void AddNL(int nEID, Vector3 bePos, Vector3 endpos, TweenCallback tweenCallback)
    {
        Transform pUI = GameObject.Find("Canvas").transform.Find("BaseUI");

        GameObject pPrefab = Resources.Load(string.Format("Prefabs/NL/NL_{0}", nEID)) as GameObject;

        GameObject pNL = Instantiate(pPrefab);

        pNL.transform.SetParent(pUI, false);
        pNL.transform.position = bePos;

        pNL.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        pNL.transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f);

        Sequence pSequence = DOTween.Sequence();

        pSequence.AppendInterval(UnityEngine.Random.Range(0, 0.1f));

        pSequence.Append(pNL.transform.DOJump(endpos, 1f, 1, 0.3f));
        // The caller's callback runs after the jump lands and before the orb is destroyed.
        pSequence.AppendCallback(tweenCallback);
        pSequence.OnComplete(
        delegate
        {
            Destroy(pNL);
        });
    }
}
