/*
 * Pop-up that reports gold earned while away and closes either by dismissal or after a rewarded
 * ad. UpdateData sets the amount before display. Both exits clear the offline flag, stamp
 * nProfitTime with the current time, save and destroy the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OffLine : MonoBehaviour
{
    public Text m_pText;
	private int m_nGold = 0;

    // Use this for initialization
    void Start ()
    {
		HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/open", false);
	}

	public void UpdateData(int nGold)
	{
		m_nGold = nGold;
		m_pText.text = "+" + m_nGold.ToString() + "金币";
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

	public void OnClose()
	{
		HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/close", false);
		HippieManager.Instance.m_bShowOffLine = false;
		long nTime = HippieManager.Instance.m_pConfigManage.GetTime();
		HippieManager.Instance.m_tUserData.nProfitTime = nTime;
		HippieManager.Instance.m_SaveData.SaveJson();
		GameObject.Destroy(gameObject);
    }

	public void OnReceive()
	{
		HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click", false);
		// Gold is credited only inside the ad callback, so if that callback never runs the panel
		// stays open and nothing is added.
		HippieManager.Instance.m_pVideoAd.LoadExpressRewardAd(delegate
		{
			HippieManager.Instance.m_bShowOffLine = false;
			long nTime = HippieManager.Instance.m_pConfigManage.GetTime();
			HippieManager.Instance.m_tUserData.nGold += m_nGold;
			HippieManager.Instance.m_tUserData.nProfitTime = nTime;
			HippieManager.Instance.m_SaveData.SaveJson();
			GameObject.Destroy(gameObject);
		});
	}
}
