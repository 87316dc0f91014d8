/*
 * Checks the profile a new player gets, a save written and read back, and that a save carrying
 * another device's id is replaced by a new profile.
 */
using UnityEngine;
using Xunit;

public class SaveDataTests : GameTest
{
    [Fact]
    public void NewProfileHasSixStartersGoldAndATaskPerBoss()
    {
        UserData t = M.m_tUserData;
        Assert.Equal(100, t.nGold);
        Assert.Equal(1, t.nLv);
        Assert.Equal(6, t.vHeroData.Count);
        // Eight lineup slots are kept; the six starters fill uids 1 to 6 and the last two are 0.
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 0, 0 }, t.vCurHeroID);
        Assert.Equal(new[] { 1, 42, 17, 24, 64, 65 }, t.vHeroData.ConvertAll(h => h.nId));
        Assert.Equal(Config.m_vBossID.Length, t.vTask.Count);
        Assert.All(t.vTask, n => Assert.Equal(0, n));
    }

    [Fact]
    public void ProfileIsSavedAndReadBack()
    {
        M.m_tUserData.nGold = 1234;
        M.m_SaveData.AddHeroData(30, 5, 2);
        M.m_SaveData.AddMaterialCount(3, 7);
        M.m_SaveData.SaveJson();

        UserData t = M.m_SaveData.ReadJson();
        Assert.Equal(1234, t.nGold);
        Assert.Equal(7, t.vMaterialCount[2]);
        SaveHeroData h = t.vHeroData[6];
        // The first hero added after the six starters gets uid 7, and nNextUid reads 7 in the
        // save.
        Assert.Equal((7, 30, 5, 2), (h.nUid, h.nId, h.nLv, h.nClass));
        Assert.Equal(7, t.nNextUid);
    }

    [Fact]
    public void SaveFromAnotherDeviceIsDropped()
    {
        M.m_tUserData.nGold = 999;
        M.m_tUserData.strUId = "another device";
        M.m_SaveData.SaveJson();

        UserData t = M.m_SaveData.ReadJson();
        // A save whose strUId is not this device's is dropped, so the read gives the new profile's
        // 100 gold and this device's id.
        Assert.Equal(100, t.nGold);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, t.strUId);
    }
}
