/*
 * Drives the hero tab and its pop-ups: the sorted list, the details window, level-up, dismantling,
 * advancing and the formation screen. Each button's reply is read as the newest entry in
 * M.m_vNews. Every change is checked both in memory and in the save read back with ReadJson, which
 * shows that each action also saves.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HeroTests : GameTest
{
    private const string LIST = "Canvas/BaseUI/MainUI/MiniUI/Hero(Clone)/Scroll/List";
    private const string TIPS = "Canvas/UI/HeroTips(Clone)";

    public HeroTests()
    {
        Host.Run(1);
    }

    private static string LastNews
    {
        get { return M.m_vNews.Last(); }
    }

    private static SaveHeroData Saved(int nUid)
    {
        // A uid of 0 from this helper means no saved hero has that uid.
        return M.m_SaveData.ReadJson().vHeroData.FirstOrDefault(h => h.nUid == nUid);
    }

    // Opens the hero tab and the details of the hero at that place in its list.
    private static void OpenTips(int nIndex)
    {
        // An open details window is closed first so that the later path finds the freshly opened
        // one.
        if (Scene.Find(TIPS) != null)
        {
            Click(TIPS + "/OnClose");
        }
        Click("Canvas/BaseUI/MainUI/OnHero");
        Host.Run(0.2f);
        Click(LIST + "/[" + nIndex + "]/OnTouch");
        Host.Run(0.2f);
    }

    [Fact]
    public void HeroTabListsTeamThenOthersThenMaterials()
    {
        M.m_SaveData.AddHeroData(30, 3);
        M.m_SaveData.AddMaterialCount(2, 5);
        Click("Canvas/BaseUI/MainUI/OnHero");
        Host.Run(0.2f);

        Transform pList = Scene.Find(LIST);
        // Twenty rows: the six team heroes marked by Selection, then hero 30 at row 6, then the
        // material at row 7. Rows from 8 on hold no OneItem.
        Assert.Equal(20, pList.childCount);
        Assert.All(Enumerable.Range(0, 6), i => Assert.True(pList.GetChild(i).Find("Selection").gameObject.activeSelf));
        Assert.Equal("灵牧师", TextAt(LIST + "/[6]/Name"));
        Assert.False(pList.GetChild(6).Find("Selection").gameObject.activeSelf);
        Assert.Equal(("风素材", "x5"), (TextAt(LIST + "/[7]/Name"), TextAt(LIST + "/[7]/Count")));
        Assert.Null(pList.GetChild(8).GetComponent<OneItem>());
    }

    [Fact]
    public void DetailsShowStatsRelationsAndHalos()
    {
        OpenTips(0);
        HeroData t = Config.GetHeroData(0, 0, 0, 1);
        Assert.Equal("炎剑士", TextAt(TIPS + "/Name"));
        Assert.Equal(("1", "2"), (TextAt(TIPS + "/HA/LV/Cur"), TextAt(TIPS + "/HA/LV/Next")));
        Assert.Equal((t.nHP.ToString(), t.nAttack.ToString()), (TextAt(TIPS + "/HA/HP/Cur"), TextAt(TIPS + "/HA/Attack/Cur")));
        string strDes = TextAt(TIPS + "/Des");
        Assert.Contains("克<color=green>风</color>惧<color=red>潮</color>", strDes);
        Assert.Contains("触发(10/15/25)%概率造成双倍伤害", strDes);

        // The next level's stats keep the hero's own factors: they are what a level-up gives.
        (string, string) vNext = (TextAt(TIPS + "/HA/HP/Next"), TextAt(TIPS + "/HA/Attack/Next"));
        // Ten type-1 materials are enough for the step from level 1 to level 2, as the next test
        // finds.
        M.m_SaveData.AddMaterialCount(1, 10);
        Click(TIPS + "/OnSJ");
        Assert.Equal(vNext, (TextAt(TIPS + "/HA/HP/Cur"), TextAt(TIPS + "/HA/Attack/Cur")));
    }

    [Fact]
    public void LevelUpSpendsMaterialsUpToTheCap()
    {
        OpenTips(0);
        Click(TIPS + "/OnSJ");
        // With no materials the level-up is refused and the hero stays at level 1.
        Assert.Equal("素材不够！", LastNews);
        Assert.Equal(1, M.GetSaveHeroData(1).nLv);

        M.m_SaveData.AddMaterialCount(1, 15);
        Click(TIPS + "/OnSJ");
        Assert.Equal("升级成功！", LastNews);
        // Of the 15 materials added, the level-up spends 10 and leaves 5.
        Assert.Equal((2, 5), (Saved(1).nLv, M.m_SaveData.ReadJson().vMaterialCount[0]));
        Assert.Equal("2", TextAt(TIPS + "/HA/LV/Cur"));

        M.m_SaveData.AddMaterialCount(1, 1000);
        SaveHeroData tHero = M.GetSaveHeroData(1);
        tHero.nLv = 10;
        // The changed record is stored back into the profile's list, so the next lookup sees level
        // 10.
        M.m_tUserData.vHeroData[0] = tHero;
        OpenTips(0);
        Click(TIPS + "/OnSJ");
        Assert.Equal(10, M.GetSaveHeroData(1).nLv);
        // At level 10 the tap changes nothing: the hero stays at level 10 and all 1005 materials
        // remain.
        Assert.Equal(1005, M.m_tUserData.vMaterialCount[0]);
    }

    [Fact]
    public void DismantleGivesMaterialsExceptForTeamHeroes()
    {
        int nUid = M.m_SaveData.AddHeroData(30, 3).nUid;
        OpenTips(0);
        Click(TIPS + "/OnFJ");
        Assert.Equal("不能分解出战英雄!", LastNews);
        // A hero in the team is refused, so all seven heroes remain.
        Assert.Equal(7, M.m_tUserData.vHeroData.Count);

        OpenTips(6);
        Click(TIPS + "/OnFJ");
        Host.Run(0.5f);
        // Hero 30 at level 3 gives 6 materials of the fifth type, and its row is replaced by that
        // material.
        Assert.Equal(6, M.m_SaveData.ReadJson().vMaterialCount[4]);
        Assert.Equal(0, Saved(nUid).nUid);
        Assert.Equal("x6", TextAt("Canvas/UI/Congratulations(Clone)/List/[0]/Count"));
        Assert.Null(Scene.Find(TIPS));
        Assert.Equal("灵素材", TextAt(LIST + "/[6]/Name"));
    }

    [Fact]
    public void AdvanceConsumesTwoCopiesOfTheSameClass()
    {
        int nUid = M.m_SaveData.AddHeroData(1, 9).nUid;
        OpenTips(6);
        Click(TIPS + "/OnJJ");
        // A level 9 hero cannot advance until it reaches level 10.
        Assert.Equal("需要等级达到10级！", LastNews);

        SaveHeroData tHero = M.GetSaveHeroData(nUid);
        // At class 7 the advance is refused as already full.
        tHero.nClass = 7;
        tHero.nLv = 50;
        M.m_tUserData.vHeroData[M.m_tUserData.vHeroData.FindIndex(h => h.nUid == nUid)] = tHero;
        OpenTips(6);
        Click(TIPS + "/OnJJ");
        Assert.Equal("阶级已满！", LastNews);

        tHero.nClass = 1;
        tHero.nLv = 10;
        M.m_tUserData.vHeroData[M.m_tUserData.vHeroData.FindIndex(h => h.nUid == nUid)] = tHero;
        int nCopy1 = M.m_SaveData.AddHeroData(1, 1).nUid;
        int nCopy2 = M.m_SaveData.AddHeroData(1, 1).nUid;
        // The third copy has class 2, so only the two class-1 copies are offered.
        M.m_SaveData.AddHeroData(1, 1, 2);
        OpenTips(6);
        Click(TIPS + "/OnJJ");
        Host.Run(0.2f);
        const string ADV = "Canvas/UI/AdvancedHeroList(Clone)";
        Assert.Equal(2, Scene.Find(ADV + "/Scroll/List").GetComponentsInChildren<OneItem>().Length);
        // A hero tapped twice is still one hero.
        Click(ADV + "/Scroll/List/[0]/OnTouch");
        Click(ADV + "/Scroll/List/[0]/OnTouch");
        Click(ADV + "/OnAdvanced");
        Assert.Equal("需要选择两个英雄！", LastNews);
        Click(ADV + "/Scroll/List/[1]/OnTouch");
        Click(ADV + "/OnAdvanced");
        Assert.Equal("进阶成功！", LastNews);
        Assert.Equal(2, Saved(nUid).nClass);
        // Both consumed copies are gone from the save, so each uid read back is 0.
        Assert.Equal(0, Saved(nCopy1).nUid + Saved(nCopy2).nUid);
    }

    [Fact]
    public void FormationShowsHalosAndSwapsASlot()
    {
        const string FORM = "Canvas/BaseUI/MainUI/MiniUI/Formation(Clone)";
        int nUid = M.m_SaveData.AddHeroData(30, 3).nUid;
        M.m_SaveData.AddHeroData(1, 3);
        Click("Canvas/BaseUI/MainUI/OnZX");
        Host.Run(0.2f);
        Transform pHalos = Scene.Find(FORM + "/SXList");
        Assert.Equal(6, Scene.Find(FORM + "/HeroList").childCount);
        // The formation screen shows six slots and five halos. Halo 3 has two holders and is
        // active, while halo 0 asks for more holders.
        Assert.Equal(5, pHalos.childCount);
        Assert.Equal(("勇猛", "x2"), (TextAt(FORM + "/SXList/[3]/Icon/Text"), TextAt(FORM + "/SXList/[3]/Count")));
        Click(FORM + "/SXList/[3]/OnShowTips");
        Assert.Equal("光环英雄攻击提升10%", LastNews);
        Click(FORM + "/SXList/[0]/OnShowTips");
        Assert.Equal("需要两个以上光环才能激活！", LastNews);

        Click(FORM + "/HeroList/[0]/OnTouch");
        Host.Run(0.2f);
        const string CHOICE = "Canvas/UI/ChoiceHeroList(Clone)/Scroll/List";
        // Only one of the two added heroes is offered. The other has id 1, which the starter
        // lineup already holds.
        Assert.Single(Scene.Find(CHOICE).GetComponentsInChildren<OneItem>());
        Click(CHOICE + "/[0]/OnTouch");
        Host.Run(0.2f);
        // The chosen hero replaces slot 0 in the saved lineup, and the pop-up closes.
        Assert.Equal(nUid, M.m_SaveData.ReadJson().vCurHeroID[0]);
        Assert.Equal("灵牧师", TextAt(FORM + "/HeroList/[0]/Name"));
        Assert.Null(Scene.Find("Canvas/UI/ChoiceHeroList(Clone)"));
    }

    [Fact]
    public void CongratulationsShowsItemsOneAfterAnother()
    {
        M.OnCongratulations(Enumerable.Range(1, 3).Select(i => Config.GetOneItemData(2, i, 1, 1)).ToList());
        const string CONG = "Canvas/UI/Congratulations(Clone)";
        Host.Run(0.25f);
        // Items appear one after another: one at 0.25 s, and all three, up to index 2, by 0.45 s.
        Assert.Equal(1, Scene.Find(CONG + "/List").childCount);
        Host.Run(0.2f);
        Assert.Equal("岩素材", TextAt(CONG + "/List/[2]/Name"));
        Click(CONG + "/OnClose");
        Host.Run(0.1f);
        Assert.Null(Scene.Find(CONG));
    }
}
