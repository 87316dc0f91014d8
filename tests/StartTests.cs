/*
 * Checks the start: the main screen, the field and its foes, music, reading the save on a second
 * start, idle and offline gold, the back key, and pay on regained focus. Idle time is simulated by
 * moving nProfitTime back from Config.GetTime(). Gold is read from both memory and the save.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : GameTest
{
    private const string MAIN = "Canvas/BaseUI/MainUI";

    private static long Now
    {
        get { return Config.GetTime(); }
    }

    [Fact]
    public void StartShowsMainScreenFieldAndMusic()
    {
        Host.Run(3);
        Assert.False(Scene.Find("CanvasLoading/Image").gameObject.activeSelf);
        Assert.Equal("100", TextAt(MAIN + "/Money/Text"));
        Assert.Equal("当前收益：1/S", TextAt(MAIN + "/Winning"));
        Assert.Equal("联盟等级：1", TextAt(MAIN + "/GK"));

        ZCItem[] vRows = Scene.Find(MAIN + "/MiniUI").GetComponentsInChildren<ZCItem>();
        // A new profile lists stage 2 first and then stage 1. Stage 2 is locked, showing tips with
        // no button, while stage 1 can be entered.
        Assert.Equal(new[] { 2, 1 }, vRows.Select(r => r.m_nId));
        Assert.Equal(new[] { "无视岩属性伤害", "受到的灵属性伤害有30%概率无视" }, vRows.Select(r => r.m_pDes.text));
        Assert.False(vRows[0].m_pBtn.gameObject.activeSelf);
        Assert.True(vRows[0].m_pTips.gameObject.activeSelf);
        Assert.True(vRows[1].m_pBtn.gameObject.activeSelf);

        Transform pPlayer = Scene.Find("GameScene/UI/Player");
        Assert.Equal(6, pPlayer.childCount);
        Assert.Equal(new Vector3(-1.5f, 2.3f, -3.7f).ToString(), pPlayer.Find("4").localPosition.ToString());
        Assert.Contains(Scene.Find("SoundParent").GetComponentsInChildren<AudioSource>(), a => a.loop && a.isPlaying);
    }

    [Fact]
    public void FieldFoesDieAndTheirCoinsPayOut()
    {
        Host.Run(3);
        Transform pEnemy = Scene.Find("GameScene/UI/Enemy");
        Assert.Equal(6, pEnemy.childCount);
        // Each foe's name is a piece of "123456", such as "4".
        Assert.All(pEnemy.GetComponentsInChildren<MiniEnemy>(), e => Assert.Contains(e.name, "123456"));
        // The test moves the profit time 100 seconds back and expects the gold to end between 200
        // and 250 after the fight and its coins.
        M.m_tUserData.nProfitTime = Now - 100;

        bool bStruck = false;
        // Frames run one by one, at most 900, until one of the player's animators is in state
        // "A1".
        for (int i = 0; i < 900 && !bStruck; i++)
        {
            Host.Frame();
            bStruck = Scene.Find("GameScene/UI/Player").GetComponentsInChildren<Animator>().Any(a => a.GetCurrentAnimatorStateInfo(0).IsName("A1"));
        }
        Assert.True(bStruck);
        Host.Run(20);
        Assert.InRange(M.m_tUserData.nGold, 200, 250);
        Assert.Equal(M.m_tUserData.nGold, M.m_SaveData.ReadJson().nGold);
        Assert.True(int.Parse(TextAt(MAIN + "/Money/Text")) > 100);
    }

    [Fact]
    public void SecondStartReadsTheSave()
    {
        Host.Run(1);
        M.m_tUserData.nGold = 5000;
        M.m_tUserData.nLv = 4;
        M.m_SaveData.SaveJson();

        Restart();
        Host.Run(3);
        Assert.Equal("联盟等级：4", TextAt(MAIN + "/GK"));
        // The saved gold of 5000 is read back; the range allows for income during the three
        // seconds run.
        Assert.InRange(int.Parse(TextAt(MAIN + "/Money/Text")), 5000, 5100);
    }

    private static void StartAfterIdle(long nIdle)
    {
        Host.Run(1);
        M.m_tUserData.nProfitTime = Now - nIdle;
        M.m_SaveData.SaveJson();
        Restart();
        Host.Run(3);
    }

    [Fact]
    public void OfflineEarningsAreReceivedThroughTheAd()
    {
        StartAfterIdle(2000);
        // At one gold a second, 2000 idle seconds give 2000 to 2002. The foe staying in place
        // shows the field stands still while the pop-up is open.
        Assert.Matches(@"^\+200[0-2]金币$", TextAt("Canvas/UI/OffLine/Text"));
        Vector3 vFoe = Scene.Find("GameScene/UI/Enemy/1").position;
        Host.Run(3);
        Assert.Equal(vFoe.ToString(), Scene.Find("GameScene/UI/Enemy/1").position.ToString());

        Click("Canvas/UI/OffLine/OnReceive");
        Host.Run(1);
        // Receiving pays the offline gold once: 100 plus about 2000.
        Assert.InRange(M.m_SaveData.ReadJson().nGold, 2100, 2110);
        Assert.Null(Scene.Find("Canvas/UI/OffLine"));
        Assert.False(M.m_bShowOffLine);
    }

    [Fact]
    public void ClosingOfflineEarningsPaysNothing()
    {
        StartAfterIdle(7200);
        // The payout of 7200 idle seconds shows 3600, so the offline pay is capped there. Closing
        // pays nothing but still resets nProfitTime to now.
        Assert.Equal("+3600金币", TextAt("Canvas/UI/OffLine/Text"));
        Click("Canvas/UI/OffLine/OnClose");
        Host.Run(1);
        UserData t = M.m_SaveData.ReadJson();
        Assert.Equal(100, t.nGold);
        Assert.InRange(t.nProfitTime, Now - 2, Now);
    }

    [Fact]
    public void ShortIdleIsPaidSilently()
    {
        StartAfterIdle(600);
        Assert.Null(Scene.Find("Canvas/UI/OffLine"));
        // 600 idle seconds open no pop-up; they are paid at once, 100 + 600.
        Assert.InRange(M.m_tUserData.nGold, 700, 705);
        Assert.InRange(M.m_SaveData.ReadJson().nProfitTime, Now - 2, Now);
    }

    [Fact]
    public void BackKeyReplacesTheQuitPopUp()
    {
        Host.Run(1);
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.1f);
        Host.PressKey(KeyCode.Escape);
        Host.Run(0.1f);
        Transform pUI = Scene.Find("Canvas/UI");
        // A second Escape replaces the quit pop-up instead of stacking a second one.
        Assert.Equal(1, pUI.childCount);
        Assert.Equal("OutGame", pUI.GetChild(0).name);
    }

    [Fact]
    public void RegainedFocusPaysIdleGold()
    {
        Host.Run(1);
        M.m_tUserData.nProfitTime = Now - 60;
        Host.SendAll("OnApplicationFocus", false);
        // Losing focus pays nothing; regaining it pays the 60 idle seconds, from 100 to about 160.
        Assert.Equal(100, M.m_tUserData.nGold);
        Host.SendAll("OnApplicationFocus", true);
        Assert.InRange(M.m_tUserData.nGold, 160, 162);
    }
}
