/*
 * Plain data types: the save file (UserData with SaveHeroData), the runtime hero stats built by
 * ConfigManage.GetHeroData, halo effects, item display entries and the per-battle PrewarData. Only
 * the save types are marked Serializable.
 */
using System;
using System.Collections.Generic;

//存档数据
[Serializable]
public class UserData
{
    public string strUId;
    public bool bNew;
    public int nNextUid;
    public int nLv;
    public int nGold;
    public int nWinningStreak;
    public List<int> vTask;             //0未完成，1完成，2已经领取
    public long nADTime;
    public long nProfitTime;            //上次领取挂机收益的时间
    public int nADCount;
    public List<SaveHeroData> vHeroData;
    public List<SaveHeroData> vBossData;
    public List<int> vCurHeroID;        //出战英雄uid，0为空位
    public List<int> vMaterialCount;    //五种属性素材
}

[Serializable]
public struct SaveHeroData
{
    /// <summary>
    /// GetHeroData treats a record whose nUid differs from the requested uid as not found.
    /// </summary>
    public int nUid;
    public int nId;
    public int nLv;
    public int nClass;
    public float fRan1;                 //血量系数
    public float fRan2;                 //攻击系数
}

/// <summary>
/// HeroData is a struct, so a copy taken from a list must be written back for a change to stick;
/// GetBossData edits its own returned copy.
/// </summary>
public struct HeroData
{
    public int nId;
    public int nUid;
    public string strName;
    public int nLv;
    public int nClass;
    public int nAttribute;
    public int nAttackType;
    public int nHalon1;
    public int nHalon2;
    /// <summary>
    /// nHP is the maximum; GetHeroData and GetBossData set nCurHP equal to it on creation.
    /// </summary>
    public int nHP;
    public int nCurHP;
    public int nAttack;
    public int nDefense;
    public int nMagicDefense;
    public int nDPS_A;                  //输出
    public int nDPS_D;                  //承伤
    public int nDPS_H;                  //治疗
}

//光环效果
public struct EffectData
{
    public int nID;
    public int nCount;
    public int nLv;
    /// <summary>
    /// Zero when the halo is not active, which is what GetHaloValue returns for a missing id.
    /// </summary>
    public float fValue;
    public string strName;
    public string strDes;
}

public struct OneItemData
{
    public int nMainType;               //1金币 2素材 3英雄
    /// <summary>
    /// For heroes this is 1 when the hero was found and 0 for the empty hero.
    /// </summary>
    public int nSubType;
    public int nCount;
    public int nIndex;
    public string strName;
    public string strIcon;
    public HeroData tHeroData;
}

//出战数据
public class PrewarData
{
    public List<HeroData> vHeroData;
    public List<HeroData> vEnemyData;
    public Dictionary<int, EffectData> vHeroGHEffect;
    public Dictionary<int, EffectData> vEnemyGHEffect;
    public HeroData tBossData;
    public int nCurLv;
    public int nHP;
    public int nCurHP;
    public int nRewardCount;
    /// <summary>
    /// Five entries indexed by attribute minus one; GameController replaces the whole list on each
    /// click.
    /// </summary>
    public List<int> vListBoom = new List<int>();      //每种属性消除的数量
}

public class CSVHaloData
{
    public int nId;
    public string strName;
    public string strDes;
    /// <summary>
    /// Holds columns 3 to 5 of the halo table row, always three values.
    /// </summary>
    public float[] vValue;
}

[Serializable]
public class StringData
{
}

[Serializable]
public class WeaponData
{
}

public enum ACTION_STATE
{
    A1,
    S1,
}

public enum HEROGH
{
    HALO_WATER = 1,
    HALO_ZF = 3,
    HALO_SL = 4,
    HALO_DT = 6,
    HALO_DA = 13,
}

public enum OBJITEM
{
    /// <summary>
    /// Matches nType 3 (hero) in ConfigManage.GetOneItemData.
    /// </summary>
    HERO = 3,
}

public enum EVENT_KEY
{
    UI_UpdateGold,
    UI_DPS,
}
