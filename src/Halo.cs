/*
 * Keeps the EffectData a halo badge was built with and, when tapped, shows its description or a
 * notice that the halo is not active yet.
 */
using UnityEngine;

public class Halo : MonoBehaviour {

    private EffectData m_tEffectData;

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void SetEffectData(EffectData tEffectData)
    {
        m_tEffectData = tEffectData;
    }

    public void OnShowTips()
    {
        string strDes = "需要两个以上光环才能激活！";
        // FormationUI only fills fValue when two or more heroes share the halo, so a non-positive
        // value means the halo is inactive.
        if (m_tEffectData.fValue <= 0)
        {
            HippieManager.Instance.ShowTextTips(strDes);
            return;
        }

        strDes = m_tEffectData.strDes;
        HippieManager.Instance.ShowTextTips(strDes);
    }
}
