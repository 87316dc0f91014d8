/*
 * A reward pop-up: UpdateList clears the grid and spawns one OneItem per entry, staggered in time,
 * and tapping an item does nothing. Opening and closing play their sounds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Congratulations : MonoBehaviour
{
    public Transform m_pList;

    void Start()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/open",false);                
    }
    
    void Update()
    {
        
    }
    

    //UI按钮
    public void OnClose()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/close",false);
        Destroy(this.gameObject);              
    }

    //更新列表
    public void UpdateList(List<OneItemData> tList)
    {        
        for (int i = 0; i < m_pList.childCount; i++)
        {
            Destroy(m_pList.GetChild(i).gameObject);
        }        
        // Detaching empties the list at once, since Destroy is deferred to the end of the frame.
        m_pList.DetachChildren();

        for (int i = 0; i < tList.Count; i++)
        {            
            AddItem(i, m_pList, tList[i]);
        }
    }

    private void AddItem(int nIdx, Transform pList, OneItemData tData)
    {
        Sequence sequence = DOTween.Sequence();
        // Item n appears 0.2 + 0.1 × n seconds after the call, so the fourth item, index 3,
        // appears at 0.5 seconds.
        sequence.AppendInterval(0.2f + nIdx * 0.1f);            
        sequence.AppendCallback(delegate(){
            
            GameObject OneItem = Instantiate(Resources.Load("Prefabs/UI/OneItem") as GameObject);                        
            OneItem.transform.SetParent(m_pList.transform, false);
            OneItem.GetComponent<OneItem>().SetOneItem(tData);
            OneItem.GetComponent<OneItem>().SetTouchBC(OnTouchItem);
            OneItem.GetComponent<OneItem>().SetShowHalon();            
        });
        // Closing the pop-up kills the items still to come.
        sequence.SetLink(gameObject);
    }


    public void OnTouchItem(GameObject pObj, OneItemData tData)
    {        
        
    }
}
