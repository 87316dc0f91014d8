/*
 * Runs an attack that does not move the hero. OnAttack gathers up to two living opponents in child
 * order and sets action state 2. Update waits for the A1 or S1 clip to finish, then resets the
 * state to 0 and dispatches "Battle_AttackEnd". With no living opponents, the event is dispatched
 * at once.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AttackType_2 : MonoBehaviour
{
    private Hero m_pHero;
    void Start()
    {
        m_pHero = GetComponent<Hero>();
    }

    void Update()
    {
        int state = m_pHero.GetActionState();
        if (state == 2 || state == 3)
        {
            CheckActionComplete();
        }
    }

    private void GetEnemy()
    {
        // A fresh list on each call keeps targets from a previous attack from carrying over.
        m_pHero.m_vTargetList = new List<Transform>();
        //找到下阵前两名
       
        //找阵营目标
        Transform pGameScene = GameObject.Find("GameScene").transform;
        Transform pPlayer = pGameScene.Find("Player");
        // Enemy-side heroes search "Player", all others search "Enemy".
        if (m_pHero.m_bEnemy == false)
        {
            pPlayer = pGameScene.Find("Enemy");
        }
        // Targets are chosen by child order, not distance. For example, children dead, alive,
        // alive, alive yield the second and third.
        for (int i = 0; i < pPlayer.childCount; i++)
        {
            Transform pObj = pPlayer.GetChild(i);
            if (pObj)
            {
                if (pObj.GetComponent<Hero>().m_bDead == true)
                {
                    continue;
                }
                m_pHero.m_vTargetList.Add(pObj);
                if (m_pHero.m_vTargetList.Count >= 2)
                {
                    return;
                }
            }

        }


    }
    public void OnAttack()
    {
        Debug.Log("AttackType_1");
        GetEnemy();
        // This check relies on GetEnemy having created the list.
        if (m_pHero.m_vTargetList.Count > 0)
        {
            m_pHero.SetActionState(2);
        }
        else
        {
            ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("Battle_AttackEnd", null), this);
        }
    }
    private void CheckActionComplete()
    {
        AnimatorStateInfo info = m_pHero.m_pAnimator.GetCurrentAnimatorStateInfo(0);
        if (info.normalizedTime > 1.0f)
        {
            if (info.IsName(ACTION_STATE.A1.ToString()) || info.IsName(ACTION_STATE.S1.ToString()))
            {
                // Unlike the melee attack, there is no return movement before the state resets.
                m_pHero.SetActionState(0);
                ObjectEventDispatcher.dispatcher.dispatchEvent(new UEvent("Battle_AttackEnd", null), this);
            }
        }
    }
}
