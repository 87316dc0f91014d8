/*
 * Loads the hero, halo and stage boss tables from Resources once in Init and turns their rows into
 * runtime data. That data covers hero stats scaled by level, class and saved random factors,
 * bosses that cycle through the table by stage, item display entries, the attribute counter cycle
 * and display colours. Init must run before GetHeroData, GetBossData or the id lists are used,
 * because they read the row caches it fills. Hero and halo lookups also read the HippieManager
 * singleton's saved heroes and current prewar data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 配置表：英雄、光环、关卡Boss，以及由它们算出的数据
/// </summary>
public class ConfigManage
{
    /// <summary>
    /// Indexed by attribute minus one: attributes run from 1 to 5, so GetOneItemData reads
    /// m_vStr5H[nId - 1].
    /// </summary>
    public string[] m_vStr5H = { "火", "风", "岩", "潮", "灵" };
    public string[] m_vStrClass = { "普通", "优秀", "精良", "稀有", "史诗", "传说", "神话" };
    /// <summary>
    /// Filled in Init in the same order as m_vCSVHaloData, so index i of each list describes the
    /// same halo.
    /// </summary>
    public List<string> m_vStrGH = new List<string>();
    public List<CSVHaloData> m_vCSVHaloData = new List<CSVHaloData>();
    /// <summary>
    /// Keeps Hero table row order; a repeated id appears here twice, while m_vHeroRow keeps only
    /// the later row.
    /// </summary>
    public List<int> m_vHeroID = new List<int>();
    /// <summary>
    /// Stays null until Init runs, and its order matches m_vBossRow.
    /// </summary>
    public int[] m_vBossID;

    private Dictionary<int, string[]> m_vHeroRow = new Dictionary<int, string[]>();
    private List<string[]> m_vBossRow = new List<string[]>();
    //属性克制：1克2，2克5，5克3，3克4，4克1
    private int[] m_vKZ = { 0, 2, 5, 4, 1, 3 };

    public void Init()
    {
        foreach (string[] v in ReadCSV("Config/Hero"))
        {
            // A later row with the same id overwrites the earlier one; a non-numeric id makes
            // int.Parse throw and stops Init.
            m_vHeroRow[int.Parse(v[0])] = v;
            m_vHeroID.Add(int.Parse(v[0]));
        }
        foreach (string[] v in ReadCSV("Config/Halo"))
        {
            CSVHaloData tHalo = new CSVHaloData();
            tHalo.nId = int.Parse(v[0]);
            tHalo.strName = v[1];
            tHalo.strDes = v[2];
            // Columns 3 to 5 become vValue, so a halo row needs at least six fields or this line
            // throws.
            tHalo.vValue = new float[] { float.Parse(v[3]), float.Parse(v[4]), float.Parse(v[5]) };
            m_vCSVHaloData.Add(tHalo);
            m_vStrGH.Add(tHalo.strName);
        }
        m_vBossRow = ReadCSV("Config/Boss");
        // Built from the same list, so m_vBossID[i] is the id column of the row GetBossData uses
        // for stage i + 1 in the first cycle.
        m_vBossID = m_vBossRow.ConvertAll(v => int.Parse(v[0])).ToArray();
    }

    private List<string[]> ReadCSV(string strPath)
    {
        List<string[]> vRows = new List<string[]>();
        // Resources.Load returns null for a missing asset, which makes this line throw; lines are
        // split on '\n' only, and the Trim below removes a trailing '\r' from CRLF files.
        string[] vLines = Resources.Load<TextAsset>(strPath).text.Split('\n');
        //第一行是列名
        for (int i = 1; i < vLines.Length; i++)
        {
            if (vLines[i].Trim().Length > 0)
            {
                // Fields are split on every comma with no quote handling, and only the line's ends
                // are trimmed, not each field.
                vRows.Add(vLines[i].Trim().Split(','));
            }
        }
        return vRows;
    }

    //没有时间服务器，用本机时间
    public IEnumerator GetNetTime()
    {
        yield break;
    }

    public long GetTime(bool bNet = false)
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// 有uid时取存档英雄（给了等级则取该等级），找不到或id为0时返回空英雄
    /// </summary>
    public HeroData GetHeroData(int nId, int nLv, int nClass, int nUid = 0)
    {
        float fRan1 = 1;
        float fRan2 = 1;
        if (nUid > 0)
        {
            SaveHeroData tSave = HippieManager.Instance.GetSaveHeroData(nUid);
            // A record whose uid differs from the one asked for means the save has no such hero,
            // so an empty HeroData (id 0) is returned.
            if (tSave.nUid != nUid)
            {
                return new HeroData();
            }
            nId = tSave.nId;
            // A positive nLv overrides the saved level; the id, class and both random factors
            // always come from the save.
            nLv = nLv > 0 ? nLv : tSave.nLv;
            nClass = tSave.nClass;
            fRan1 = tSave.fRan1;
            fRan2 = tSave.fRan2;
        }
        if (!m_vHeroRow.ContainsKey(nId))
        {
            return new HeroData();
        }
        string[] v = m_vHeroRow[nId];
        //每级成长10%，每阶成长30%
        float fGrow = (1 + (nLv - 1) * 0.1f) * (1 + (nClass - 1) * 0.3f);
        HeroData tHeroData = new HeroData();
        tHeroData.nId = nId;
        tHeroData.nUid = nUid;
        tHeroData.strName = v[1];
        tHeroData.nLv = nLv;
        tHeroData.nClass = nClass;
        tHeroData.nAttribute = int.Parse(v[2]);
        tHeroData.nAttackType = int.Parse(v[3]);
        tHeroData.nHalon1 = int.Parse(v[4]);
        tHeroData.nHalon2 = int.Parse(v[5]);
        // Only HP and attack take the saved random factors; the two defences scale by growth
        // alone.
        tHeroData.nHP = (int)(int.Parse(v[6]) * fGrow * fRan1);
        tHeroData.nCurHP = tHeroData.nHP;
        tHeroData.nAttack = (int)(int.Parse(v[7]) * fGrow * fRan2);
        tHeroData.nDefense = (int)(int.Parse(v[8]) * fGrow);
        tHeroData.nMagicDefense = (int)(int.Parse(v[9]) * fGrow);
        return tHeroData;
    }

    /// <summary>
    /// 关卡Boss：表格循环使用，等级即关卡，每10关升一阶，最高7阶，天赋放在nHalon1
    /// </summary>
    public HeroData GetBossData(int nStage)
    {
        // Rows are reused in a cycle: with 10 rows, stage 13 reads row 2. The stage must be 1 or
        // more, and the table must not be empty.
        string[] v = m_vBossRow[(nStage - 1) % m_vBossRow.Count];
        // Stages 1 to 10 give class 1, stages 11 to 20 give class 2, and stage 61 onwards stays at
        // class 7.
        int nClass = Math.Min(7, (nStage - 1) / 10 + 1);
        // The level equals the stage and no uid is passed, so both random factors stay 1; an id
        // missing from the hero table yields an empty HeroData that the lines below still modify.
        HeroData tBoss = GetHeroData(int.Parse(v[1]), nStage, nClass);
        tBoss.nHalon1 = int.Parse(v[2]);
        // Doubled after growth: stage 13 at class 2 has fGrow (1 + 1.2) * 1.3 = 2.86, so base HP
        // 100 becomes 286 and then 572.
        tBoss.nHP *= 2;
        tBoss.nCurHP = tBoss.nHP;
        return tBoss;
    }

    //nType 1金币 2素材 3英雄
    public OneItemData GetOneItemData(int nType, int nId, int nLv, int nClass, int nUid = 0)
    {
        OneItemData tData = new OneItemData();
        tData.nMainType = nType;
        if (nType == 1)
        {
            tData.strName = "金币";
            tData.strIcon = "UI/Gold";
        }
        else if (nType == 2)
        {
            // nId must be 1 to 5, or the array index throws.
            tData.strName = m_vStr5H[nId - 1] + "素材";
            tData.strIcon = string.Format("UI/M{0}", nId);
        }
        else
        {
            tData.tHeroData = GetHeroData(nId, nLv, nClass, nUid);
            tData.strName = tData.tHeroData.strName;
            tData.strIcon = string.Format("Icon/Hero_{0}", tData.tHeroData.nId);
            // nSubType is 1 when the hero resolved and 0 when GetHeroData returned the empty hero.
            tData.nSubType = tData.tHeroData.nId > 0 ? 1 : 0;
        }
        return tData;
    }

    public OneItemData GetOneItemData(SaveHeroData tSaveHeroData)
    {
        return GetOneItemData((int)OBJITEM.HERO, tSaveHeroData.nId, tSaveHeroData.nLv, tSaveHeroData.nClass, tSaveHeroData.nUid);
    }

    //已激活的光环，没有则fValue为0
    public EffectData GetHaloValue(int nID, bool bEnemy = false)
    {
        PrewarData tD = HippieManager.Instance.m_tPrewarData;
        // bEnemy chooses which side's dictionary is read; either may be null, which the check
        // below treats as no halo.
        Dictionary<int, EffectData> vEffect = bEnemy ? tD.vEnemyGHEffect : tD.vHeroGHEffect;
        if (vEffect != null && vEffect.ContainsKey(nID))
        {
            return vEffect[nID];
        }
        // The default EffectData has nID 0 and fValue 0.
        return new EffectData();
    }

    //克制nAttribute的属性
    public int GetKJAttribute(int nAttribute)
    {
        // Finds the attribute whose entry in m_vKZ is nAttribute. For 1, m_vKZ[4] is 1, so it
        // returns 4 (4 counters 1). An unknown value gives -1, and 0 maps to the placeholder 0.
        return Array.IndexOf(m_vKZ, nAttribute);
    }

    //被nAttribute克制的属性
    public int GetKZAttribute(int nAttribute)
    {
        // Reads straight from the cycle, for example 1 gives 2; any value outside 0 to 5 throws.
        return m_vKZ[nAttribute];
    }

    public Color Get5HColor(int nAttribute)
    {
        Color[] v = { Color.white, new Color(1, 0.3f, 0.2f), new Color(0.3f, 1, 0.4f), new Color(0.8f, 0.6f, 0.2f), new Color(0.2f, 0.6f, 1), new Color(0.8f, 0.4f, 1) };
        // Values outside the table fall back to white at index 0.
        return v[nAttribute >= 0 && nAttribute < v.Length ? nAttribute : 0];
    }

    //0为空位，7阶以上沿用最高色
    public Color GetClassColor(int nClass)
    {
        Color[] v = { new Color(0.5f, 0.5f, 0.5f), Color.white, new Color(0.3f, 1, 0.3f), new Color(0.3f, 0.6f, 1), new Color(0.7f, 0.3f, 1), new Color(1, 0.6f, 0.1f), new Color(1, 0.2f, 0.2f), new Color(1, 0.85f, 0.2f) };
        // Math.Clamp makes class 9 use the index 7 colour and a negative class use grey.
        return v[Math.Clamp(nClass, 0, v.Length - 1)];
    }

    public int GetTaskGold(int nId)
    {
        // Scales linearly with the id: task 3 gives 3000.
        return nId * 1000;
    }
}
