/*
 * Task list panel rebuilt from the saved vTask states, one TaskItem per entry with the matching
 * boss as its picture. Claiming a task sets its state to 2, adds its gold, saves and rebuilds the
 * whole list.
 */
using UnityEngine;
using UnityEngine.UI;

public class TaskUI : MonoBehaviour
{
	public Transform m_pList;
	public Transform m_pScroll;

    void Start ()
    {
        UpdateList();
    }

	void UpdateList()
	{
		for (int i = 0; i < m_pList.transform.childCount; i++)
		{
			GameObject.Destroy(m_pList.transform.GetChild(i).gameObject);
		}
		m_pList.transform.DetachChildren();

		for (int i = 0; i < HippieManager.Instance.m_tUserData.vTask.Count; i++)
		{
			GameObject pItem1 = GameObject.Instantiate(Resources.Load("Prefabs/UI/TaskItem") as GameObject);
			pItem1.transform.SetParent(m_pList.transform, false);

			// Task ids are 1-based: entry i maps to boss i + 1 and to vTask[nId - 1].
			int nId = i + 1;
			HeroData tHeroData = HippieManager.Instance.m_pConfigManage.GetBossData(nId);
			OneItemData pClone = HippieManager.Instance.m_pConfigManage.GetOneItemData((int)OBJITEM.HERO, tHeroData.nId, tHeroData.nLv, tHeroData.nClass);

			pItem1.GetComponent<TaskItem>().m_nId = nId;
			pItem1.GetComponent<TaskItem>().m_nState = HippieManager.Instance.m_tUserData.vTask[i];
			pItem1.GetComponent<TaskItem>().SetTouchBC(OnTouchItem);
			pItem1.GetComponent<TaskItem>().SetOneItem(pClone);
		}

		// Pads the list with transparent Images up to three rows. The destroyed rows were already
		// detached, so childCount counts only the new ones.
		int nGrid = 3 - m_pList.transform.childCount;
		if (nGrid > 0)
		{
			for (int i = 0; i < nGrid; i++)
			{
				GameObject pNull = new GameObject();
				pNull.AddComponent<Image>();
				pNull.transform.parent = m_pList.transform;
				pNull.GetComponent<Image>().color = new Color(0, 0, 0, 0);
			}
		}

		// Scrolls back to the top after each rebuild.
		m_pScroll.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
	}
 
    void Update ()
    {
		
	}

	public void OnTouchItem(GameObject pObj, OneItemData tData)
	{
		Debug.Log("ZCOnTouchItem");
		int nId = pObj.GetComponent<TaskItem>().m_nId;
		HippieManager.Instance.m_tUserData.vTask[nId - 1] = 2;
		HippieManager.Instance.m_tUserData.nGold += HippieManager.Instance.m_pConfigManage.GetTaskGold(nId);
		HippieManager.Instance.m_SaveData.SaveJson();

		UpdateList();
	}
}
