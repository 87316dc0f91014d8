/*
 * Drives a boss whose stats live in HippieManager.Instance.m_tPrewarData.tBossData, not on the
 * object. OnAttack queues attacks by counting. Update spends one queued attack per idle frame by
 * setting action state 2, then waits for the A1 or S1 clip and returns to 0. OnCasting("A1") sends
 * a projectile through AddNL toward the player HP text, and its callback applies the damage
 * through the battle UI. OnTakeDamage scales incoming damage by attribute matchups and nHalon1,
 * subtracts it from shared HP, dispatches "UI_HP_Boss", handles death and shows floating text.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Boss : MonoBehaviour
{
    /// <summary>
    /// Set once HP reaches zero. After that, Update and OnTakeDamage return early.
    /// </summary>
    public bool m_bDead = false;
    public bool m_bLOR = false;
    private float m_fAttackCD;
    public int m_nHeroID;
    public Animator m_pAnimator;
    public bool m_bMoveTarget = false;
    int m_nMaxW = 3;
    float m_fSpeed = 0.5f;
    /// <summary>
    /// Parsed from the GameObject name in Start, so the object must be named with an integer or
    /// int.Parse throws.
    /// </summary>
    private int m_nCurOrder;
    public List<Transform> m_vTargetList;
    /// <summary>
    /// Read and written only through SetTarget and GetTarget.
    /// </summary>
    private bool m_bTarget = false;
    private float m_fAITime;
    private int m_nAIState;
    void Start()
    {
        m_vTargetList = new List<Transform>();
        m_nCurOrder = int.Parse(transform.name);
        m_pAnimator = GetComponent<Animator>();
    }
    public int GetCurOrder()
    {
        return m_nCurOrder;
    }
    /// <summary>
    /// Returns the shared boss data, so every Boss instance reads and changes the same stats.
    /// </summary>
    public HeroData GetHeroData()
    {
            return HippieManager.Instance.m_tPrewarData.tBossData;
    }

    public void OnCasting(string strName)
    {
        // Only "A1" triggers anything; other names are ignored.
        if (strName == "A1")
        {
            // nAttack is read at cast time, so a doubling applied in OnTakeDamage affects later
            // casts.
            int nAttack = HippieManager.Instance.m_tPrewarData.tBossData.nAttack;
            OnAttackPlayer(nAttack, HippieManager.Instance.m_tPrewarData.tBossData.nAttribute);
        }
       
    }
    private void OnAttackPlayer(int nAttack, int nAttribute)
    {
        Vector3 vPos = transform.position;
        Vector3 vEnd = HippieManager.Instance.m_pBattleUI.m_pHPP_Text.transform.position;
        // The projectile starts 2 units up and 1 left of the boss and ends 4 units left of the
        // player HP text.
        vEnd.x -= 4.0f;
        vPos.y += 2.0f;
        vPos.x--;
        // No damage is dealt here. It is applied only in the callback handed to AddNL, which also
        // clears GameController.instance.isOperation.
        HippieManager.Instance.AddNL(nAttribute, vPos,vEnd , () =>
         {
             HippieManager.Instance.m_pBattleUI.OnAttackLM(true, nAttack, nAttribute);
             GameController.instance.isOperation = false;
             HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/Skill/A211");
         });
    }
    private void CheckActionComplete()
    {
        AnimatorStateInfo info = m_pAnimator.GetCurrentAnimatorStateInfo(0);
        // Uses >= so the state resets on the frame the clip reaches its end.
        if (info.normalizedTime >= 1.0f)
        {
            if (info.IsName(ACTION_STATE.A1.ToString()) || info.IsName(ACTION_STATE.S1.ToString()))
            {
                SetActionState(0);
            }
        }
    }

    void Update()
    {
        if (m_bDead)
        {
            return;
        }
        
        int state = GetActionState();
        // While in state 2 or 3 only the completion check runs, so queued attacks wait.
        if (state == 2 || state == 3)
        {
            CheckActionComplete();
            return;
        }

        // Each idle frame consumes one queued attack. With none left, it pushes state 0. For
        // example, two OnAttack calls give state 2, back to 0 after the clip, and state 2 again on
        // the next frame.
        int nA = 0;
        if (m_nAttackCount > 0)
        {
            m_nAttackCount--;
            nA = 2;
        }
        SetActionState(nA);
    }
    public void OnTakeDamage(Transform pEnemy, int nDamage, int nEffectID)
    {
        if (m_bDead)
        {
            return;
        }
        string strData = "";
        bool bDeflect = false;
        //克制关系增幅40%，被克制减少40%
        if (HippieManager.Instance.m_pConfigManage.GetKJAttribute(HippieManager.Instance.m_tPrewarData.tBossData.nAttribute) == nEffectID)
        {
            // The int cast truncates. For example, 15 becomes 21 on the boosted path, and 7
            // becomes 4 on the reduced one.
            nDamage = (int)(nDamage * 1.4f);
        }
        else if (HippieManager.Instance.m_pConfigManage.GetKZAttribute(HippieManager.Instance.m_tPrewarData.tBossData.nAttribute) == nEffectID) // 被克制
        {
            nDamage = (int)(nDamage * 0.6f);
        }

        //关卡天赋 
        if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 17)//无视暴击
        {
            // Only one nHalon1 branch can apply. Each one zeroes, negates or reflects damage for
            // particular effect IDs, or raises attack.
            if (nEffectID == 2)
            {
                nDamage = 0;
            }
        }else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 18)
        {
            if (nEffectID == 1)
            {
                nDamage = 0;
            }
            else if (nEffectID == 2)
            {
                // Negated damage is subtracted at the HP step, so HP rises. For example, 50
                // becomes -50 and nCurHP grows by 50.
                nDamage = -nDamage;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 19)//受到的灵属性伤害有30%概率无视
        {
            // The integer Random.Range excludes its upper bound, giving 0 to 99, so 30 of 100
            // values pass.
            if (nEffectID == 5 && Random.Range(0, 100) < 30)
            {
                nDamage = 0;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 22)//无视灵属性伤害
        {
            if (nEffectID == 5)
            {
                nDamage = 0;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 23)
        {
            if (nEffectID == 2)
            {
                nDamage = 0;
            }
            else if (nEffectID == 5)
            {
                nDamage = -nDamage;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 25)
        {
            if (nEffectID == 4)
            {
                nDamage = 0;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 26)
        {
            if (nEffectID == 3)
            {
                nDamage = 0;
            }
            else if (nEffectID == 4)
            {
                nDamage = -nDamage;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 28)
        {
            if (nEffectID == 1)
            {
                // The already scaled damage goes back to the player through OnAttackPlayer, and
                // the boss takes 0. bDeflect later selects the reflect tip.
                bDeflect = true;
                OnAttackPlayer(nDamage, nEffectID);
                nDamage = 0;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 29)
        {
            if (nEffectID == 4)
            {
                nDamage = 0;
            }
            else if (nEffectID == 1)
            {
                nDamage = -nDamage;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 15)
        {
            if (nEffectID == 2)
            {
                bDeflect = true;
                OnAttackPlayer(nDamage, nEffectID);
                nDamage = 0;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 31)
        {
            if (nEffectID == 3)
            {
                // Doubles the shared attack on each matching hit while the damage is still
                // applied. For example, 30 becomes 60, then 120.
                HippieManager.Instance.m_tPrewarData.tBossData.nAttack *= 2;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 32)
        {
            if (nEffectID == 3)
            {
                bDeflect = true;
                OnAttackPlayer(nDamage, nEffectID);
                nDamage = 0;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 33)
        {
            if (nEffectID == 3)
            {
                nDamage = 0;
            }
        }
        else if (HippieManager.Instance.m_tPrewarData.tBossData.nHalon1 == 34)
        {
            if (nEffectID == 5)
            {
                nDamage = 0;
            }
            else if (nEffectID == 3)
            {
                nDamage = -nDamage;
            }
        }
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/UI/coin2");
        // Zeroed damage still plays the sound and dispatches the HP event.
        HippieManager.Instance.m_tPrewarData.tBossData.nCurHP -= nDamage;
        ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("UI_HP_Boss", null), this);
        if (HippieManager.Instance.m_tPrewarData.tBossData.nCurHP <= 0)
        {
            // State 4 is set and the object is destroyed after 2 seconds. This method continues to
            // the effect and text for the killing hit.
            m_bDead = true;
            SetActionState(4);
            Destroy(gameObject, 2.0f);
        }

        // Effect IDs of 0 or below skip the hit effect.
        if (nEffectID > 0)
        {
            PlayHitEffect(nEffectID);
        }
        // The tip is checked in order: reflect first, then negative, zero and positive damage.
        if (bDeflect)
        {
            strData = "反伤";
        }
        else if (nDamage < 0 )
        {
            // The heal was already added through the subtraction above.
            int nCalcDamage = Mathf.Abs(nDamage);
            strData = string.Format("恢复+{0}", nCalcDamage);
        }
        else if (nDamage == 0)
        {
            strData = "闪避";
        }else
        {
            strData = string.Format("-{0}", nDamage);
            //反弹伤害
            EffectData pData = HippieManager.Instance.m_pConfigManage.GetHaloValue(9, false);
            if (pData.fValue > 0.0f)
            {
                OnAttackPlayer((int)(-nDamage * pData.fValue / 100),nEffectID);
            }
        }
        ShowTextTips(strData, nEffectID);
    }

    public void PlayHitEffect(int nEffectID)
    {

        // Requires a prefab named Hit_{id} under Resources/Prefabs/HitEffect; the sound path below
        // is keyed the same way.
        GameObject pEffect = Instantiate(Resources.Load(string.Format("Prefabs/HitEffect/Hit_{0}", nEffectID)) as GameObject);
        pEffect.transform.parent = transform;
        // IDs 1 and 4 are raised 0.25 local units; others sit at the boss origin.
        if (nEffectID == 1 || nEffectID == 4)
        {
            pEffect.transform.localPosition = new Vector3(0f, 0.25f, 0.0f);
        }
        else
        {
            pEffect.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        }
        Destroy(pEffect, 2.0f);
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect(string.Format("Sound/Skill/A{0}", nEffectID));
    }

    public void SetActionState(int nState)
    {
        // Returns early when the value is unchanged.
        if (GetActionState() == nState)
        {
            return;
        }
        // The action state exists only as the Animator's "ActionState" integer, which
        // GetActionState reads back.
        m_pAnimator.SetInteger("ActionState", nState);
    }
    public int GetActionState()
    {
        return m_pAnimator.GetInteger("ActionState");
    }

    private int m_nAttackCount = 0;
    public void OnAttack()
    {
        // Counting lets several calls queue up; Update consumes one per idle frame.
        m_nAttackCount++;
    }

    /// <summary>
    /// Returns 1 or 2 according to the table, otherwise 0. Each own attribute from 1 to 5 has
    /// exactly one opponent for 1 and one for 2. For example, attribute 1 gives 1 against 2, 2
    /// against 4 and 0 against 3.
    /// </summary>
    private int GetKZState(int nEnemyAttribute)
    {
        int nState = 0;
        int nAttribute = GetHeroData().nAttribute;
        if (nAttribute == 1)
        {
            if (nEnemyAttribute == 2)
            {
                nState = 1;
            }
            else if (nEnemyAttribute == 4)
            {
                nState = 2;
            }
        }
        else if (nAttribute == 2)
        {
            if (nEnemyAttribute == 5)
            {
                nState = 1;
            }
            else if (nEnemyAttribute == 1)
            {
                nState = 2;
            }
        }
        else if (nAttribute == 3)
        {
            if (nEnemyAttribute == 4)
            {
                nState = 1;
            }
            else if (nEnemyAttribute == 5)
            {
                nState = 2;
            }
        }
        else if (nAttribute == 4)
        {
            if (nEnemyAttribute == 1)
            {
                nState = 1;
            }
            else if (nEnemyAttribute == 3)
            {
                nState = 2;
            }
        }
        else if (nAttribute == 5)
        {
            if (nEnemyAttribute == 3)
            {
                nState = 1;
            }
            else if (nEnemyAttribute == 2)
            {
                nState = 2;
            }
        }
        return nState;
    }

    public void ShowTextTips(string strData, int n5H)
    {
        Transform pCanvasTransform = GameObject.Find("Canvas").transform;
        GameObject pOriginalTipsText = Resources.Load("Prefabs/UI/Battle/HareText2") as GameObject;

        GameObject pTipsText = Instantiate(pOriginalTipsText);
        // Passing false keeps the prefab's local values; the world position is assigned next.
        pTipsText.transform.SetParent(pCanvasTransform, false);

        Vector3 vPos = transform.position;
        vPos.y += Random.Range(1.0f, 1.5f);
        pTipsText.transform.position = vPos;
        pTipsText.GetComponent<Text>().text = strData;

        // The colour comes from the effect ID passed as n5H.
        pTipsText.GetComponent<Text>().color = HippieManager.Instance.m_pConfigManage.Get5HColor(n5H);
        Sequence sequence = DOTween.Sequence();
        sequence.Append(
            pTipsText.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f)
            );
        // The jump target builds on the already raised vPos, so the text ends higher and to the
        // right.
        vPos.y += Random.Range(1.0f, 1.5f);
        vPos.x += Random.Range(0.5f, 1.0f);
        // The jump is not part of the sequence, so it runs alongside the 0.1-second scale.
        pTipsText.transform.DOJump(vPos, 1.0f, 1, 0.5f);
        // After the scale and a 1-second wait, the text fades over 0.6 seconds and is then
        // destroyed, about 1.7 seconds in all.
        sequence.AppendInterval(1.0f);
        sequence.AppendCallback(() =>
        {
            pTipsText.GetComponent<Text>().DOFade(0, 0.6f)
            .OnComplete(() =>
            {
                Destroy(pTipsText);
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
}
