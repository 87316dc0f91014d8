using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as the player does, in a scene of its own with an empty save folder.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Scene.Build();
    }

    protected static HippieManager M
    {
        get { return HippieManager.Instance; }
    }

    protected static ConfigManage Config
    {
        get { return M.m_pConfigManage; }
    }

    protected static void Restart()
    {
        Scene.Build();
    }

    protected static string TextAt(string strPath)
    {
        return Scene.Find(strPath).GetComponent<Text>().text;
    }

    protected static void Click(string strPath)
    {
        Xunit.Assert.True(Scene.Click(strPath), "no active button at " + strPath);
    }
}
