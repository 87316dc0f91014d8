/*
 * Runs a melee attack for the Hero on the same object. OnAttack picks the nearest living opponent,
 * sets action state 1 and tweens beside it, then sets state 2. Update then polls the animator
 * while the state is 2 or 3. Once an A1 or S1 clip has finished, the hero tweens back to m_vQDpos,
 * the state returns to 0 and "Battle_AttackEnd" is dispatched. If no opponent is in range, the
 * event fires at once and nothing moves.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class AttackType_1 : MonoBehaviour
{
    /// <summary>
    /// Cached in Start. Every other method assumes a Hero component sits on this object.
    /// </summary>
    private Hero m_pHero;
    void Start()
    {
        m_pHero = GetComponent<Hero>();
    }

    void Update()
    {
        int state = m_pHero.GetActionState();
        // Only states 2 and 3 are polled, so the return trip can start only after the approach
        // tween has set state 2.
        if (state == 2 || state == 3)
        {
            CheckActionComplete();
        }
    }
    private Transform GetEnemy()
    {
        Transform pEnemy = null;
        // The search radius also serves as the starting best distance, so an opponent must be
        // strictly closer than 5 units (15 for enemy-side heroes). For example, with opponents at
        // 6 and 12 units a player hero finds none, while an enemy-side hero picks the one at 6.
        float fDis = 5.0f;
        if (m_pHero.m_bEnemy)
        {
            fDis = 15.0f;
        }
        // The lookup is by name on every call. "GameScene" with "Player" and "Enemy" children must
        // exist, or the chained property access throws.
        Transform pGameScene = GameObject.Find("GameScene").transform;
        if (m_pHero.m_bEnemy)
        {
            Transform pPlayer = pGameScene.Find("Player");
            for (int i = 0; i < pPlayer.childCount; i++)
            {
                Transform pObj = pPlayer.GetChild(i);
                if (pObj)
                {
                    // Each child must carry a Hero component. Dead ones are skipped.
                    if (pObj.GetComponent<Hero>().m_bDead == false) 
                    {
                        // Vector2.Distance ignores z, so only the x/y separation counts.
                        float fDis2 = Vector2.Distance(transform.position, pObj.position);
                        if (fDis2 < fDis)
                        {
                            fDis = fDis2;
                            pEnemy = pObj;
                        }
                    }
                }
            }
        }
        else
        {
            Transform pEnemy2 = pGameScene.Find("Enemy");
            for (int i = 0; i < pEnemy2.childCount; i++)
            {
                Transform pObj = pEnemy2.GetChild(i);
                if (pObj)
                {
                    if (pObj.GetComponent<Hero>().m_bDead == false)
                    {
                        float fDis2 = Vector2.Distance(transform.position, pObj.position);
                        if (fDis2 < fDis)
                        {
                            fDis = fDis2;
                            pEnemy = pObj;
                        }
                    }
                }
            }
        }
        return pEnemy;
    }
    public void OnAttack()
    {
        Debug.Log("AttackType_1");
        Transform pEnemy = GetEnemy();
        if (pEnemy)
        {
            // The list is replaced rather than cleared, so it holds only this one target.
            m_pHero.m_vTargetList = new List<Transform>();
            m_pHero.m_vTargetList.Add(pEnemy);
            // The hero stops 1 unit short on its own side: left of the target for player heroes,
            // right of it for enemy heroes.
            Vector3 vPos = pEnemy.position + new Vector3(-1.0f,0.0f,0.0f);
            if (m_pHero.m_bEnemy)
            {
                vPos = pEnemy.position + new Vector3(1.0f, 0.0f, 0.0f);
            }
            m_pHero.m_bMoveTarget = true;
            m_pHero.SetActionState(1);
            m_pHero.SetLOR(true);
            transform.DOMove(vPos,0.5f).
                OnComplete(() =>
                {
                    m_pHero.m_bMoveTarget = false;
                    m_pHero.SetActionState(2);
                });
        }
        else
        {
            // With no target, the end event is sent straight away, so listeners still see the
            // attack finish.
            ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("Battle_AttackEnd", null), this);
        }
    }
    private void CheckActionComplete()
    {
        AnimatorStateInfo info =  m_pHero.m_pAnimator.GetCurrentAnimatorStateInfo(0);
        // normalizedTime above 1 means the current layer-0 clip has played through at least once.
        if (info.normalizedTime > 1.0f)
        {
            // Other clips are ignored, so the return starts only after the attack or skill clip.
            if (info.IsName(ACTION_STATE.A1.ToString()) || info.IsName(ACTION_STATE.S1.ToString()))
            {
                m_pHero.m_bMoveTarget = true;
                m_pHero.SetActionState(1);
                m_pHero.SetLOR(false);
                // This tween uses local coordinates, while the approach used world position.
                transform.DOLocalMove(m_pHero.m_vQDpos,0.5f).
                    OnComplete(() =>
                {
                    m_pHero.m_bMoveTarget = false;
                    m_pHero.SetLOR(true);
                    m_pHero.SetActionState(0);
                    // The end event is sent only after the hero is back home.
                    ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("Battle_AttackEnd", null), this);
                });
            }
        }
    }
}
