/*
 * Shows one boss row in a list and forwards touches on it. SetOneItem stores the row data, passes
 * it to the OneItem child, and fills in the name, class colour and halo text. It then picks the
 * row's state by comparing m_nId with the player's level, so m_nId must be set before SetOneItem
 * is called. OnTouch hands the row and its data to whatever callback SetTouchBC stored.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ZCItem : MonoBehaviour
{
    public Transform m_pOneItem;
    public Transform m_pBtn;
    public Text m_pTips;
    public Text m_pName;
    public Text m_pDes;
    public Text m_pNew;

    OneItemData m_tOneItemData;

    public int m_nId;

    UEventListener.OneItemTouchDelegate m_pOneItemTouchDelegate = null;

	// Use this for initialization
	void Start()
    {
	    
	}
	
	// Update is called once per frame
	void Update()
    {
	    	
	}

    public OneItemData GetOneItemData()
    {
        return m_tOneItemData;
    }

    public void SetOneItem(OneItemData tData)
    {
        m_tOneItemData = tData;

        m_pOneItem.GetComponent<OneItem>().SetOneItem(m_tOneItemData);

        // nClass is one-based here, so class 3 reads entry 2 of m_vStrClass.
        m_pName.text = HippieManager.Instance.m_pConfigManage.m_vStrClass[m_tOneItemData.tHeroData.nClass - 1] + "的" + m_tOneItemData.tHeroData.strName;
        m_pName.color = HippieManager.Instance.m_pConfigManage.GetClassColor(m_tOneItemData.tHeroData.nClass);

        // nHalon1 is also one-based, so halo 1 reads the first halo row.
        CSVHaloData tCSVHaloData = HippieManager.Instance.m_pConfigManage.m_vCSVHaloData[m_tOneItemData.tHeroData.nHalon1 - 1];

        m_pDes.text = tCSVHaloData.strDes;

        // Only the row whose id equals the player's level is marked new. At level 1 its button
        // image also pulses, 2.6 seconds per cycle, until the row is destroyed.
        if (m_nId == HippieManager.Instance.m_tUserData.nLv)
        {
            m_pNew.gameObject.SetActive(true);

            if (HippieManager.Instance.m_tUserData.nLv == 1)
            {
                m_pBtn.Find("Image").gameObject.SetActive(true);

                Sequence seq = DOTween.Sequence();
                seq.Append(m_pBtn.Find("Image").DOScale(1.5f,1.3f));
                seq.Append(m_pBtn.Find("Image").DOScale(1f,1.3f));
                seq.SetLoops(-1);
                seq.SetLink(gameObject);
            }
        }
        else if (m_nId == HippieManager.Instance.m_tUserData.nLv + 1)
        {
            m_pNew.gameObject.SetActive(false);
            m_pBtn.gameObject.SetActive(false);
            m_pTips.gameObject.SetActive(true);
        }
        else
        {
            m_pNew.gameObject.SetActive(false);
        }
    }

    public void OnTouch()
    {
        // With no callback stored, a touch does nothing, and no click sound plays either.
        if (m_pOneItemTouchDelegate != null)
        {
            HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/click", false);
            m_pOneItemTouchDelegate(this.gameObject, m_tOneItemData);
        }
    }

    public void SetTouchBC(UEventListener. OneItemTouchDelegate pOneItemTouchDelegate)
    {
        m_pOneItemTouchDelegate = pOneItemTouchDelegate;
    }
}
