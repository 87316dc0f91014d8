/*
 * Builds a 6x6 board of button images at Awake, each gem holding an attribute from 1 to 5 that is
 * shown by its colour. A click flood-fills the orthogonally connected gems of the same attribute
 * and rerolls them. It then stores the group size in the prewar data and dispatches UI_Boom and
 * UI_Battle, setting isOperation first so further clicks are ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 战斗消除棋盘：点击宝石消除相连的同属性宝石，对应属性的英雄蓄力，Boss随后反击
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;
    public bool isOperation = false;    //等待Boss反击时不能操作
    private const int SIZE = 6;
    private int[] m_vGem = new int[SIZE * SIZE];

    void Awake()
    {
        instance = this;
        for (int i = 0; i < m_vGem.Length; i++)
        {
            GameObject pGem = new GameObject(i.ToString());
            pGem.transform.SetParent(transform, false);
            // Index i sits at column i % 6 and row i / 6, offset by 2.5 so the board is centred
            // with 0.9 spacing: index 0 lands at (-2.25, 2.25).
            pGem.transform.localPosition = new Vector3((i % SIZE - 2.5f) * 0.9f, (2.5f - i / SIZE) * 0.9f, 0);
            pGem.AddComponent<Image>();
            // Copied on each pass so that each listener keeps its own index rather than the loop
            // variable.
            int nIndex = i;
            pGem.AddComponent<Button>().onClick.AddListener(delegate { OnTouchGem(nIndex); });
            // The integer Random.Range excludes its upper bound, giving 1 to 5. SetGem finds the
            // gem by child index, which matches i only because the board starts with no other
            // children.
            SetGem(i, Random.Range(1, 6));
        }
    }

    private void SetGem(int nIndex, int nAttribute)
    {
        m_vGem[nIndex] = nAttribute;
        transform.GetChild(nIndex).GetComponent<Image>().color = HippieManager.Instance.m_pConfigManage.Get5HColor(nAttribute);
    }

    public void OnTouchGem(int nIndex)
    {
        if (isOperation)
        {
            return;
        }
        //找出相连的同属性宝石
        int nAttribute = m_vGem[nIndex];
        List<int> vGroup = new List<int> { nIndex };
        // The list grows while it is walked, so this is a breadth-first fill; the Contains check
        // keeps each gem in the list once.
        for (int i = 0; i < vGroup.Count; i++)
        {
            int n = vGroup[i];
            // Left and right are allowed only within the row so the fill does not wrap to the next
            // row; up and down are bounds-checked below.
            int[] vNear = { n % SIZE > 0 ? n - 1 : -1, n % SIZE < SIZE - 1 ? n + 1 : -1, n - SIZE, n + SIZE };
            foreach (int nNear in vNear)
            {
                if (nNear >= 0 && nNear < m_vGem.Length && m_vGem[nNear] == nAttribute && !vGroup.Contains(nNear))
                {
                    vGroup.Add(nNear);
                }
            }
        }
        HippieManager.Instance.AddNL(nAttribute, transform.GetChild(nIndex).position);
        foreach (int n in vGroup)
        {
            // Rerolled gems may come back with the same attribute, so a new group can form at
            // once.
            SetGem(n, Random.Range(1, 6));
        }
        List<int> vBoom = new List<int> { 0, 0, 0, 0, 0 };
        // Only the touched attribute gets a count: a group of 4 gems of attribute 2 gives {0, 4,
        // 0, 0, 0}.
        vBoom[nAttribute - 1] = vGroup.Count;
        HippieManager.Instance.m_tPrewarData.vListBoom = vBoom;
        isOperation = true;
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click", false);
        ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("UI_Boom"), this);
        ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("UI_Battle"), this);
    }
}
