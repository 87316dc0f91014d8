/*
 * Shop panel whose prices scale with the player level: an ad-rewarded gold pack of nLv×1000 and a
 * chest costing nLv×500 gold. Each purchase credits the user data, shows the rewards through
 * OnCongratulations, saves, and broadcasts UI_UpdateGold so gold displays refresh. UpdateUI runs
 * only in Start, so the labels do not follow level changes while the panel is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour
{
    void Start ()
    {
		UpdateUI();
	}

	void UpdateUI()
	{
		int nLv = HippieManager.Instance.m_tUserData.nLv;
		Transform pJB = transform.Find("JB");
		Transform pBG = transform.Find("BG");
		pJB.Find("GoldCount").GetComponent<Text>().text = "+" + (nLv * 1000).ToString();
		Transform pBGText = pBG.Find("Text");
		Transform pContent = pBG.Find("Content");
		Transform pGoldText = pBG.Find("Gold").Find("Text");
		pBGText.GetComponent<Text>().text = nLv.ToString() + "级补给宝箱";
		pContent.GetComponent<Text>().text = "机率获得：金币，升级素材，" + nLv.ToString() + "级英雄";
		pGoldText.GetComponent<Text>().text = "-" + (nLv * 500).ToString();
	}
	
	void Update ()
    {
		
	}

    public void OnBuyGold()
    {
		HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click", false);
		// The gold is granted through OnAD inside the ad callback.
		HippieManager.Instance.m_pVideoAd.LoadExpressRewardAd(delegate
		{
			HippieManager.Instance.ShowTextTips("购买金币！");
			OnAD();
		});
	}

	public void OnAD()
	{
		int nCount = HippieManager.Instance.m_tUserData.nLv * 1000;
		HippieManager.Instance.m_tUserData.nGold += nCount;
		HippieManager.Instance.m_SaveData.SaveJson();

		// A type-1 item whose count is set to the amount stands for the gold in the reward list.
		OneItemData pOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData(1, 1, 1, 1);
		pOneItemData.nCount = nCount;
		List<OneItemData> vList = new List<OneItemData>();
		vList.Add(pOneItemData);
		HippieManager.Instance.OnCongratulations(vList);
		ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("UI_UpdateGold", null), this);
	}

	public void OnBuyBX()
	{
		HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click", false);
		int nCount = HippieManager.Instance.m_tUserData.nLv * 500;
		if (HippieManager.Instance.m_tUserData.nGold < nCount)
		{
			HippieManager.Instance.ShowTextTips("金币不够！");
			return;
		}
		HippieManager.Instance.m_tUserData.nGold -= nCount;

		// One of five chest slots, chosen at random, holds a random hero at the player's level.
		// Each of the other four rolls 1 to 99: 1 to 59 gives gold (59 in 99), and anything else
		// gives materials.
		int nHeroId = HippieManager.Instance.m_pConfigManage.m_vHeroID[Random.Range(0, HippieManager.Instance.m_pConfigManage.m_vHeroID.Count)];
		int nLv = HippieManager.Instance.m_tUserData.nLv;
		int nCount2 = 1;
		List<OneItemData> vList = new List<OneItemData>();
		int nRandom = Random.Range(0, 5);
		for (int i = 0;i < 5;i++)
		{

			if (i == nRandom)
			{
				SaveHeroData tSaveHeroData = HippieManager.Instance.m_SaveData.AddHeroData(nHeroId, nLv, nCount2);
				vList.Add(HippieManager.Instance.m_pConfigManage.GetOneItemData(tSaveHeroData));
			}
			else
			{
				int nR1 = Random.Range(1, 100);
				if (nR1 < 60)
				{
					// A gold slot pays 4 to 10% of the price; at level 10 the price is 5000 and
					// the gold is 200 to 500.
					int nJinbi = (int)(nCount * Random.Range(0.04f, 0.1f));
					HippieManager.Instance.m_tUserData.nGold += nJinbi;
					OneItemData pOne = HippieManager.Instance.m_pConfigManage.GetOneItemData(1, 1, 1, 1);
					pOne.nCount = nJinbi;
					vList.Add(pOne);
				}
				else
				{
					// The material id is 1 to 5 and the count 1 to nLv, because integer
					// Random.Range excludes its upper bound.
					int nID = Random.Range(1, 6);
					int nCount3 = Random.Range(1, HippieManager.Instance.m_tUserData.nLv + 1);
					HippieManager.Instance.m_SaveData.AddMaterialCount(nID, nCount3);
					OneItemData pOne = HippieManager.Instance.m_pConfigManage.GetOneItemData(2, nID, 1, 1);
					pOne.nCount = nCount3;
					vList.Add(pOne);
				}
			}
		}

		HippieManager.Instance.OnCongratulations(vList);
		HippieManager.Instance.m_SaveData.SaveJson();
		ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("UI_UpdateGold", null), this);
	}
}
