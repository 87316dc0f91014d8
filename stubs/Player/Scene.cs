// The host's part of the player: builds the game's one scene (there is no scene file), with Main
// added last so that its Awake starts the game.
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    public static void Build()
    {
        Host.Clear();
        new GameObject("Main Camera").AddComponent<Camera>();
        GameObject pCanvas = new GameObject("Canvas");
        pCanvas.AddComponent<CanvasScaler>();
        Child(pCanvas, "BaseUI");
        Child(pCanvas, "UI");

        GameObject pLoadingObj = new GameObject("CanvasLoading");
        Image pImage = Child(pLoadingObj, "Image").AddComponent<Image>();
        GameObject pText = Child(pLoadingObj, "Text");
        pText.AddComponent<Text>().text = "加载中...";
        pText.AddComponent<CanvasGroup>();
        Loading pLoading = pLoadingObj.AddComponent<Loading>();
        pLoading.m_pImage = pImage;
        pLoading.m_pText = pText.GetComponent<Text>();

        GameObject pGameSceneObj = new GameObject("GameScene");
        GameObject pField = Child(pGameSceneObj, "UI");
        Child(pField, "Player");
        Child(pField, "Enemy");
        GameObject pBattle = Child(pGameSceneObj, "Battle");
        Child(pBattle, "Enemy");
        GameScene pGameScene = pGameSceneObj.AddComponent<GameScene>();
        pGameScene.m_pGS_1 = pField.transform;
        pGameScene.m_pGS_2 = pBattle.transform;

        new GameObject("SoundParent");
        new GameObject("HippieManager").AddComponent<HippieManager>();
        new GameObject("Main").AddComponent<Main>();
    }

    private static GameObject Child(GameObject pParent, string strName)
    {
        GameObject go = new GameObject(strName);
        go.transform.SetParent(pParent.transform, false);
        return go;
    }

    // A path of names from a root object, joined by '/'; "[n]" picks the n-th child.
    public static Transform Find(string strPath)
    {
        Transform t = null;
        foreach (string strPart in strPath.Split('/'))
        {
            if (t == null)
            {
                GameObject go = null;
                foreach (GameObject r in Host.Roots)
                {
                    if (r.name == strPart && r.activeSelf)
                    {
                        go = r;
                        break;
                    }
                }
                t = go ? go.transform : null;
            }
            else if (strPart.StartsWith("[") && strPart.EndsWith("]"))
            {
                int n = int.Parse(strPart.Substring(1, strPart.Length - 2));
                t = n < t.childCount ? t.GetChild(n) : null;
            }
            else
            {
                t = t.Find(strPart);
            }
            if (t == null)
            {
                return null;
            }
        }
        return t;
    }

    // Presses the button of the active object at the path; false where there is none.
    public static bool Click(string strPath)
    {
        Transform t = Find(strPath);
        // Unlike a press through Unity's event system, which skips a button that is disabled or
        // not interactable, this invokes onClick directly and checks only that the object is
        // active in the hierarchy.
        if (t == null || !t.gameObject.activeInHierarchy || t.GetComponent<Button>() == null)
        {
            return false;
        }
        t.GetComponent<Button>().onClick.Invoke();
        return true;
    }
}
