/*
 * Battle statistics panel that lists each side's heroes, passing the team totals to each row, plus
 * up to five active halo effects per side. It subscribes to UI_DPS in Start and removes that
 * listener in OnDestroy. Each event clears and rebuilds both columns from m_tPrewarData, and
 * nothing is built while vHeroData is null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WarSituation : MonoBehaviour
{
	public Transform m_pSXList1;
    public Transform m_pSXList2;
    public Transform m_pHeroList1;
    public Transform m_pHeroList2;
	private UEventListener.EventListenerDelegate m_pUI_DPS;

	void Start ()
    {
		// The returned delegate is kept because removing the listener needs that same instance.
		m_pUI_DPS = ObjectEventDispatcher.dispatcher.addEventListener("UI_DPS", UpdateList);
		// This direct call fills the panel before the first event arrives.
		UpdateList(null);
	}

	void OnDestroy()
	{
		ObjectEventDispatcher.dispatcher.removeEventListener("UI_DPS", m_pUI_DPS);
	}

	void Update ()
    {
		
	}

	void UpdateList(UEvent e)
	{
		if (HippieManager.Instance.m_tPrewarData.vHeroData == null)
		{
			return;
		}

		UpdateHero();
		UpdateEnemy();
	}

	void UpdateHero()
	{
		ClearAllChild(m_pSXList1);
		ClearAllChild(m_pHeroList1);
		int nDpsA = 0;
		int nDpsH = 0;
		int nDpsD = 0;
		PrewarData tPrewarData = HippieManager.Instance.m_tPrewarData;
		// Totals are summed in a first pass so each row receives the team's A, H and D totals.
		// Slots with nId 0 are empty and are skipped in both passes.
		for (int i = 0; i < tPrewarData.vHeroData.Count; i++)
		{
			if (tPrewarData.vHeroData[i].nId > 0)
			{
				nDpsA += tPrewarData.vHeroData[i].nDPS_A;
				nDpsD += tPrewarData.vHeroData[i].nDPS_D;
				nDpsH += tPrewarData.vHeroData[i].nDPS_H;
			}
		}
		for (int i = 0; i < tPrewarData.vHeroData.Count; i++)
		{
			if (tPrewarData.vHeroData[i].nId > 0)
			{
				OneItemData pClone = HippieManager.Instance.m_pConfigManage.GetOneItemData((int)OBJITEM.HERO, tPrewarData.vHeroData[i].nId, tPrewarData.vHeroData[i].nLv, tPrewarData.vHeroData[i].nClass);
				// The live hero data replaces the config copy so the row shows battle figures;
				// nIndex is the 1-based slot.
				pClone.tHeroData = tPrewarData.vHeroData[i];
				pClone.nIndex = i + 1;
				GameObject pJump = GameObject.Instantiate(Resources.Load("Prefabs/UI/DPSItem") as GameObject);
				pJump.transform.SetParent(m_pHeroList1.transform, false);
				pJump.GetComponent<DPSItem>().SetOneItem(pClone, nDpsA, nDpsH, nDpsD);
			}
		}

		int nCount = 0;
		// Only the first five effects in dictionary order are shown, and return is enough because
		// the loop is the last step. Halo names index m_vStrGH with the key minus 1.
		foreach(KeyValuePair<int, EffectData> item in tPrewarData.vHeroGHEffect)
		{
			nCount += 1;
			if (nCount > 5)
			{
				return;
			}
			GameObject pJump = GameObject.Instantiate(Resources.Load("Prefabs/UI/C1") as GameObject);
			pJump.transform.SetParent(m_pSXList1.transform, false);
			pJump.transform.Find("Icon").Find("Text").GetComponent<Text>().text = HippieManager.Instance.m_pConfigManage.m_vStrGH[item.Key - 1];
			pJump.transform.Find("Count").GetComponent<Text>().text = "x" + item.Value.nCount.ToString();
			pJump.GetComponent<Halo>().SetEffectData(item.Value);
		}
	}

	void UpdateEnemy()
	{
		// Mirrors UpdateHero for the enemy columns, using vEnemyData and vEnemyGHEffect.
		ClearAllChild(m_pSXList2);
		ClearAllChild(m_pHeroList2);
		int nDpsA = 0;
		int nDpsH = 0;
		int nDpsD = 0;
		PrewarData tPrewarData = HippieManager.Instance.m_tPrewarData;
		for (int i = 0; i < tPrewarData.vEnemyData.Count; i++)
		{
			if (tPrewarData.vEnemyData[i].nId > 0)
			{
				nDpsA += tPrewarData.vEnemyData[i].nDPS_A;
				nDpsD += tPrewarData.vEnemyData[i].nDPS_D;
				nDpsH += tPrewarData.vEnemyData[i].nDPS_H;
			}
		}
		for (int i = 0; i < tPrewarData.vEnemyData.Count; i++)
		{
			if (tPrewarData.vEnemyData[i].nId > 0)
			{
				OneItemData pClone = HippieManager.Instance.m_pConfigManage.GetOneItemData((int)OBJITEM.HERO, tPrewarData.vEnemyData[i].nId, tPrewarData.vEnemyData[i].nLv, tPrewarData.vEnemyData[i].nClass);
				pClone.nIndex = i + 1;
				pClone.tHeroData = tPrewarData.vEnemyData[i];
				GameObject pJump = GameObject.Instantiate(Resources.Load("Prefabs/UI/DPSItem") as GameObject);
				pJump.transform.SetParent(m_pHeroList2.transform, false);
				pJump.GetComponent<DPSItem>().SetOneItem(pClone, nDpsA, nDpsH, nDpsD);
			}
		}

		int nCount = 0;
		foreach(KeyValuePair<int, EffectData> item in tPrewarData.vEnemyGHEffect)
		{
			nCount += 1;
			if (nCount > 5)
			{
				return;
			}
			GameObject pJump = GameObject.Instantiate(Resources.Load("Prefabs/UI/C1") as GameObject);
			pJump.transform.SetParent(m_pSXList2.transform, false);
			pJump.transform.Find("Icon").Find("Text").GetComponent<Text>().text = HippieManager.Instance.m_pConfigManage.m_vStrGH[item.Key - 1];
			pJump.transform.Find("Count").GetComponent<Text>().text = "x" + item.Value.nCount.ToString();
			pJump.GetComponent<Halo>().SetEffectData(item.Value);
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so childCount is read once and DetachChildren
	/// clears the hierarchy immediately, which lets new rows be added in the same frame. A null
	/// transform does nothing.
	/// </summary>
	public void ClearAllChild(Transform transform)
	{
		if (transform == null)
		{
			return;
		}
		int childCount = transform.childCount;
		for (int i = 0; i < childCount; ++i)
		{
			GameObject.Destroy(transform.GetChild(i).gameObject);
		}
		transform.DetachChildren();
	}
}
