/*
 * Checks the shop and the news feed at the league level. Gold packs and chests scale with the
 * level, and buying goes through the Congratulations pop-up. The news list is capped and shown
 * newest first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopNewsTests : GameTest
{
    private const string SHOP = "Canvas/BaseUI/MainUI/MiniUI/Shop(Clone)";
    private const string CONG = "Canvas/UI/Congratulations(Clone)/List";

    public ShopNewsTests()
    {
        Host.Run(1);
    }

    private static void OpenShop()
    {
        Click("Canvas/BaseUI/MainUI/OnShop");
        Host.Run(0.2f);
    }

    [Fact]
    public void ShopLabelsFollowTheLeagueLevel()
    {
        OpenShop();
        // At level 1 the gold pack gives 1000 and the chest costs 500; at level 3 they are 3000
        // and 1500.
        Assert.Equal("+1000", TextAt(SHOP + "/JB/GoldCount"));
        Assert.Equal("1级补给宝箱", TextAt(SHOP + "/BG/Text"));
        Assert.Equal("机率获得：金币，升级素材，1级英雄", TextAt(SHOP + "/BG/Content"));
        Assert.Equal("-500", TextAt(SHOP + "/BG/Gold/Text"));
        M.m_tUserData.nLv = 3;
        OpenShop();
        Assert.Equal(("+3000", "-1500"), (TextAt(SHOP + "/JB/GoldCount"), TextAt(SHOP + "/BG/Gold/Text")));
    }

    [Fact]
    public void BuyingGoldPaysLevelTimesAThousand()
    {
        M.m_tUserData.nLv = 2;
        OpenShop();
        Click(SHOP + "/JB/OnBuyGold");
        Host.Run(1);
        // At level 2 the pack adds 2000 to the starting 100.
        Assert.Equal(2100, M.m_SaveData.ReadJson().nGold);
        Assert.Equal("x2000", TextAt(CONG + "/[0]/Count"));
        // The money display only has to pass 1000, because idle income keeps adding to it.
        Assert.True(int.Parse(TextAt("Canvas/BaseUI/MainUI/Money/Text")) > 1000);
    }

    [Fact]
    public void ChestNeedsItsPriceAndCreditsFiveRewards()
    {
        OpenShop();
        M.m_tUserData.nGold = 499;
        Click(SHOP + "/BG/OnBuyBX");
        Assert.Equal("金币不够！", M.m_vNews.Last());
        // At 499 gold the chest is refused; neither the gold nor the hero count changes.
        Assert.Equal((499, 6), (M.m_tUserData.nGold, M.m_tUserData.vHeroData.Count));

        M.m_tUserData.nGold = 500;
        Click(SHOP + "/BG/OnBuyBX");
        Host.Run(1);
        OneItemData[] vReward = Scene.Find(CONG).GetComponentsInChildren<OneItem>().Select(o => o.GetOneItemData()).ToArray();
        Assert.Equal(5, vReward.Length);
        OneItemData tHero = Assert.Single(vReward, r => r.nMainType == 3);
        Assert.Equal(1, tHero.tHeroData.nLv);
        UserData t = M.m_SaveData.ReadJson();
        // The 500 gold pays for the chest and leaves 0, so the saved gold equals the gold rewards
        // alone. Exactly one reward is a level-1 hero, saved last.
        Assert.Equal(vReward.Where(r => r.nMainType == 1).Sum(r => r.nCount), t.nGold);
        Assert.Equal(vReward.Where(r => r.nMainType == 2).Sum(r => r.nCount), t.vMaterialCount.Sum());
        Assert.Equal(tHero.tHeroData.nUid, t.vHeroData.Last().nUid);
    }

    [Fact]
    public void NewsKeepsTheNewestHundredAndListsThemNewestFirst()
    {
        for (int i = 1; i <= 105; i++)
        {
            M.ShowTextTips("消息" + i);
        }
        Assert.Equal(100, M.m_vNews.Count);
        // Of the 105 messages only the newest 100 are kept, so 1 to 5 are dropped and message 6
        // comes first.
        Assert.Equal("消息6", M.m_vNews[0]);
        Assert.Equal("消息105", TextAt("Canvas/BaseUI/MainUI/News/Text"));

        Click("Canvas/BaseUI/MainUI/OnNewsList");
        Host.Run(0.2f);
        const string LIST = "Canvas/UI/NewsList(Clone)";
        Assert.Equal(100, Scene.Find(LIST + "/Scroll/List").childCount);
        // The list reverses the stored order, so 105 comes first.
        Assert.Equal(("消息105", "消息104"), (TextAt(LIST + "/Scroll/List/[0]/Text"), TextAt(LIST + "/Scroll/List/[1]/Text")));
        Click(LIST + "/OnClose");
        Host.Run(0.1f);
        Assert.Null(Scene.Find(LIST));
    }

    [Fact]
    public void ResurrectionOpensUnderThePopUps()
    {
        M.OnShowResurrection();
        Host.Run(0.1f);
        // The resurrection pop-up is inserted as the first child of Canvas/UI rather than added
        // last.
        Assert.Equal("Resurrection(Clone)", Scene.Find("Canvas/UI").GetChild(0).name);
    }
}
