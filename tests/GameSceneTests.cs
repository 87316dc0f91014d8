/*
 * Checks how halos shared by lineup heroes are counted and tiered, and that their percentage
 * raises reach each hero's battle stats once a lineup is loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GameSceneTests : GameTest
{
    /// <summary>
    /// Raises each stat by a percentage and truncates the increase. For example, an attack of 55
    /// raised by 10 gains (int)5.5 = 5 and becomes 60.
    /// </summary>
    private static HeroData Raised(HeroData t, int nAttack, int nDefense, int nHP)
    {
        t.nAttack += (int)(t.nAttack * nAttack / 100f);
        t.nDefense += (int)(t.nDefense * nDefense / 100f);
        t.nHP += (int)(t.nHP * nHP / 100f);
        return t;
    }

    private static void AssertStats(HeroData tExpected, HeroData t)
    {
        Assert.Equal((tExpected.nAttack, tExpected.nDefense, tExpected.nHP), (t.nAttack, t.nDefense, t.nHP));
    }

    [Fact]
    public void StarterLineupSharesAttackAndHPHalos()
    {
        Host.Run(1);
        Dictionary<int, EffectData> vEffect = M.m_tPrewarData.vHeroGHEffect;
        // The starter lineup shares halos 7 and 12. Halo 7 has two holders, which gives tier 1 and
        // 10 percent.
        Assert.Equal(new[] { 7, 12 }, new SortedSet<int>(vEffect.Keys));
        Assert.Equal((2, 1, 10f), (vEffect[7].nCount, vEffect[7].nLv, vEffect[7].fValue));
        Assert.Equal("光环英雄攻击提升10%", vEffect[7].strDes);

        List<HeroData> vHero = M.m_tPrewarData.vHeroData;
        // Starter 1 gains 10 percent HP only, and starter 2 gains 10 percent attack and HP.
        AssertStats(Raised(Config.GetHeroData(0, 0, 0, 1), 0, 0, 10), vHero[0]);
        AssertStats(Raised(Config.GetHeroData(0, 0, 0, 2), 10, 0, 10), vHero[1]);
        Assert.Equal(vHero[1].nHP, vHero[1].nCurHP);
    }

    [Fact]
    public void FourSharersGiveTheSecondTier()
    {
        Host.Run(1);
        // Four of these heroes share halo 8, which gives tier 2 and 15 percent, and three share
        // halo 13, which stays at tier 1.
        int[] vID = { 8, 22, 36, 50, 10, 38 };
        for (int i = 0; i < 6; i++)
        {
            M.m_tUserData.vCurHeroID[i] = M.m_SaveData.AddHeroData(vID[i], 1).nUid;
        }
        // OnInTheGame rebuilds the lineup from the new vCurHeroID, so the halos and stats are
        // counted again.
        M.OnInTheGame();
        Host.Run(1);

        Dictionary<int, EffectData> vEffect = M.m_tPrewarData.vHeroGHEffect;
        Assert.Equal((4, 2, 15f), (vEffect[8].nCount, vEffect[8].nLv, vEffect[8].fValue));
        Assert.Equal((3, 1), (vEffect[13].nCount, vEffect[13].nLv));
        Assert.Equal(5f, vEffect[10].fValue);
        List<HeroData> vHero = M.m_tPrewarData.vHeroData;
        AssertStats(Raised(Config.GetHeroData(0, 0, 0, M.m_tUserData.vCurHeroID[0]), 15, 5, 0), vHero[0]);
        AssertStats(Raised(Config.GetHeroData(0, 0, 0, M.m_tUserData.vCurHeroID[5]), 0, 5, 0), vHero[5]);
        Assert.Equal(6, Scene.Find("GameScene/UI/Player").childCount);
    }
}
