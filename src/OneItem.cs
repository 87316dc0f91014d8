/*
 * One tile that shows an item or hero and, during battle, counts up an accumulated attack value
 * before releasing it. Callers feed damage through OnAddAttack, and Update animates the label from
 * the current value to the target. When the count-up finishes, Update either heals (water-halo
 * heroes) or attacks the boss; both effects fix their number at launch and apply it when the AddNL
 * projectile arrives. SetOneItem must run before anything that reads m_tOneItemData, and
 * SetTouchBC wires taps to the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OneItem : MonoBehaviour
{
    public Image m_pClass;
    public Image m_pClass2;
    public Image m_pIcon;
    public Image m_pSelection;
    public Text m_pName;
    public Text m_pLv;
    public Text m_pCount;

	private OneItemData m_tOneItemData;
    private UEventListener.OneItemTouchDelegate m_pOneItemTouchDelegate;
	private int m_nCurAttack = 0;
	private int m_nMaxAttack = 0;
	/// <summary>
	/// Progress of the count-up, from 0 to 1. m_fAdd_Sp is added each frame, so at the default 0.02
	/// the animation lasts about 50 frames.
	/// </summary>
	private float m_fAdd_S = 0.0f;
	private float m_fAdd_Sp = 0.02f;

	void Start ()
    {
		m_nCurAttack = 0;
	}

    void Update()
    {
		if (m_nMaxAttack > m_nCurAttack)
		{
			m_fAdd_S += m_fAdd_Sp;

			// Example: current 0, target 200 and progress 0.25 show 50. At progress 1 the label is
			// cleared and the whole target is released; m_nMaxAttack is kept here, and only
			// OnAttack resets both counters.
			int nSub = m_nMaxAttack - m_nCurAttack;
			m_pCount.text = string.Format("{0}", Mathf.FloorToInt(m_nCurAttack + nSub * m_fAdd_S));
			if (m_fAdd_S >= 1)
			{
				m_nCurAttack = m_nMaxAttack;
				m_fAdd_S = 0;

				m_pCount.text = "";
				// Water-halo heroes heal with the accumulated value instead of hitting the boss.
				if (m_tOneItemData.tHeroData.nHalon1 == (int)HEROGH.HALO_WATER)
				{
					OnAddHP();
				}
				else
				{
					OnAttackBoss();
				}
			}
		}
	}

	public OneItemData GetOneItemData()
    {
        return m_tOneItemData;
    }

    /// <summary>
    /// Types 1 and 2 show a stack count with class colour 1. Heroes use their own class colour and
    /// level, and a positive nSubType also reveals the SX node with the sprite loaded from
    /// UI/&lt;nAttribute&gt;.
    /// </summary>
    public void SetOneItem(OneItemData tData)
    {
        m_tOneItemData = tData;

		if (m_tOneItemData.nMainType == 1)
        {
			m_pCount.gameObject.SetActive(true);
			m_pCount.text = "x" + m_tOneItemData.nCount.ToString();
            m_pClass.color = HippieManager.Instance.m_pConfigManage.GetClassColor(1);
        }
		else if (m_tOneItemData.nMainType == 2)
		{
			m_pCount.gameObject.SetActive(true);
			m_pCount.text = "x" + m_tOneItemData.nCount.ToString();
			m_pClass.color = HippieManager.Instance.m_pConfigManage.GetClassColor(1);
		}
        else if (m_tOneItemData.nMainType == (int)OBJITEM.HERO)
        {
			m_pClass.color = HippieManager.Instance.m_pConfigManage.GetClassColor(m_tOneItemData.tHeroData.nClass);
			m_pLv.text = "Lv" + m_tOneItemData.tHeroData.nLv.ToString();
			if (m_tOneItemData.nSubType > 0)
			{
				m_pLv.gameObject.SetActive(true);
				Transform pIcon = transform.Find("SX");
				pIcon.gameObject.SetActive(true);
				pIcon.Find("Text").GetComponent<Text>().text = "";
				pIcon.Find("Icon").GetComponent<Image>().sprite = Resources.Load(string.Format("UI/{0}", m_tOneItemData.tHeroData.nAttribute), typeof(Sprite)) as Sprite;
			}
		}


		// The second background is the class colour at 20% alpha.
		Color pColor = m_pClass.color;
        pColor.a = 0.2f;
        m_pClass2.color = pColor;

		m_pName.text = m_tOneItemData.strName;
        Sprite pIcon2 = Resources.Load(tData.strIcon, typeof(Sprite)) as Sprite;
        // The prefab's sprite is kept when the icon path fails to load.
        if (pIcon2)
        {
            m_pIcon.sprite = pIcon2;
        }
    }

    public void OnTouch()
    {
        if (m_pOneItemTouchDelegate != null)
        {
            HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click", false);
            m_pOneItemTouchDelegate(this.gameObject, m_tOneItemData);
        }
    }

    public void SetTouchBC(UEventListener.OneItemTouchDelegate pOneItemTouchDelegate)
    {
        m_pOneItemTouchDelegate = pOneItemTouchDelegate;
    }

    public void setShowSelection(bool bSelection)
    {
        if (m_pSelection)
        {
            m_pSelection.gameObject.SetActive(bSelection);
        }
    }

    public void setShowName(bool bShow)
    {
        m_pName.gameObject.SetActive(bShow);
    }

	public void SetHideGG()
	{
		Transform pGH1 = transform.Find("GG1");
		Transform pGH2 = transform.Find("GG2");
		pGH1.gameObject.SetActive(false);
		pGH2.gameObject.SetActive(false);
	}

	/// <summary>
	/// Halo labels index m_vStrGH with nHalon minus 1, so 0 means no halo. The second label appears
	/// only when the first one exists.
	/// </summary>
	public void SetShowHalon()
	{
		if (m_tOneItemData.tHeroData.nHalon1 > 0)
		{
			Transform pGH1 = transform.Find("GG1");
			pGH1.gameObject.SetActive(true);
			pGH1.Find("Text").GetComponent<Text>().text = HippieManager.Instance.m_pConfigManage.m_vStrGH[m_tOneItemData.tHeroData.nHalon1 - 1];
			if (m_tOneItemData.tHeroData.nHalon2 > 0)
			{
				Transform pGH2 = transform.Find("GG2");
				pGH2.gameObject.SetActive(true);
				pGH2.Find("Text").GetComponent<Text>().text = HippieManager.Instance.m_pConfigManage.m_vStrGH[m_tOneItemData.tHeroData.nHalon2 - 1];
			}
		}
	}

	/// <summary>
	/// Each new increment re-rolls the per-frame speed, so the count-up takes roughly 33 to 100
	/// frames.
	/// </summary>
	public void OnAddAttack(int nAdd)
	{
		m_fAdd_Sp = Random.Range(0.01f, 0.03f);
		m_nMaxAttack += nAdd;
	}

	/// <summary>
	/// Zeroing both counters stops the Update count-up and starts a fresh accumulation.
	/// </summary>
	public void OnAttack()
	{
		m_nCurAttack = 0;
		m_nMaxAttack = 0;
		m_pCount.text = "";
	}

	public int GetMaxAttack()
	{
		return m_nMaxAttack;
	}

	/// <summary>
	/// Bonuses are rolled on the accumulated value, and the name of the last bonus applied is
	/// shown. The projectile flies to two units above the boss, and damage is dealt when it
	/// arrives.
	/// </summary>
	void OnAttackBoss()
	{
		HeroData tHeroData = m_tOneItemData.tHeroData;
		int nMaxAttack = m_nMaxAttack;
		string strTips = "";
		EffectData tCrit = HippieManager.Instance.m_pConfigManage.GetHaloValue((int)HEROGH.HALO_DT, false);
		// Random.Range(0, 100) returns 0 to 99 and the test is <=, so a crit value of 10 succeeds
		// on 11 of 100 rolls. A crit doubles the damage and a rage value adds its percentage on
		// top: 100 becomes 200, then 250 with a value of 25.
		if (tCrit.fValue > 0 && Random.Range(0, 100) <= tCrit.fValue)//会心一击
		{
			strTips = "暴击";
			nMaxAttack *= 2;
			EffectData tRage = HippieManager.Instance.m_pConfigManage.GetHaloValue((int)HEROGH.HALO_SL, false);
			if (tRage.fValue > 0)
			{
				strTips = "狂暴";
				nMaxAttack += (int)(nMaxAttack * tRage.fValue / 100);
			}
		}
		// This roll is independent and multiplies by 11 after any crit; its label replaces the
		// crit label.
		EffectData tDA = HippieManager.Instance.m_pConfigManage.GetHaloValue((int)HEROGH.HALO_DA, false);
		if (tDA.fValue > 0 && Random.Range(0, 100) <= tDA.fValue)
		{
			strTips = "致残";
			nMaxAttack *= 11;
		}
		ShowTextTips(strTips, tHeroData.nAttribute);

		Vector3 vTar = HippieManager.Instance.m_pBoss.transform.position;
		vTar.y += 2;
		HippieManager.Instance.AddNL(tHeroData.nAttribute, transform.position, vTar, delegate
		{
			HippieManager.Instance.m_pBoss.OnTakeDamage(transform, nMaxAttack, tHeroData.nAttribute);
		});
	}

	/// <summary>
	/// Healing adds any blessing percentage, scales the result by the team's attribute matchup
	/// against the boss, and passes it to OnAttackLM as a negative amount.
	/// </summary>
	void OnAddHP()
	{
		string strTips = "治疗";
		HeroData tHeroData = m_tOneItemData.tHeroData;
		int nMaxAttack = m_nMaxAttack;
		Vector3 vEnd = HippieManager.Instance.m_pBattleUI.m_pHPP_Text.transform.position;
		vEnd.x -= 4;

		EffectData tBlessing = HippieManager.Instance.m_pConfigManage.GetHaloValue((int)HEROGH.HALO_ZF, false);
		if (tBlessing.fValue > 0)
		{
			strTips = "祝福";
			nMaxAttack += (int)(nMaxAttack * tBlessing.fValue/100);
		}
		ShowTextTips(strTips, tHeroData.nAttribute);

		// Each team hero adds 0.6 when it equals GetKJAttribute of the boss, 1.4 when it equals
		// GetKZAttribute, and 1.0 otherwise. The sum divided by six is the multiplier: two 1.4
		// heroes and four 1.0 heroes give 6.8 / 6, so 300 heals 340. An empty team gives 0.
		float fRate = 0;
		for (int i = 0;i < HippieManager.Instance.m_tPrewarData.vHeroData.Count;i++)
		{
			if (HippieManager.Instance.m_pConfigManage.GetKJAttribute(HippieManager.Instance.m_tPrewarData.tBossData.nAttribute) == HippieManager.Instance.m_tPrewarData.vHeroData[i].nAttribute)
			{
				fRate += 0.6f;
			}
			else if (HippieManager.Instance.m_pConfigManage.GetKZAttribute(HippieManager.Instance.m_tPrewarData.tBossData.nAttribute) == HippieManager.Instance.m_tPrewarData.vHeroData[i].nAttribute)
			{
				fRate += 1.4f;
			}
			else
			{
				fRate += 1.0f;
			}
		}
		nMaxAttack = (int)(nMaxAttack * fRate / 6);

		HippieManager.Instance.AddNL(tHeroData.nAttribute, transform.position, vEnd, delegate
		{
			HippieManager.Instance.m_pBattleUI.OnAttackLM(false, -nMaxAttack, tHeroData.nAttribute);
		});
	}

	/// <summary>
	/// Spawns a floating label under the Canvas at the icon, coloured by attribute. It scales to
	/// 1.1, waits a second, fades over 0.6 s and destroys itself; the jump is outside the sequence,
	/// so it runs alongside the scale.
	/// </summary>
	void ShowTextTips(string strData, int n5H)
	{
		Transform tCanvas = GameObject.Find("Canvas").transform;
		GameObject prefab = Resources.Load("Prefabs/UI/Battle/HareText2") as GameObject;
		GameObject pTipsText = GameObject.Instantiate(prefab);
		pTipsText.transform.SetParent(tCanvas, false);
		Vector3 vv = m_pIcon.transform.position;
		pTipsText.transform.position = vv;
		pTipsText.GetComponent<Text>().text = strData;
		pTipsText.GetComponent<Text>().color = HippieManager.Instance.m_pConfigManage.Get5HColor(n5H);

		Sequence TScale = DOTween.Sequence();
		TScale.Append(pTipsText.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f));
		pTipsText.transform.DOJump(vv, 1f, 1, 0.5f);
		TScale.AppendInterval(1);
		TScale.AppendCallback(delegate
		{
			pTipsText.GetComponent<Text>().DOFade(0, 0.6f).OnComplete(delegate
			{
				GameObject.Destroy(pTipsText);
			});
		});
	}
}
