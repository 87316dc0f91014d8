/*
 * One row of a stats list: it wraps a OneItem and fills an HP bar plus three stat bars from the
 * hero data.
 */
using UnityEngine;
using UnityEngine.UI;

public class DPSItem : MonoBehaviour
{    
    public Transform m_pOneItem;
    public Text m_pHPText;
    public Image m_pHPImage;
    public Text m_pDPS_AText;
    public Image m_pDPS_AImage;
    public Text m_pDPS_DText;
    public Image m_pDPS_DImage;
    public Text m_pDPS_HText;
    public Image m_pDPS_HImage;
    
    private OneItemData m_tOneItemData;
    
    void Start()
    {}
    
    void Update()
    {        
    }

    //====================Get\Set============================
    public OneItemData GetOneItemData()
    {
        return m_tOneItemData;
    }
    
    /// <summary>
    /// Each stat bar is the hero value over the maximum the caller passes, so the top hero fills
    /// its bar: nDPS_A 300 with nMaxDPSA 1200 gives 0.25. The parameter order is A, H, D. The HP
    /// text shows only nCurHP, with the bar at nCurHP over nHP.
    /// </summary>
    public void SetOneItem(OneItemData tData,int nMaxDPSA,int nMaxDPSH,int nMaxDPSD)
    {
        m_tOneItemData = tData;
        
        m_pOneItem.GetComponent<OneItem>().SetOneItem(tData);

        m_pDPS_AText.text = tData.tHeroData.nDPS_A.ToString();
        m_pDPS_DText.text = tData.tHeroData.nDPS_D.ToString();
        m_pDPS_HText.text = tData.tHeroData.nDPS_H.ToString();

        m_pHPText.text = tData.tHeroData.nCurHP.ToString();

        m_pHPImage.fillAmount = tData.tHeroData.nCurHP / (float)(tData.tHeroData.nHP);

        m_pDPS_AImage.fillAmount = tData.tHeroData.nDPS_A / (float)nMaxDPSA;
        m_pDPS_DImage.fillAmount = tData.tHeroData.nDPS_D / (float)nMaxDPSD;                              
        m_pDPS_HImage.fillAmount = tData.tHeroData.nDPS_H / (float)nMaxDPSH;        
    }
}
