/*
 * Runs once at startup: Awake compares the screen's height-to-width ratio with a 1136×640 layout
 * and adjusts the canvas or camera to fit. It then passes the position scale and size difference
 * to HippieManager, shows the loading screen and starts the game. Pressing Escape opens the exit
 * popup.
 */
using UnityEngine;

public class Main : MonoBehaviour
{
    private const float devHeight = 11.36f;
    private const float devWidth = 6.4f;
    // 在游戏一开始执行舞台的适配逻辑
    private void Awake()
    {
        float screenHeight = Screen.height;
        float screenWidth = Screen.width;
        float hWScale = screenHeight / screenWidth;
        //最大拉伸比例1776x1080
        float maxScaleWh = 1.775f;
        GameObject pUI = GameObject.Find("Canvas");
        Vector2 vShowSize = new Vector2(0, 0);
        // Default case: within ±0.1 of 1.775, e.g. 1080×1920 gives a ratio of 1.777, no adjustment
        // is made and the scale is 1080/640 = 1.6875.
        float fPosScale = screenWidth / 640;
        if (hWScale < maxScaleWh - 0.1f)
        {          //  按照设置分辨率进行缩放  
            pUI.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 1;
            // Wider screen, e.g. 1536×2048, ratio 1.333: the canvas matches height, x gains
            // (1.775/1.333−1)×640 ≈ 212, and the scale becomes 2048/1136 ≈ 1.80.
            vShowSize = new Vector2((maxScaleWh / hWScale - 1) * 640, 0); //(实际显示的分辨率-640)
            fPosScale = screenHeight / 1136;
        }
        else if (hWScale > maxScaleWh + 0.1f)
        {
            // Taller screen, e.g. 1080×2340, ratio 2.167: y gains (2.167/1.775−1)×1136 ≈ 251.
            vShowSize = new Vector2(0, (hWScale / maxScaleWh - 1) * 1136);

            Vector3 camPos = GameObject.Find("Main Camera").transform.position;
            // Converts to world units at 100 per unit and takes half, so the example raises the
            // camera by about 1.25.
            camPos.y += vShowSize.y / 100f / 2;
            GameObject.Find("Main Camera").transform.position = camPos;
        }
        Debug.Log("screenHeight" + screenHeight + screenWidth);

        // The scale and size difference are stored before InitGame so screens built at start-up
        // can read them.
        HippieManager.Instance.m_fPosScale = fPosScale;
        HippieManager.Instance.m_vSizeDifference = vShowSize;

        //显示Loading
        HippieManager.Instance.ShowLoading(true);

        HippieManager.Instance.InitGame();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnShowOutGame();
        }
    }


    public void OnShowOutGame()
    {
        Transform pUI = GameObject.Find("Canvas").transform.Find("UI");
        // Any existing "OutGame" popup is destroyed first so repeated Escape presses leave only
        // one.
        if (pUI.Find("OutGame"))
        {
            GameObject.Destroy(pUI.Find("OutGame").gameObject);
        }
        GameObject pConfigUI = Instantiate(Resources.Load("Prefabs/UI/OutGame")) as GameObject;
        pConfigUI.transform.SetParent(pUI, false);
        pConfigUI.name = "OutGame";
    }
}
