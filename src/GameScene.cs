/*
 * Drives a two-stage scene built on two root transforms. OnStartGame shows the first root and
 * rebuilds the shared PrewarData on HippieManager through UpdatePrewarData, which sets up fielded
 * heroes, random enemies and halo tiers. AddNPC then spawns the player's heroes from that data,
 * and while m_bBattle is false Update refills the first root's empty Enemy group with small foes
 * whenever the m_fAddNPCTime countdown runs out. OnBattle swaps to the second root and spawns a
 * single boss. Spawned objects are named "1", "2", … by slot, which is how CheckAttack finds them,
 * and each spawn routine that goes on to spawn first empties its target group.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameScene : MonoBehaviour
{
    /// <summary>
    /// Root of the first stage; OnStartGame, AddNPC, AddMiniEnemy and Update expect children named
    /// "Enemy" and "Player" under it.
    /// </summary>
    public Transform m_pGS_1;
    /// <summary>
    /// Root of the battle stage; AddBattleEnemy places the boss under its "Enemy" child.
    /// </summary>
    public Transform m_pGS_2;
    /// <summary>
    /// True between OnBattle and the next OnStartGame; while set, Update does no small-foe
    /// spawning.
    /// </summary>
    private bool m_bBattle;
    /// <summary>
    /// Turn counter that CheckAttack turns into a slot name on either side.
    /// </summary>
    private int m_nCurAttackOrder;
    /// <summary>
    /// Seconds left before Update may spawn small foes; OnStartGame sets 0 so the first check runs
    /// on the next frame, and the spawners reset it to 2.
    /// </summary>
    float m_fAddNPCTime;
    // Start is called before the first frame update
    void Start()
    {
        // Registered here and removed in OnDestroy, so the dispatcher keeps no handler pointing at
        // a destroyed scene object.
        ObjectEventDispatcher.dispatcher.addEventListener("Battle_AttackEnd", OnBattleAttackEnd);
        HippieManager.Instance.m_pSoundManager.PlayBGM("Sound/Platform Action LOOP");
    }
    void OnDestroy()
    {
        ObjectEventDispatcher.dispatcher.removeEventListener("Battle_AttackEnd", OnBattleAttackEnd);
    }
    /// <summary>
    /// Order matters: UpdatePrewarData must rebuild vHeroData before AddNPC reads it. Destroy is
    /// deferred until after the current update, so the index loop sees a stable childCount while it
    /// clears old enemies.
    /// </summary>
    public void OnStartGame(bool bOne=false)
    {
        m_pGS_1.gameObject.SetActive(true);
        m_pGS_2.gameObject.SetActive(false);
        Transform pEnemy = m_pGS_1.transform.Find("Enemy");
        for (int i = 0; i < pEnemy.childCount; i++)
        {
            Destroy(pEnemy.GetChild(i).gameObject);
        }
        m_bBattle = false;
        m_fAddNPCTime = 0;
        UpdatePrewarData();
        AddNPC();
    }
    /// <summary>
    /// m_bBattle is raised before the boss spawns, which stops Update's small-foe countdown from
    /// then on.
    /// </summary>
    public void OnBattle()
    {
        m_pGS_2.gameObject.SetActive(true);
        m_pGS_1.gameObject.SetActive(false);
        m_bBattle = true;
        AddBattleEnemy();
    }
    private float m_fCDTime = 1.0f;
    // Update is called once per frame
    void Update()
    {
        // Example: after AddMiniEnemy sets 2 s, at 60 fps the countdown takes about 120 frames. If
        // enemies remain when it reaches zero, the timer is not reset, so the empty-group check
        // repeats every frame until the group is cleared.
        if (!m_bBattle)
        {
            m_fAddNPCTime -= Time.deltaTime;
            if (m_fAddNPCTime <= 0)
            {
                Transform pEnemy = m_pGS_1.transform.Find("Enemy");
                if (pEnemy.childCount <= 0)
                {
                    AddMiniEnemy();
                }
            }
        }
    }
    void OnBattleAttackEnd(UEvent e)
    {
        bool bStart = HippieManager.Instance.m_bStartGame;
    }
    private void LateUpdate()
    {

    }
    /// <summary>
    /// Integer division maps the counter to a slot: the player side uses (order+1)/2 and the enemy
    /// side order/2, so order 3 picks player "2" and order 4 picks enemy "2". pEnemy is the group
    /// searched. A missing or dead hero calls OnBattleAttackEnd with a null event; a live one gets
    /// OnAttack.
    /// </summary>
    void CheckAttack(Transform pEnemy, bool bEnemy)
    {
        int nT = (m_nCurAttackOrder + 1) / 2;
        if (bEnemy)
        {
            nT = m_nCurAttackOrder / 2;
        }
        Transform pHero = pEnemy.Find(string.Format("{0}", nT));
        if (pHero)
        {
            Hero pH = pHero.GetComponent<Hero>();
            if (pH.m_bDead)
            {
                OnBattleAttackEnd(null);
                return;
            }
            pH.OnAttack();
            return;
        }
        OnBattleAttackEnd(null);
    }
    /// <summary>
    /// Spawns one Hero prefab per vEnemyData entry under this object's own "Enemy" child, not under
    /// either stage root, and clears m_bStartGame. Boosted stats are written back to the shared
    /// data, so calling it twice compounds the boosts.
    /// </summary>
    void AddEnemy()
    {
        HippieManager.Instance.m_bStartGame = false;
        string strTX = "触发:";
        Transform pEnemy = transform.Find("Enemy");
        for (int i = 0; i < pEnemy.childCount; i++)
        {
            Destroy(pEnemy.GetChild(i).gameObject);
        }
        pEnemy.transform.localPosition = new Vector3(5f, 0.5f, 0f);
        PrewarData tD = HippieManager.Instance.m_tPrewarData;
        for (int i = 0; i < tD.vEnemyData.Count; i++)
        {
            GameObject pHero = Instantiate(Resources.Load(string.Format("Prefabs/Hero/Hero_{0}", tD.vEnemyData[i].nId)) as GameObject);
            pHero.transform.parent = pEnemy;
            pHero.name = (i + 1).ToString();
            // Two rows: i/2 is integer division, so slots 0 and 1 share x ≈ 1 and slots 2 and 3
            // share x ≈ 2.2. Even slots get y −0.1 and odd slots y 0.9, with a ±0.1 x jitter and z
            // rising 0.2 per slot.
            pHero.transform.localPosition = new Vector3(1f + i / 2 * 1.2f + Random.Range(-0.1f, 0.1f), -0.1f + i % 2 * 1f, 0.2f + 0.2f * i);
            pHero.tag = "Enemy";
            pHero.GetComponent<Hero>().m_bEnemy = true;

            HeroData tH = tD.vEnemyData[i];
            // Halos 7 and 8 raise attack only for heroes carrying that id in nHalon1 or nHalon2,
            // and a zero fValue skips the halo. Example: attack 100 with fValue 20 gives 120, then
            // halo 8 at 10 gives 132, because the second boost works on the already raised value.
            // The int cast truncates fractions.
            EffectData eHalo = HippieManager.Instance.m_pConfigManage.GetHaloValue(7);
            if (eHalo.fValue > 0)
            {
                if (tH.nHalon1 == eHalo.nID || tH.nHalon2 == eHalo.nID)
                {
                    tH.nAttack += (int)(tH.nAttack * eHalo.fValue / 100);
                    HippieManager.Instance.AddNews(strTX + eHalo.strDes);
                }
            }
            EffectData eHaloPS = HippieManager.Instance.m_pConfigManage.GetHaloValue(8);
            if (eHaloPS.fValue > 0)
            {
                if (tH.nHalon1 == eHaloPS.nID || tH.nHalon2 == eHaloPS.nID)
                {
                    tH.nAttack += (int)(tH.nAttack * eHaloPS.fValue / 100);
                    HippieManager.Instance.AddNews(strTX + eHaloPS.strDes);
                }
            }
            // Halos 5, 10 and 12 apply to every enemy without checking the hero's own halo ids;
            // each applied boost posts news made of strTX and the halo's strDes.
            EffectData eHaloFS = HippieManager.Instance.m_pConfigManage.GetHaloValue(5);
            if (eHaloFS.fValue > 0)
            {
                tH.nMagicDefense += (int)(tH.nMagicDefense * eHaloFS.fValue / 100);
                HippieManager.Instance.AddNews(strTX + eHaloFS.strDes);
            }
            EffectData eHaloW = HippieManager.Instance.m_pConfigManage.GetHaloValue(10);
            if (eHaloW.fValue > 0)
            {
                tH.nDefense += (int)(tH.nDefense * eHaloW.fValue / 100);
                HippieManager.Instance.AddNews(strTX + eHaloW.strDes);
            }
            EffectData eHaloSH = HippieManager.Instance.m_pConfigManage.GetHaloValue(12);
            if (eHaloSH.fValue > 0)
            {
                tH.nHP += (int)(tH.nHP * eHaloSH.fValue / 100);
                HippieManager.Instance.AddNews(strTX + eHaloSH.strDes);
                // Current HP is refilled to the raised maximum, so this boost also heals.
                tH.nCurHP = tH.nHP;
            }
            HippieManager.Instance.m_tPrewarData.vEnemyData[i] = tH;
        }
    }
    /// <summary>
    /// The loop runs once and builds the boss from tBossData. The m_fAddNPCTime reset has no effect
    /// while m_bBattle is true, because Update skips the countdown.
    /// </summary>
    void AddBattleEnemy()
    {
        m_fAddNPCTime = 2f;
        Transform pEnemy = m_pGS_2.transform.Find("Enemy");
        for (int i = 0; i < pEnemy.childCount; i++)
        {
            Destroy(pEnemy.GetChild(i).gameObject);
        }
        for (int i = 0; i < 1; i++)
        {
            HeroData tH = HippieManager.Instance.m_tPrewarData.tBossData;
            GameObject pHero = Instantiate(Resources.Load(string.Format("Prefabs/Hero/Hero_{0}", tH.nId)) as GameObject);
            pHero.transform.parent = pEnemy;
            // position is world space, so the boss sits at (0, 3.7, 0) wherever the Enemy group
            // is.
            pHero.transform.position = new Vector3(0,3.7f,0);
            pHero.tag = "Enemy";
            pHero.name = (i+1).ToString();
            // Hero2 is swapped for Boss, but Destroy is deferred, so both components exist until
            // the current update ends; the Boss is published on HippieManager.m_pBoss.
            Destroy(pHero.GetComponent<Hero2>());
            pHero.AddComponent<Boss>();
            pHero.GetComponent<Boss>().m_nHeroID = tH.nId;
            HippieManager.Instance.m_pBoss = pHero.GetComponent<Boss>();
        }
    }
    /// <summary>
    /// Returns six fixed positions in three rows of two. The rows sit at y 3.1, 2.3 and 1.5; i/2 is
    /// already integer division, so Floor changes nothing. z = y − 6 gives −2.9, −3.7 and −4.5.
    /// Even indices get positive x (1, 1.5, 0.5) and odd indices the mirror (−1, −1.5, −0.5).
    /// </summary>
    List<Vector3> GetPosList()
    {
        List<Vector3> vPosList = new List<Vector3>();
        for (int i = 0; i < 6; i++)
        {
            Vector3 v = new Vector3();
            float fpy = 3.1f - Mathf.Floor(i / 2) * 0.8f;
            if (i == 0 || i == 1)
            {
                v = new Vector3(1f + i % 2 * -2f, fpy, fpy - 6);
            }
            else if (i == 2 || i == 3)
            {
                v = new Vector3(1.5f + i % 2 * -3f, fpy, fpy - 6);
            }
            else
            {
                v = new Vector3(0.5f + i % 2 * -1f, fpy, fpy - 6);
            }
            vPosList.Add(v);
        }
        return vPosList;
    }

    /// <summary>
    /// Spawns a hero for each vHeroData slot whose id is above zero, at the matching GetPosList
    /// position, so an empty slot leaves a gap instead of shifting later heroes. vHeroData may hold
    /// at most six entries; UpdatePrewarData always fills exactly six.
    /// </summary>
    void AddNPC()
    {
        m_fAddNPCTime = 2f;
        Transform pPlayerNpc = m_pGS_1.transform.Find("Player");
        for (int i = 0; i < pPlayerNpc.childCount; i++)
        {
            Destroy(pPlayerNpc.GetChild(i).gameObject);
        }
        PrewarData tD = HippieManager.Instance.m_tPrewarData;
        List<Vector3> vPos = GetPosList();
        for (int i = 0; i < tD.vHeroData.Count; i++)
        {
            int nId = tD.vHeroData[i].nId;
            if (nId > 0)
            {
                GameObject pHero = Instantiate(Resources.Load(string.Format("Prefabs/Hero/Hero_{0}", tD.vHeroData[i].nId)) as GameObject);
                pHero.transform.parent = pPlayerNpc;
                pHero.transform.localPosition = vPos[i];
                pHero.tag = "Player";
                pHero.name = (i + 1).ToString();
                Vector3 vScale = pHero.transform.localScale;
                // Only x and y scale are forced to 1; z keeps the prefab's value.
                vScale.x = 1;
                vScale.y = 1;
                pHero.transform.localScale = vScale;
                pHero.GetComponent<Hero2>().m_bNPC = true;
                pHero.GetComponent<Hero2>().m_nHeroID = tD.vHeroData[i].nId;
                // Even slots, which GetPosList puts at positive x, get m_bCurLR true and odd slots
                // false.
                if(i % 2 == 0)
                {
                    pHero.GetComponent<Hero2>().m_bCurLR = true;
                }
                else
                {
                    pHero.GetComponent<Hero2>().m_bCurLR = false;
                }
            }
        }
    }
    /// <summary>
    /// The countdown is reset even when the method returns early. Six or more existing foes stop it
    /// here; otherwise the old foes are destroyed and a fresh wave replaces them.
    /// </summary>
    void AddMiniEnemy()
    {
        m_fAddNPCTime = 2f;
        Transform pEnemy = m_pGS_1.transform.Find("Enemy");
        if (pEnemy.childCount >= 6)
        {
            return;
        }
        for (int i = 0; i < pEnemy.childCount; i++)
        {
            Destroy(pEnemy.GetChild(i).gameObject);
        }

        int[] vNpcID = { 7, 8, 9, 10 };
        // One small foe spawns per child under the Player group, with its type drawn from vNpcID.
        int nLen = m_pGS_1.transform.Find("Player").childCount;
        for (int i = 0; i < nLen; i++)
        {
            // Random.Range with int arguments excludes the max, so each of the four ids can be
            // drawn.
            int nId = vNpcID[Random.Range(0, vNpcID.Length)];
            GameObject pHero = Instantiate(Resources.Load(string.Format("Prefabs/Hero/Hero_{0}", nId)) as GameObject);
            pHero.transform.parent = pEnemy;
            // y is random between 4 and 6 and z = y − 5. x = 5 − 10·(i%2) ± i alternates sides and
            // spreads outward: 5, −6, 7, −8 for i = 0..3. These are world positions.
            float py = Random.Range(4f, 6f);
            int nM = i % 2;
            int nT = i;
            if (nM > 0)
            {
                nT = -nT;
            }
            Vector3 v = new Vector3(5 - (nM * 10) + (nT), py, py - 5);
            pHero.transform.position = v;
            pHero.tag = "Enemy";
            pHero.name = (i + 1).ToString();
            Vector3 vScale = pHero.transform.localScale;
            vScale.x = 1;
            vScale.y = 1;
            pHero.transform.localScale = vScale;
            // Hero2 is replaced by MiniEnemy the same way the boss gets Boss.
            Destroy(pHero.GetComponent<Hero2>());
            pHero.AddComponent<MiniEnemy>();
        }
    }
    /// <summary>
    /// Mirrors AddEnemy for vHeroData under this object's own "Player" child. Slots with id 0 are
    /// skipped, x runs leftward (−1, −2.2, …), and the same boosts apply except halo 5. Results are
    /// written back, so repeated calls compound.
    /// </summary>
    void AddPlayer()
    {
        string strTX = "触发:";
        // Only whether a player is cached; nId is replaced inside the loop before it is used.
        int nId = HippieManager.Instance.GetCurPlayer() ? 1 : 0;
        Transform pPlayer = transform.Find("Player");
        for (int i = 0; i < pPlayer.childCount; i++)
        {
            Destroy(pPlayer.GetChild(i).gameObject);
        }
        PrewarData tD = HippieManager.Instance.m_tPrewarData;
        for (int i = 0; i < tD.vHeroData.Count; i++)
        {
            nId = tD.vHeroData[i].nId;
            if (nId > 0)
            {
                HeroData tH = tD.vHeroData[i];
                GameObject pHero = Instantiate(Resources.Load(string.Format("Prefabs/Hero/Hero_{0}", tD.vHeroData[i].nId)) as GameObject);
                pHero.transform.parent = pPlayer;
                pHero.transform.localPosition = new Vector3(-1f + i / 2 * -1.2f + Random.Range(-0.1f, 0.1f), -0.1f + i % 2 * 1f, 0.2f + 0.2f * i);
                pHero.tag = "Player";
                pHero.name = (i + 1).ToString();

                EffectData eHalo = HippieManager.Instance.m_pConfigManage.GetHaloValue(7);
                if (eHalo.fValue > 0)
                {
                    if (tH.nHalon1 == eHalo.nID || tH.nHalon2 == eHalo.nID)
                    {
                        tH.nAttack += (int)(tH.nAttack * eHalo.fValue / 100);
                        HippieManager.Instance.AddNews(strTX + eHalo.strDes);
                    }
                }
                EffectData eHaloPS = HippieManager.Instance.m_pConfigManage.GetHaloValue(8);
                if (eHaloPS.fValue > 0)
                {
                    if (tH.nHalon1 == eHaloPS.nID || tH.nHalon2 == eHaloPS.nID)
                    {
                        tH.nAttack += (int)(tH.nAttack * eHaloPS.fValue / 100);
                        HippieManager.Instance.AddNews(strTX + eHaloPS.strDes);
                    }
                }
                EffectData eHaloW = HippieManager.Instance.m_pConfigManage.GetHaloValue(10);
                if (eHaloW.fValue > 0)
                {
                    tH.nDefense += (int)(tH.nDefense * eHaloW.fValue / 100);
                    HippieManager.Instance.AddNews(strTX + eHaloW.strDes);
                }
                EffectData eHaloSH = HippieManager.Instance.m_pConfigManage.GetHaloValue(12);
                if (eHaloSH.fValue > 0)
                {
                    tH.nHP += (int)(tH.nHP * eHaloSH.fValue / 100);
                    HippieManager.Instance.AddNews(strTX + eHaloSH.strDes);
                    tH.nCurHP = tH.nHP;
                }
                HippieManager.Instance.m_tPrewarData.vHeroData[i] = tH;
            }
        }
    }
    /// <summary>
    /// Rebuilds the four PrewarData collections from scratch, then sets halo tiers for each side
    /// from how many heroes share a halo id. vCurHeroID must hold at least eight ids: slots 0–5 are
    /// fielded heroes, and slots 6–7 only add to halo counts.
    /// </summary>
    void UpdatePrewarData()
    {
        PrewarData tD = HippieManager.Instance.m_tPrewarData;
        tD.vEnemyGHEffect = new Dictionary<int, EffectData>();
        tD.vEnemyData = new List<HeroData>();
        tD.vHeroData = new List<HeroData>();
        tD.vHeroGHEffect = new Dictionary<int, EffectData>();
        Dictionary<int, EffectData> vE = new Dictionary<int, EffectData>();
        Dictionary<int, EffectData> vHE = new Dictionary<int, EffectData>();
        for (int i = 0; i < 6; i++)
        {
            HeroData tH = HippieManager.Instance.m_pConfigManage.GetHeroData(0, 0, 0, HippieManager.Instance.m_tUserData.vCurHeroID[i]);
            // nHalon1 is counted unconditionally and nHalon2 only when positive; a slot with id 0
            // is still appended below, so vHeroData index i stays aligned with formation slot i.
            if (tH.nId > 0)
            {
                tH.nCurHP = tH.nHP;
                tH.nDPS_A = 0;
                tH.nDPS_H = 0;
                tH.nDPS_D = 0;
                if (vE.ContainsKey(tH.nHalon1))
                {
                    EffectData v = vE[tH.nHalon1];
                    v.nCount = v.nCount + 1;
                    vE[tH.nHalon1] = v;
                }
                else
                {
                    EffectData v = new EffectData();
                    v.nID = tH.nHalon1;
                    v.nCount = v.nCount + 1;
                    vE[tH.nHalon1] = v;
                }
                if (tH.nHalon2 > 0)
                {
                    if (vE.ContainsKey(tH.nHalon2))
                    {
                        EffectData v2 = vE[tH.nHalon2];
                        v2.nCount = v2.nCount + 1;
                        vE[tH.nHalon2] = v2;
                    }
                    else
                    {
                        EffectData v2 = new EffectData();
                        v2.nID = tH.nHalon2;
                        v2.nCount = v2.nCount + 1;
                        vE[tH.nHalon2] = v2;
                    }
                }
            }
            tD.vHeroData.Add(tH);
        }
        // Slots 6 and 7 never enter vHeroData and only raise counts of halos already started by
        // slots 0–5; they cannot start a new halo.
        for (int i = 6; i < 8; i++)
        {
            HeroData tH = HippieManager.Instance.m_pConfigManage.GetHeroData(0, 0, 0, HippieManager.Instance.m_tUserData.vCurHeroID[i]);
            if (tH.nId > 0)
            {
                if (vE.ContainsKey(tH.nHalon1))
                {
                    EffectData v = vE[tH.nHalon1];
                    v.nCount = v.nCount + 1;
                    vE[tH.nHalon1] = v;
                }
                if (tH.nHalon2 > 0)
                {
                    if (vE.ContainsKey(tH.nHalon2))
                    {
                        EffectData v2 = vE[tH.nHalon2];
                        v2.nCount = v2.nCount + 1;
                        vE[tH.nHalon2] = v2;
                    }
                }
            }
        }
        foreach (KeyValuePair<int, EffectData> kp in vE)
        {
            // A halo needs at least two holders: counts 2–3 give level 1, 4–7 level 2, and 8 or
            // more level 3. Example: count 5 gives nLv 2, which reads vValue[1]. Halo ids are
            // 1-based indices into m_vCSVHaloData, and strDes is a format string that receives
            // fValue.
            if (kp.Value.nCount >= 2)
            {
                EffectData v = kp.Value;
                if (v.nCount >= 8)
                {
                    v.nLv = 3;
                }
                else if (v.nCount >= 4)
                {
                    v.nLv = 2;
                }
                else
                {
                    v.nLv = 1;
                }
                v.fValue = HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[v.nID - 1].vValue[v.nLv - 1];
                v.strName = HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[v.nID - 1].strName;
                v.strDes = string.Format(HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[v.nID - 1].strDes, v.fValue);
                tD.vHeroGHEffect.Add(kp.Key, v);
            }
        }
        // User levels 1–3 give that many enemies; level 0 or 4 and above give 4.
        int nLen = 4;
        if (HippieManager.Instance.m_tUserData.nLv > 0 && HippieManager.Instance.m_tUserData.nLv < 4)
        {
            nLen = HippieManager.Instance.m_tUserData.nLv;
        }
        for (int i = 0; i < nLen; i++)
        {
            // Ids run 1–65 because the int max is exclusive. Star level is nLv/10 + 1, so level 25
            // gives 3.
            int nId = Random.Range(1, 66);
            int nAllLv = HippieManager.Instance.m_tUserData.nLv;
            int nStarLv = nAllLv / 10 + 1;
            HeroData tH = HippieManager.Instance.m_pConfigManage.GetHeroData(nId, nAllLv, nStarLv);
            if (tH.nId > 0)
            {
                tH.nCurHP = tH.nHP;
                tH.nDPS_A = 0;
                tH.nDPS_H = 0;
                tH.nDPS_D = 0;
                if (vHE.ContainsKey(tH.nHalon1))
                {
                    EffectData v = vHE[tH.nHalon1];
                    v.nCount = v.nCount + 1;
                    vHE[tH.nHalon1] = v;
                }
                else
                {
                    EffectData v = new EffectData();
                    v.nID = tH.nHalon1;
                    v.nCount = v.nCount + 1;
                    vHE[tH.nHalon1] = v;
                }
                if (tH.nHalon2 > 0)
                {
                    if (vHE.ContainsKey(tH.nHalon2))
                    {
                        EffectData v2 = vHE[tH.nHalon2];
                        v2.nCount = v2.nCount + 1;
                        vHE[tH.nHalon2] = v2;
                    }
                    else
                    {
                        EffectData v2 = new EffectData();
                        v2.nID = tH.nHalon2;
                        v2.nCount = v2.nCount + 1;
                        vHE[tH.nHalon2] = v2;
                    }
                }
            }
            // Appended even when GetHeroData returns id 0, so vEnemyData always ends with nLen
            // entries.
            tD.vEnemyData.Add(tH);
        }

        foreach (KeyValuePair<int, EffectData> kp in vHE)
        {
            if (kp.Value.nCount >= 2)
            {
                EffectData v = kp.Value;
                if (v.nCount >= 8)
                {
                    v.nLv = 3;
                }
                else if (v.nCount >= 4)
                {
                    v.nLv = 2;
                }
                else
                {
                    v.nLv = 1;
                }
                v.fValue = HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[v.nID - 1].vValue[v.nLv - 1];
                v.strName = HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[v.nID - 1].strName;
                v.strDes = string.Format(HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[v.nID - 1].strDes, v.fValue);
                tD.vEnemyGHEffect.Add(kp.Key, v);
            }
        }
        HippieManager.Instance.m_tPrewarData = tD;

        // Only fielded heroes are boosted here, with halos 7, 8, 10 and 12 and no news posted;
        // enemy stats are left unboosted.
        for (int i = 0; i < tD.vHeroData.Count; i++)
        {
            int nId = tD.vHeroData[i].nId;
            if (nId > 0)
            {
                HeroData tH = tD.vHeroData[i];

                EffectData eHalo = HippieManager.Instance.m_pConfigManage.GetHaloValue(7);
                if (eHalo.fValue > 0)
                {
                    if (tH.nHalon1 == eHalo.nID || tH.nHalon2 == eHalo.nID)
                    {
                        tH.nAttack += (int)(tH.nAttack * eHalo.fValue / 100);
                    }
                }
                EffectData eHaloPS = HippieManager.Instance.m_pConfigManage.GetHaloValue(8);
                if (eHaloPS.fValue > 0)
                {
                    if (tH.nHalon1 == eHaloPS.nID || tH.nHalon2 == eHaloPS.nID)
                    {
                        tH.nAttack += (int)(tH.nAttack * eHaloPS.fValue / 100);
                    }
                }
                EffectData eHaloW = HippieManager.Instance.m_pConfigManage.GetHaloValue(10);
                if (eHaloW.fValue > 0)
                {
                    tH.nDefense += (int)(tH.nDefense * eHaloW.fValue / 100);
                }
                EffectData eHaloSH = HippieManager.Instance.m_pConfigManage.GetHaloValue(12);
                if (eHaloSH.fValue > 0)
                {
                    tH.nHP += (int)(tH.nHP * eHaloSH.fValue / 100);
                    tH.nCurHP = tH.nHP;
                }
                tD.vHeroData[i] = tH;
            }
        }
        HippieManager.Instance.m_tPrewarData = tD;
    }
}
