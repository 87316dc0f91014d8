/*
 * Row in the task list showing a boss to defeat, its gold reward and a nested OneItem tile. The
 * owner must set m_nId and m_nState before calling SetOneItem, because that call reads both. Taps
 * go to the delegate set by SetTouchBC.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskItem : MonoBehaviour
{
    public Transform m_pBtn;
    public Text m_pTextState;
    public Text m_pNameText;
    public Text m_pGoldText;
    public Transform m_pOneItem;
    private OneItemData m_tOneItemData;
    private UEventListener.OneItemTouchDelegate m_pOneItemTouchDelegate;
    public int m_nId;
    public int m_nState; //0未完成，1完成，2已经领取

    void Start ()
    {
		
	}
	
	void Update ()
    {
		
	}

    public OneItemData GetOneItemData()
    {
        return m_tOneItemData;
    }

    public void SetOneItem(OneItemData tData)
    {
        m_tOneItemData = tData;
        
		m_pNameText.text = "击败" + tData.strName;

		m_pGoldText.text = HippieManager.Instance.m_pConfigManage.GetTaskGold(m_nId).ToString();

		m_pOneItem.GetComponent<OneItem>().SetOneItem(m_tOneItemData);

		// Only state 1 shows the claim button. The other states hide it and set a status text,
		// while state 1 leaves m_pTextState unchanged.
		if (m_nState == 0)
		{
			m_pBtn.gameObject.SetActive(false);
			m_pTextState.text = "未完成";
		}
		else if (m_nState == 1)
		{
			m_pBtn.gameObject.SetActive(true);
		}
		else if (m_nState == 2)
		{
			m_pBtn.gameObject.SetActive(false);
			m_pTextState.text = "已领取";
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
}
