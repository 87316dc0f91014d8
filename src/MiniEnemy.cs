/*
 * Drives one wandering enemy. Each frame it picks a target in GameScene's player container, faces
 * it, drifts toward it horizontally and eases its height toward it. It is destroyed once it leaves
 * x ±21. The first hit kills it, plays the death animation, spawns an optional hit effect and
 * drops gold through HippieManager. It stays idle while HippieManager's offline popup is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;


public class MiniEnemy : MonoBehaviour
{
    //是否已经死亡
    public bool m_bDead = false;

    /// <summary>
    /// Overwritten every frame in Update from the target's side; true flips scale.x to −1 and moves
    /// right.
    /// </summary>
    public bool m_bLOR = false; //左右脸  左是0 右是1

    //英雄属性表---------------------------------
    public HeroData m_tHeroData;
    //攻击CD
    private float m_fAttackCD = 0;
    //移动速度
    private int m_nMaxW = 3; //最多来回次数
    /// <summary>
    /// Horizontal drift in world units per second, applied in whichever direction m_bLOR picks.
    /// </summary>
    private float m_fSpeed = 0.5f;
    //骨骼
    public Animator m_pAnimator;
    //趋点
    public Vector2 m_vQDpos;
    public bool m_bMoveTarget = false; //是否找目标
    private int m_nCurOrder;  //循环点

    public List<Transform> m_vTargetList; //循环点
    /// <summary>
    /// transform.name must be an integer string for the int.Parse below, and UpdateAIPos uses the
    /// same name to find a matching player child.
    /// </summary>
    private void Start()
    {
        //目标列表
        m_vTargetList = new List<Transform>();
        //循环点
        m_nCurOrder = int.Parse(transform.name);

        //骨骼
        m_pAnimator = GetComponent<Animator>();
        //趋点
        m_vQDpos = transform.localPosition;

        // Initial target: height 4–6, and x of +12 or −12 depending on which way the enemy starts
        // facing.
        m_vAIpos.y = Random.Range(4f,6f);
        if (m_bLOR)
        {
            m_vAIpos.x = 12;
        }
        else
        {
            m_vAIpos.x = -12;
        }
    }

    public int GetCurOrder()
    {
        return m_nCurOrder;
    }

    public HeroData GetHeroData()
    {
        return m_tHeroData;
    }

    public void SetHeroData(HeroData tHeroData)
    {
        m_tHeroData = tHeroData;
    }

    public void OnCasting(string strName)
    {
        if (strName == "A1")
        {
            for (int i = 0; i < m_vTargetList.Count; i++)
            {
                // Each entry in m_vTargetList must carry a Hero component; only the cast named
                // "A1" deals damage, equal to this enemy's nAttack.
                m_vTargetList[i].GetComponent<Hero>().OnTakeDamage(transform, GetHeroData().nAttack);
            }
        }
    }

    //ai相关
    private int m_nAIState = 0; //0什么都不干 1巡逻
    //AI计时器
    private float m_fAITime = 0;
    private Vector2 m_vAIpos;

    /// <summary>
    /// From state 2 it always drops to state 1 for 2 seconds; otherwise the integer Range picks 1
    /// or 2.
    /// </summary>
    private void UpdateNewAIState()
    {
        if (m_nAIState == 2)
        {//前进中重新寻找位置
            m_nAIState = 1;
            m_fAITime = 2;
            return;
        }

        // State 2 targets a point 8–20 units to the right at height 3–5 and lasts 15 s; state 1
        // lasts 1–3 s.
        m_nAIState = Random.Range(1, 3); //1-2
        if (m_nAIState == 2)//往后方移动
        {
            m_vAIpos.y = Random.Range(3f, 5f);//随机巡逻地点
            m_vAIpos.x = transform.position.x + Random.Range(8f, 20f);
            m_fAITime = 15;
        }
        else
        {
            m_fAITime = Random.Range(1f, 3f);
        }
    }

    private void Update()
    {
        if (HippieManager.Instance.m_bShowOffLine)
        {//如果计算离线挂机这里不更新
            return;
        }
        if (m_bDead)
        {
            return;
        }

        // Destroy takes effect at the end of the frame, so the remaining steps still run once.
        if (transform.position.x > 21)
        {
            GameObject.Destroy(gameObject);
        }
        else if (transform.position.x < -21)
        {
            GameObject.Destroy(gameObject);
        }

        UpdateAIPos();

        // Facing follows the target's x; scale.x of 1 faces left and −1 faces right.
        if (m_vAIpos.x > transform.position.x)
        {
            m_bLOR = true;
        }
        else
        {
            m_bLOR = false;
        }
        if (m_bLOR == false)
        {
            Vector3 scale = transform.localScale;
            scale.x = 1;
            transform.localScale = scale;
        }
        else
        {
            Vector3 scale = transform.localScale;
            scale.x = -1;
            transform.localScale = scale;
        }

        int nAni = 1;
        Vector3 pPos = transform.position;
        // Height eases toward the target by a fraction of deltaTime each frame, while x moves at
        // constant speed.
        pPos.y = Mathf.Lerp(transform.position.y, m_vAIpos.y, Time.deltaTime * 1f);
        if (m_bLOR == false)
        {
            Vector3 scale = transform.localScale;
            scale.x = 1;
            pPos.x -= m_fSpeed * Time.deltaTime;
            transform.localScale = scale;
        }
        else
        {
            Vector3 scale = transform.localScale;
            scale.x = -1;
            pPos.x += m_fSpeed * Time.deltaTime;
            transform.localScale = scale;
        }

        // Setting z from y makes lower enemies sit nearer the camera, so they draw in front.
        pPos.z = pPos.y - 6;
        transform.position = pPos;

        SetActionState(nAni);
    }

    public void OnTakeDamage(Transform pEnemy, int nDamage, int nEffectID = 0)
    {
        if (m_bDead)
        {
            return;
        }
        // The first hit kills, and later hits return early, so gold drops only once.
        m_bDead = true;

        SetActionState(4);

        // Kept alive 2 seconds so the death animation, state 4, can play.
        GameObject.Destroy(gameObject, 2);


        //受击特效
        if (nEffectID > 0)
            PlayHitEffect(nEffectID);

        // AddGoldByEnemy itself skips the drop while the offline popup is shown.
        HippieManager.Instance.AddGoldByEnemy(transform.position);
    }

    private void PlayHitEffect(int nEffectID)
    {
        GameObject prefab = Instantiate(Resources.Load(string.Format("Prefabs/HitEffect/Hit_{0}", nEffectID))) as GameObject;
        prefab.transform.parent = transform;
        // Effects 1 and 4 sit 0.25 higher; the effect is parented to the enemy and also removed
        // after 2 s.
        if (nEffectID == 1 || nEffectID == 4)
        {
            prefab.transform.localPosition = new Vector3(0, 0.25f, 0);
        }
        else
        {
            prefab.transform.localPosition = new Vector3(0, 0, 0);
        }
        GameObject.Destroy(prefab, 2);

        //音效
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect(string.Format("Sound/Skill/A{0}", nEffectID), false);
    }

    private void UpdateAIPos()
    {
        float fBestV = 0;
        // Requires the path "GameScene/UI/Player" in the scene.
        Transform pPlayer = GameObject.Find("GameScene").transform.Find("UI").Find("Player");

        // A player child with the same name as this enemy is followed directly.
        Transform pTarget = pPlayer.Find(transform.name);
        if (pTarget)
        {//直接跟
            m_vAIpos = pTarget.position;
        }
        else
        {
            // Otherwise it keeps the child with the greatest distance; with no children, m_vAIpos
            // keeps its previous value.
            for (int i = 0; i < pPlayer.childCount; i++)
            {
                pTarget = pPlayer.GetChild(i);
                float fDis = Vector2.Distance(pTarget.position, transform.position);
                //与自己比较
                if (fBestV < fDis)
                {
                    fBestV = fDis;
                    m_vAIpos = pTarget.position;
                }
            }
        }
    }


    public void SetActionState(int nState)
    {
        // Writes the Animator parameter only when the value changes.
        if (GetActionState() == nState)
        {
            return;
        }
        m_pAnimator.SetInteger("ActionState", nState);
    }

    public int GetActionState()
    {
        return m_pAnimator.GetInteger("ActionState");
    }


    public void OnAttack()
    {
        HeroData pData = GetHeroData();
        // Type.GetType with a bare name only finds a class AttackType_N with no namespace in this
        // assembly; nAttackType 2 resolves AttackType_2.
        System.Type t = System.Type.GetType(string.Format("AttackType_{0}", pData.nAttackType));
        MonoBehaviour pMono = transform.GetComponent(t) as MonoBehaviour;
        if (!pMono)
        {
            // The component is added on first use and reused on later attacks.
            gameObject.AddComponent(t);
            pMono = transform.GetComponent(t) as MonoBehaviour;
        }
        // Calls the component's method named "OnAttack" through Invoke by name.
        pMono.Invoke("OnAttack", 0f);
    }

    //获得克制列表
    private int GetKZState(int nEnemyAttribute)
    {
        // Attributes 1→2→5→3→4→1 form a cycle: 1 is returned when the enemy's attribute follows
        // this one in the cycle, and 2 when it precedes it. For example, 1 vs 2 gives 1, 1 vs 4
        // gives 2, and anything else gives 0.
        int nKZ = 0;
        int nAttribute = GetHeroData().nAttribute;
        if (nAttribute == 1)
        {
            if (nEnemyAttribute == 2)
            {
                nKZ = 1;
            }
            else if (nEnemyAttribute == 4)
            {
                nKZ = 2;
            }
        }
        else if (nAttribute == 2)
        {
            if (nEnemyAttribute == 5)
            {
                nKZ = 1;
            }
            else if (nEnemyAttribute == 1)
            {
                nKZ = 2;
            }
        }
        else if (nAttribute == 3)
        {
            if (nEnemyAttribute == 4)
            {
                nKZ = 1;
            }
            else if (nEnemyAttribute == 5)
            {
                nKZ = 2;
            }
        }
        else if (nAttribute == 4)
        {
            if (nEnemyAttribute == 1)
            {
                nKZ = 1;
            }
            else if (nEnemyAttribute == 3)
            {
                nKZ = 2;
            }
        }
        else if (nAttribute == 5)
        {
            if (nEnemyAttribute == 3)
            {
                nKZ = 1;
            }
            else if (nEnemyAttribute == 2)
            {
                nKZ = 2;
            }
        }
        return nKZ;
    }

    //文字
    public void ShowTextTips(string strData)
    {
        Transform pUI = GameObject.Find("Canvas").transform;
        GameObject pTipsTextPrefab = (GameObject)Resources.Load("Prefabs/UI/Text");
        GameObject pTipsText = Instantiate(pTipsTextPrefab);
        pTipsText.transform.SetParent(pUI, false);
        // Converts the enemy's world position to screen space so the text appears 40 pixels above
        // it on the canvas.
        Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
        pos.y += 40;
        pTipsText.transform.position = pos;

        pTipsText.GetComponent<Text>().text = strData;


        Sequence pSequence = DOTween.Sequence();
        pSequence.Append(pTipsText.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f));
        // This rise runs as its own tween beside the sequence; the text holds 1 s, fades over 0.6
        // s, then is destroyed.
        pTipsText.transform.DOMoveY((pTipsText.transform.position.y + 60), 0.5f);
        pSequence.AppendInterval(1);
        pSequence.AppendCallback(delegate
        {
            pTipsText.GetComponent<Text>().DOFade(0, 0.6f).OnComplete(
            delegate
            {
                GameObject.Destroy(pTipsText);
            });
        });
    }


    public void SetTarget(bool bTarget)
    {
        m_bTarget = bTarget;
    }
    public bool GetTarget()
    {
        return m_bTarget;
    }
    private bool m_bTarget = false; //是否现在攻击的目标
}
