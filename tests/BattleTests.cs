/*
 * Drives whole battles through the UI: a stage is opened from the stage list, gems are tapped,
 * simulated time runs so the boss can answer, and the settlement screen is read. State is checked
 * on three sides: the battle record that M.m_tPrewarData holds, the profile in M.m_tUserData, and
 * the save read back through M.m_SaveData.ReadJson(). Every test runs after the constructor has
 * fixed the random seed and advanced one second. Damage and reward rules are also checked by
 * calling Boss.OnTakeDamage and M.ShowSettlement directly on altered boss data.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests : GameTest
{
    private const string BATTLE = "Canvas/BaseUI/BattleUI(Clone)";
    private const string SETTLE = "Canvas/UI/Settlement(Clone)";

    public BattleTests()
    {
        // A fixed seed makes the boards, the boss's answers and PlayToEnd's random taps repeat on
        // every run, so the tap-count range in the winning test holds.
        Random.InitState(7);
        Host.Run(1);
    }

    /// <summary>
    /// M.m_tPrewarData is read on every use rather than once, so a test always sees the record the
    /// current stage is using.
    /// </summary>
    private static PrewarData Prewar
    {
        get { return M.m_tPrewarData; }
    }

    /// <summary>
    /// Row 1 holds stage 1: on a new profile the list shows stage ids 2 then 1, as StartTests
    /// finds, and the later asserts compare against Config.GetBossData(1).
    /// </summary>
    private static void StartStage(int nRow)
    {
        Click("Canvas/BaseUI/MainUI/MiniUI/ZC(Clone)/Scroll/List/[" + nRow + "]/OnTouch");
        Host.Run(2);
    }

    // Taps a gem of that attribute; false where the board has none.
    private static bool TapGem(int nAttribute)
    {
        Transform pBoard = Scene.Find(BATTLE + "/Board");
        // A gem is matched only by its Image color, so the first child in board order with the
        // attribute's color is tapped.
        Color c = Config.Get5HColor(nAttribute);
        for (int i = 0; i < pBoard.childCount; i++)
        {
            if (pBoard.GetChild(i).GetComponent<Image>().color.Equals(c))
            {
                Click(BATTLE + "/Board/" + i);
                return true;
            }
        }
        return false;
    }

    // Taps a gem after each answer of the boss until the battle ends; the number of taps.
    private static int PlayToEnd()
    {
        int nTaps = 0;
        // The cap of 100 taps ends a battle that never settles; PlayToEnd then returns 100 and the
        // caller's InRange check fails instead of looping forever.
        while (Scene.Find(SETTLE) == null && nTaps < 100)
        {
            // The int overload of Random.Range excludes the upper bound, so the index runs from 0
            // to 35, one of the 36 board children.
            Click(BATTLE + "/Board/" + Random.Range(0, 36));
            nTaps++;
            // The test waits frame by frame while the move is running, at most 300 frames.
            // Host.Run(3) then gives the boss time to answer before the next tap.
            for (int i = 0; i < 300 && GameController.instance.isOperation && Scene.Find(SETTLE) == null; i++)
            {
                Host.Frame();
            }
            Host.Run(3);
        }
        return nTaps;
    }

    [Fact]
    public void StageStartsWithTheBossBothLineupsAndFullBars()
    {
        StartStage(1);
        Transform pBoss = Scene.Find("GameScene/Battle/Enemy/1");
        Assert.NotNull(pBoss.GetComponent<Boss>());
        Assert.Null(pBoss.GetComponent<Hero2>());
        Assert.False(Scene.Find("GameScene/UI").gameObject.activeSelf);
        HeroData tBoss = Config.GetBossData(1);
        Assert.Equal(tBoss.strName + "Lv1", TextAt(BATTLE + "/BossName"));
        Assert.Equal(tBoss.nHP + "/" + tBoss.nHP, TextAt(BATTLE + "/HPB_Text"));
        Assert.Equal(Prewar.nHP + "/" + Prewar.nHP, TextAt(BATTLE + "/HPP_Text"));
        // The team's full HP is the sum of the six lineup heroes' HP.
        Assert.Equal(Prewar.vHeroData.Sum(h => h.nHP), Prewar.nHP);
        Assert.Equal("0", TextAt(BATTLE + "/BX/Count"));
        Assert.Equal(6, Scene.Find(BATTLE + "/HeroList").childCount);
        Assert.Equal(6, Scene.Find(BATTLE + "/WarSituation/Hero/List").childCount);
        Assert.Equal(Prewar.vEnemyData.Count, Scene.Find(BATTLE + "/WarSituation/Enemy/List").childCount);
        Assert.Equal("x2", TextAt(BATTLE + "/WarSituation/Hero/SXList/[0]/Count"));
    }

    [Fact]
    public void MoveChargesHeroesOfTheAttributeAndTheBossAnswers()
    {
        StartStage(1);
        Assert.True(TapGem(2));
        Assert.True(GameController.instance.isOperation);
        // Tapping attribute 2 fills only index 1 of vListBoom, so attribute n sits at index n - 1
        // and the other slots stay 0.
        int nBurst = Prewar.vListBoom[1];
        Assert.Equal(nBurst, Prewar.vListBoom.Sum());
        // A second tap while the move is running leaves the same list instance in place, so the
        // move is not restarted.
        System.Collections.Generic.List<int> vBoom = Prewar.vListBoom;
        TapGem(2);
        Assert.Same(vBoom, Prewar.vListBoom);

        Host.Run(0.3f);
        OneItem[] vTiles = Scene.Find(BATTLE + "/HeroList").GetComponentsInChildren<OneItem>();
        foreach (OneItem t in vTiles)
        {
            HeroData h = t.GetOneItemData().tHeroData;
            // Only heroes of the tapped attribute charge, by ceil(burst × 0.33 × attack). For
            // example, a burst of 3 and an attack of 50 give 49.5, which rounds up to 50; every
            // other hero shows 0.
            Assert.Equal(h.nAttribute == 2 ? Mathf.CeilToInt(nBurst * 0.33f * h.nAttack) : 0, t.GetMaxAttack());
        }
        Host.Run(5);
        Assert.False(GameController.instance.isOperation);
        Assert.True(Prewar.nCurHP < Prewar.nHP);
        Assert.True(Prewar.tBossData.nCurHP < Prewar.tBossData.nHP);
        Assert.Equal(Prewar.tBossData.nCurHP + "/" + Prewar.tBossData.nHP, TextAt(BATTLE + "/HPB_Text"));
    }

    [Fact]
    public void WaterHaloHeroesHealTheTeam()
    {
        StartStage(1);
        // The team HP is lowered to 100 and the boss's attack is set to 0, so any rise comes from
        // healing. The boss's HP staying full shows that this tap dealt it no damage.
        Prewar.nCurHP = 100;
        Prewar.tBossData.nAttack = 0;
        Assert.True(TapGem(1));
        Host.Run(4);
        Assert.Equal(Prewar.tBossData.nHP, Prewar.tBossData.nCurHP);
        Assert.True(Prewar.nCurHP > 100);
    }

    [Fact]
    public void WinningTheHighestStageRaisesTheLevelAndPaysRewards()
    {
        StartStage(1);
        int nGold = M.m_tUserData.nGold;
        int nTaps = PlayToEnd();
        // With seed 7 the boss falls in 3 to 20 random taps. Title1 is the win title, while the
        // loss test finds Title2.
        Assert.InRange(nTaps, 3, 20);
        Assert.True(Scene.Find(SETTLE + "/Title1").gameObject.activeSelf);
        Host.Run(5);
        Assert.Equal("0/" + Prewar.tBossData.nHP, TextAt(BATTLE + "/HPB_Text"));
        OneItemData[] vReward = Scene.Find(SETTLE + "/List").GetComponentsInChildren<OneItem>().Select(o => o.GetOneItemData()).ToArray();
        Assert.Equal(4, vReward.Length);
        // The gold gain equals the gold (main type 1) rewards. The total of materials equals the
        // material (main type 2) rewards, because a new profile starts with none.
        Assert.Equal(nGold + vReward.Where(r => r.nMainType == 1).Sum(r => r.nCount), M.m_tUserData.nGold);
        Assert.Equal(vReward.Where(r => r.nMainType == 2).Sum(r => r.nCount), M.m_tUserData.vMaterialCount.Sum());
        Assert.Equal(2, M.m_tUserData.nLv);
        // Task state 1 marks stage 1 as won but not yet paid; TaskTabPaysAWonStageOnce sets it to
        // 2 by claiming.
        Assert.Equal(1, M.m_tUserData.vTask[0]);
        nGold = M.m_tUserData.nGold;

        Click(SETTLE + "/OnClose");
        Host.Run(2);
        UserData t = M.m_SaveData.ReadJson();
        Assert.Equal((2, 1), (t.nLv, t.vTask[0]));
        // Gold in the save may exceed the amount read before closing, because income keeps
        // arriving during the two seconds run.
        Assert.True(t.nGold >= nGold);
        Assert.Equal("联盟等级：2", TextAt("Canvas/BaseUI/MainUI/GK"));
        Assert.True(Scene.Find("GameScene/UI").gameObject.activeSelf);
    }

    [Fact]
    public void LosingShowsTheLossTitle()
    {
        StartStage(1);
        // With 1 team HP the boss's first answer ends the battle in a loss, so the level stays 1
        // and the task stays 0.
        Prewar.nCurHP = 1;
        Assert.True(TapGem(3));
        Host.Run(3);
        Assert.True(Scene.Find(SETTLE + "/Title2").gameObject.activeSelf);
        Assert.False(Scene.Find(SETTLE + "/Title1").gameObject.activeSelf);
        Assert.Equal(1, M.m_tUserData.nLv);
        Assert.Equal(0, M.m_tUserData.vTask[0]);
    }

    [Fact]
    public void OnlyTheHighestOpenStageRaisesTheLevel()
    {
        // ShowSettlement is called without any battle. Winning stage 2 at level 3 leaves the level
        // and vTask[1] alone, while winning stage 3 raises the level to 4 and marks vTask[2].
        M.m_tUserData.nLv = 3;
        Prewar.nCurLv = 2;
        M.ShowSettlement(true, new System.Collections.Generic.List<OneItemData>());
        Assert.Equal(3, M.m_tUserData.nLv);
        Assert.Equal(0, M.m_tUserData.vTask[1]);
        Assert.True(Scene.Find("Canvas/UI/Settlement(Clone)/Text").gameObject.activeSelf);
        Prewar.nCurLv = 3;
        M.ShowSettlement(true, new System.Collections.Generic.List<OneItemData>());
        Assert.Equal((4, 1), (M.m_tUserData.nLv, M.m_tUserData.vTask[2]));
    }

    [Fact]
    public void PauseReturnsToTheField()
    {
        StartStage(1);
        Click(BATTLE + "/OnPause");
        Host.Run(2);
        Assert.Null(Scene.Find(BATTLE));
        Assert.NotNull(Scene.Find("Canvas/BaseUI/MainUI"));
        Assert.True(Scene.Find("GameScene/UI").gameObject.activeSelf);
        Assert.False(Scene.Find("GameScene/Battle").gameObject.activeSelf);
    }

    [Fact]
    public void BossTakesDamageByElementAndTrait()
    {
        StartStage(1);
        Boss pBoss = M.m_pBoss;
        HeroData tBoss = Prewar.tBossData;
        // The boss is set to attribute 3 with no halo and 10000 HP, so each 100-point hit shows
        // its multiplier directly.
        tBoss.nAttribute = 3;
        tBoss.nHalon1 = 0;
        tBoss.nHP = tBoss.nCurHP = 10000;
        // The changed copy is written back before the hits; the later lines change the boss's
        // fields in place.
        Prewar.tBossData = tBoss;
        int[] vTaken = new int[6];
        for (int i = 1; i <= 5; i++)
        {
            int nBefore = Prewar.tBossData.nCurHP;
            pBoss.OnTakeDamage(pBoss.transform, 100, i);
            vTaken[i] = nBefore - Prewar.tBossData.nCurHP;
        }
        // In the cycle 1→2→5→3→4, attribute 5 counters 3 and takes 140, while 4 is countered by 3
        // and deals 60; attributes 1 to 3 deal a plain 100. The five hits sum to 500, which leaves
        // the boss at 9500.
        Assert.Equal(new[] { 0, 100, 100, 100, 60, 140 }, vTaken);

        // With halo 22 an attribute-5 hit leaves the boss at 9500, so that damage is ignored.
        Prewar.tBossData.nHalon1 = 22;
        pBoss.OnTakeDamage(pBoss.transform, 100, 5);
        Assert.Equal(10000 - 500, Prewar.tBossData.nCurHP);
        // With halo 18 an attribute-2 hit raises the boss from 9500 to 9600, so that damage heals
        // it by 100.
        Prewar.tBossData.nHalon1 = 18;
        pBoss.OnTakeDamage(pBoss.transform, 100, 2);
        Assert.Equal(10000 - 400, Prewar.tBossData.nCurHP);

        // With halo 28 an attribute-1 hit leaves the boss at 9600, and within a second the team's
        // HP falls.
        Prewar.tBossData.nHalon1 = 28;
        int nTeam = Prewar.nCurHP;
        pBoss.OnTakeDamage(pBoss.transform, 100, 1);
        Assert.Equal(10000 - 400, Prewar.tBossData.nCurHP);
        Host.Run(1);
        Assert.True(Prewar.nCurHP < nTeam);
    }

    [Fact]
    public void RewardCountFollowsTheBossesLostHP()
    {
        StartStage(1);
        HeroData tBoss = Prewar.tBossData;
        tBoss.nAttribute = 3;
        tBoss.nHalon1 = 0;
        tBoss.nHP = tBoss.nCurHP = 1000;
        Prewar.tBossData = tBoss;
        // Attribute 1 against attribute 3 deals a plain 600 of 1000 HP, and this gives a reward
        // count of 2.
        M.m_pBoss.OnTakeDamage(M.m_pBoss.transform, 600, 1);
        Assert.Equal("2", TextAt(BATTLE + "/BX/Count"));
        Assert.Equal(2, Prewar.nRewardCount);
    }

    [Fact]
    public void TaskTabPaysAWonStageOnce()
    {
        const string LIST = "Canvas/BaseUI/MainUI/MiniUI/Task(Clone)/Scroll/List";
        // Task 0 is set to won; the list has one row per boss id.
        M.m_tUserData.vTask[0] = 1;
        Click("Canvas/BaseUI/MainUI/OnRW");
        Host.Run(0.2f);
        Assert.Equal(Config.m_vBossID.Length, Scene.Find(LIST).childCount);
        Assert.Equal("击败" + Config.GetBossData(2).strName, TextAt(LIST + "/[1]/Name"));
        // Boss 2's row shows 2000 gold and is not done, so its claim button is hidden.
        Assert.Equal(("2000", "未完成"), (TextAt(LIST + "/[1]/Gold"), TextAt(LIST + "/[1]/State")));
        Assert.False(Scene.Find(LIST + "/[1]/OnTouch").gameObject.activeSelf);

        Click(LIST + "/[0]/OnTouch");
        Host.Run(0.2f);
        Assert.Equal("已领取", TextAt(LIST + "/[0]/State"));
        Assert.False(Scene.Find(LIST + "/[0]/OnTouch").gameObject.activeSelf);
        UserData t = M.m_SaveData.ReadJson();
        // Claiming stage 1 adds 1000 to the starting 100 gold and sets the task to 2, so it cannot
        // be paid again.
        Assert.Equal((1100, 2), (t.nGold, t.vTask[0]));
    }
}
