/*
 * A picker that lists the user's heroes not already in the current lineup. A caller passes a tap
 * callback to SetOneItemTouchDelegate, which stores it and builds the list. Tapping an item
 * forwards it to that callback and then closes and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChoiceHeroList : MonoBehaviour
{
    public Transform m_pList;
    public Transform m_pScroll;
    public int m_nHeroID;

    private UEventListener.OneItemTouchDelegate m_pOneItemTouchDelegate;
    
    void Start()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/open",false);
    }
    
    void Update()
    {
        
    }

    //当前阵容有无此英雄
    private bool IsCurHero(int nID, int nUid)
    {
        // True when a lineup slot holds this exact uid, or when any slot above zero holds a hero
        // with the same nId, so other copies of a lineup hero are hidden too.
        bool bIs = false;
        for (int i = 0; i < HippieManager.Instance.m_tUserData.vCurHeroID.Count; i++)
        {
            int nCUID = HippieManager.Instance.m_tUserData.vCurHeroID[i];
            if(nCUID == nUid)
            {
                bIs = true;
                break;
            }

            if(nCUID > 0)
            {
                SaveHeroData tData = HippieManager.Instance.GetSaveHeroData(nCUID);
                if(nID == tData.nId)
                {
                    bIs = true;
                    break;
                }
            }                    
        }
        return bIs;
    }

    private void UpdateList()
    {
        ClearAllChild(m_pList.transform);

        //排序
        HippieManager.Instance.m_tUserData.vHeroData.Sort(delegate(SaveHeroData x, SaveHeroData y){
            return  x.nId.CompareTo(y.nId);
        });

        // The sort above reorders the user's vHeroData in place by nId, so the stored order
        // changes as well.
        for (int i = 0; i < HippieManager.Instance.m_tUserData.vHeroData.Count; i++)
        {
            SaveHeroData tData = HippieManager.Instance.m_tUserData.vHeroData[i];
            if(!IsCurHero(tData.nId,tData.nUid))
            {
                GameObject OneItem = Instantiate(Resources.Load("Prefabs/UI/OneItem") as GameObject);
                OneItem.transform.SetParent(m_pList.transform, false);
                OneItemData tOneItemData = HippieManager.Instance.m_pConfigManage.GetOneItemData(tData);
                OneItem.GetComponent<OneItem>().SetOneItem(tOneItemData);
                OneItem.GetComponent<OneItem>().SetTouchBC(OnTouchItem);
                OneItem.GetComponent<OneItem>().SetShowHalon();
            }            
        }
        
        //补充空白
        int nLen = 20 - m_pList.transform.childCount;
        // Pads with transparent Image objects up to 20 children, so 7 listed heroes get 13 blanks.
        // The count holds because ClearAllChild detached the old children.
        if(nLen > 0)
        {
            for (int i = 0; i < nLen; i++)
            {
                GameObject obj = new GameObject();
                obj.AddComponent<Image>();
                // Assigning parent this way keeps the world scale, so the local scale is reset to
                // 1 afterwards.
                obj.transform.parent = m_pList.transform;                
                obj.transform.localScale = new Vector3(1,1,1);
                obj.GetComponent<Image>().color = new Color(0,0,0,0);
            }
        }

        m_pScroll.GetComponent<ScrollRect>().verticalNormalizedPosition = 1.0f;
    }

    //事件
    //////////////////////////////////////////////////
    public void SetOneItemTouchDelegate(UEventListener.OneItemTouchDelegate pOneItemTouchDelegate,int nHeroID)
    {
        m_pOneItemTouchDelegate = pOneItemTouchDelegate;
        m_nHeroID = nHeroID;        
        this.UpdateList();
    }

    public void ClearAllChild(Transform transform)
    {
        if(transform == null)
        {
            return;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
        // Destroy waits until the end of the frame, so detaching is what makes childCount drop to
        // zero right away.
        transform.DetachChildren();
    }

    public void OnTouchItem(GameObject pObj, OneItemData tData)
    {        
        // A null callback is skipped, and the panel closes either way.
        m_pOneItemTouchDelegate?.Invoke(pObj, tData);
        OnClose();
    }
    //UI按钮
    public void OnClose()
    {
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/close",false);
        Destroy(this.gameObject);  
    }
}
