/*
 * Battle result pop-up. UpdateList records a win, rebuilds the reward list and switches the title
 * on defeat. OnClose saves and returns to the game via OnInTheGame(1). Reward tiles appear one by
 * one on timed sequences.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Settlement : MonoBehaviour
{
	public Transform m_pList;
	public Transform m_pText;
	public Transform m_pTitle1;
	public Transform m_pTitle2;

    void Start ()
    {
		HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/open", false);
	}

    void Update()
    {
		
	}

	public void OnClose()
	{
		HippieManager.Instance.m_SaveData.SaveJson();
		HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/close", false);
        GameObject.Destroy(this.gameObject);
		HippieManager.Instance.OnInTheGame(1);
    }

	public void UpdateList(List<OneItemData> tList, bool bWin)
	{
		// Only a win at or above the highest unlocked level advances nLv, capped at 1000. That
		// level's task is set to 1 only while it is still 0, so a task already at 2 is left alone.
		if (bWin && HippieManager.Instance.m_tPrewarData.nCurLv >= HippieManager.Instance.m_tUserData.nLv)
		{
			HippieManager.Instance.m_tUserData.nLv++;
			if (HippieManager.Instance.m_tUserData.nLv > 1000)
			{
				HippieManager.Instance.m_tUserData.nLv = 1000;
			}
			int nCurLv = HippieManager.Instance.m_tPrewarData.nCurLv;
			if (HippieManager.Instance.m_tUserData.vTask.Count >= nCurLv)
			{
				if (HippieManager.Instance.m_tUserData.vTask[nCurLv - 1] == 0)
				{
					HippieManager.Instance.m_tUserData.vTask[nCurLv - 1] = 1;
				}
			}
		}

		for (int i = 0; i < m_pList.childCount; i++)
		{
			GameObject.Destroy(m_pList.GetChild(i).gameObject);
		}
		// Destroy is deferred to the end of the frame, so DetachChildren empties the list right
		// away for the new tiles.
		m_pList.DetachChildren();

		for (int i = 0; i < tList.Count; i++)
		{
			AddItem(i, m_pList, tList[i]);
		}

		if (tList.Count <= 0)
		{
			m_pText.gameObject.SetActive(true);
		}

		if (!bWin)
		{
			m_pTitle1.gameObject.SetActive(false);
			m_pTitle2.gameObject.SetActive(true);
		}
	}

	void AddItem(int nIdx, Transform pList, OneItemData tData)
	{
		Sequence TScale = DOTween.Sequence();
		// Tile n appears after 0.2 + 0.1·n seconds, so the fourth tile (index 3) appears at 0.5 s.
		TScale.AppendInterval(0.2f + 0.1f * nIdx);
		TScale.AppendCallback(delegate
		{
			GameObject pJump = GameObject.Instantiate(Resources.Load("Prefabs/UI/OneItem") as GameObject);
			pJump.transform.SetParent(m_pList.transform, false);
			pJump.GetComponent<OneItem>().SetOneItem(tData);
			pJump.GetComponent<OneItem>().SetTouchBC(OnTouchItem);
			pJump.GetComponent<OneItem>().SetShowHalon();
		});
		// Closing the pop-up kills the tiles still to come.
		TScale.SetLink(gameObject);
	}

	public void OnTouchItem(GameObject pObj, OneItemData tData)
	{
	}
}
