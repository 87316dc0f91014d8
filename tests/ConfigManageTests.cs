/*
 * Checks Config helpers against known values: the order in which attributes counter each other,
 * halo lookup per side, rebuilding a saved hero from its uid with its random factors, and the
 * class and halo of stage bosses.
 */
using System.Collections.Generic;
using Xunit;

public class ConfigManageTests : GameTest
{
    [Fact]
    public void AttributeCycleRunsOneTwoFiveThreeFour()
    {
        int[] vCycle = { 1, 2, 5, 3, 4 };
        for (int i = 0; i < 5; i++)
        {
            // The index wraps with % 5, so at i = 4 the next attribute is vCycle[0] = 1, which
            // means 4 counters 1. GetKZAttribute gives the next attribute in the cycle and
            // GetKJAttribute the previous one.
            int nNext = vCycle[(i + 1) % 5];
            Assert.Equal(nNext, Config.GetKZAttribute(vCycle[i]));
            Assert.Equal(vCycle[i], Config.GetKJAttribute(nNext));
        }
    }

    [Fact]
    public void HaloValueIsFoundOnlyOnItsOwnSide()
    {
        EffectData t = new EffectData { nID = 7, nCount = 2, nLv = 1, fValue = 10 };
        M.m_tPrewarData.vHeroGHEffect = new Dictionary<int, EffectData> { { 7, t } };
        M.m_tPrewarData.vEnemyGHEffect = new Dictionary<int, EffectData>();

        // Halo 7 is found only on the hero side. The enemy side, and an id that is not present
        // such as 8, give an fValue of 0 rather than failing.
        Assert.Equal(10, Config.GetHaloValue(7).fValue);
        Assert.Equal(0, Config.GetHaloValue(7, true).fValue);
        Assert.Equal(0, Config.GetHaloValue(8).fValue);
    }

    [Fact]
    public void SavedHeroIsReadByUid()
    {
        SaveHeroData tSave = M.m_SaveData.AddHeroData(30, 5, 2);
        HeroData tBase = Config.GetHeroData(30, 5, 2);

        HeroData t = Config.GetHeroData(0, 0, 0, tSave.nUid);
        Assert.Equal((30, 5, 2, tSave.nUid), (t.nId, t.nLv, t.nClass, t.nUid));
        // The saved factors fRan1 and fRan2 scale the base HP and attack; the 0.05 margin allows
        // for the stats being whole numbers.
        Assert.InRange(t.nHP / (float)tBase.nHP, tSave.fRan1 - 0.05f, tSave.fRan1 + 0.05f);
        Assert.InRange(t.nAttack / (float)tBase.nAttack, tSave.fRan2 - 0.05f, tSave.fRan2 + 0.05f);
        Assert.True(Config.GetHeroData(30, 6, 2).nHP > tBase.nHP);
        Assert.True(Config.GetHeroData(30, 5, 3).nAttack > tBase.nAttack);

        // An unknown uid, and an item of main type 3 with id 0, both give an empty hero with nId
        // 0.
        Assert.Equal(0, Config.GetHeroData(0, 0, 0, 999).nId);
        Assert.Equal(0, Config.GetOneItemData(3, 0, 0, 0).tHeroData.nId);
    }

    [Fact]
    public void StageBossClassStaysWithinOneToSeven()
    {
        // The boss class is 1 at stage 1 and 2 at stage 11, and stays at 7 for high stages such as
        // 500. Stage 21 brings back stage 1's boss id, with a halo between 15 and 34 and full HP.
        Assert.Equal(1, Config.GetBossData(1).nClass);
        Assert.Equal(2, Config.GetBossData(11).nClass);
        Assert.Equal(7, Config.GetBossData(500).nClass);
        HeroData tBoss = Config.GetBossData(21);
        Assert.Equal(Config.GetBossData(1).nId, tBoss.nId);
        Assert.InRange(tBoss.nHalon1, 15, 34);
        Assert.Equal(tBoss.nHP, tBoss.nCurHP);
    }
}
