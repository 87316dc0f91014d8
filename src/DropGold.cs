/*
 * A coin effect: Awake hides the image, and Start fades and scales it in over 0.2 seconds while it
 * hops to a random nearby point. After 0.2 more seconds, PlayBezier flies it along a curve to
 * m_posEnd in 0.5 seconds. On arrival it is destroyed, a coin sound plays and CheckGold runs.
 * m_posEnd has to be set before Start, that is, right after instantiation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DropGold : MonoBehaviour
{
    public Vector3 m_posEnd;

    void Awake()
    {
        Color mColor = this.GetComponent<Image>().color;
        mColor.a = 0;
        this.GetComponent<Image>().color = mColor;
        this.transform.localScale = new Vector3(0,0,0);
    }

    // Start is called before the first frame update
    void Start()
    {
        float fTime = 0.2f;

        this.GetComponent<Image>().DOColor(new Color(1,1,1,1), fTime);        
        this.transform.DOScale(new Vector3(1,1,1), fTime);

        Vector3 pos = this.transform.position;
        pos.x += Random.Range(-0.2f,0.2f);
        pos.y += Random.Range(-0.1f,0.1f);
        pos.z = 0;

        Sequence sequence = DOTween.Sequence();        
        sequence.Append(this.transform.DOJump(pos, 0.5f, 1, 0.3f));    
        sequence.AppendInterval(0.2f);
        sequence.OnComplete(delegate() 
        {  
            PlayBezier();
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void PlayBezier()
    {  
        Vector3 p0 = this.transform.position;
        p0.z = 0;

        Vector3 p2 = m_posEnd;

        // Ten waypoints: the first is the start, the last is the target, and waypoints 1 to 8
        // sample the curve at t = 0.1 to 0.8. Each move takes 0.05 seconds, for 0.5 seconds in
        // all.
        int nCount = 10;
        List<Vector3> vList = new List<Vector3>();
        List<Vector3> vP = new List<Vector3>();

        float fDis = Vector3.Distance(p2,p0);
        
        vP.Add(p0);
        // The control point is the midpoint raised or lowered by up to 0.1, with z at 0.
        vP.Add(new Vector3((p0.x + p2.x) / 2f, (p0.y + p2.y) / 2f + Random.Range(-0.1f,0.1f)));
        vP.Add(p2);    
    
        float fTime = 0.5f;

        for (int t = 0; t < nCount; t++)
        {                                   
            if(t == nCount - 1)
            {
                vList.Add(p2);
            }
            else if(t == 0)
            {
                vList.Add(p0);
            }
            else
            {
                Vector3 pab = Bezier((float)t / nCount , vP);
                vList.Add(pab);
            }         
        }

        Sequence sequence = DOTween.Sequence();
                    
        if(vList.Count == nCount)
        {
            for (int t = 0; t < vList.Count; t++)
            {                             
                sequence.Append(this.transform.DOMove(vList[t], fTime/nCount));
            }            

            sequence.OnComplete(delegate(){
                Destroy(this.gameObject); 
                HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/UI/coin2",false);
                HippieManager.Instance.CheckGold();
            });
        }
    }

    /// <summary>
    /// Repeatedly blends each neighbouring pair by t until one point is left. Points (0,0), (1,1),
    /// (2,0) at t 0.5 give (0.5,0.5) and (1.5,0.5), then (1,0.5). Each control segment is drawn in
    /// yellow in the editor. It needs at least one point.
    /// </summary>
    public Vector3 Bezier(float t, List<Vector3> p)
    {
        if(p.Count < 2)
        {
            return p[0];
        }

        List<Vector3> vP = new List<Vector3>();
        for (int i = 0; i < p.Count - 1; i++)
        {
            Debug.DrawLine(p[i],p[i+1],Color.yellow);                   
            Vector3 pab1 = (1 - t) * p[i] + t * p[i + 1];
            vP.Add(pab1);
        }
        
        return Bezier(t,vP);
    }   
}
