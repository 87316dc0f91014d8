/*
 * A combat unit that moves itself. An NPC unit looks for the enemy object that shares its name,
 * walks to it, plays action state 2 when close, and walks back to its spawn point once it holds no
 * target. Stats still live in the shared battle data in HippieManager and are read and written by
 * slot through GetHeroData and SetHeroData. Update drives movement, facing and depth each frame;
 * while action state 2 or 3 plays, it only waits for the clip to end and then resets to idle.
 * OnCasting deals a fixed 1 damage to the claimed MiniEnemy and releases it, while OnTakeDamage
 * takes hits from units that carry Hero.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 独立的英雄脚本，不涉及数据处理
/// </summary>
public class Hero2 : MonoBehaviour
{
    public bool m_bDead = false;
    public bool m_bEnemy = false;
	public bool m_bLOR = false;
    /// <summary>
    /// Only units with this set search for targets and move; the others just apply facing and stay
    /// idle.
    /// </summary>
    public bool m_bNPC;
    /// <summary>
    /// Resting facing, copied into m_bLOR each frame before a move may override it, and kept once
    /// the unit is back home.
    /// </summary>
    public bool m_bCurLR;
    private float m_fAttackCD = 0.0f;
    public int m_nHeroID;
    private int m_nMaxW = 3;
    private int m_nCurOrder;
    public Animator m_pAnimator = null;
    /// <summary>
    /// World-space home position, taken in Start, that the unit walks back to when it holds no
    /// target.
    /// </summary>
    public Vector2 m_vQDpos;
    public bool m_bMoveTarget = false;
    public List<Transform> m_vTargetList;

    /// <summary>
    /// Timer, mode and destination written by UpdateNewAIState; Update also reuses m_vAIpos as the
    /// current walk destination.
    /// </summary>
    private float m_fAITime;
    private int m_nAIState;
    private Vector2 m_vAIpos;
    /// <summary>
    /// Enemy claimed by GetEnemy and kept until OnCasting hits it.
    /// </summary>
    private Transform m_pTarget;
     /// <summary>
     /// Walk speed along x, in world units per second.
     /// </summary>
     private float m_fSpeed = 0.6f;
    // Start is called before the first frame update
    void Start()
    {
        m_vTargetList = new List<Transform>();
        // Throws unless the object name is an integer; the same name is the key GetEnemy uses to
        // find the matching enemy.
        m_nCurOrder = int.Parse(this.transform.name);
        m_pAnimator = this.GetComponent<Animator>();
        m_pAnimator.speed = 1;
        // Home is stored in world space because Update compares it against world positions.
        m_vQDpos = this.transform.position;
    }
    public int GetCurOrder(){
        return  m_nCurOrder;
    }
    /// <summary>
    /// m_nCurOrder must be between 1 and the list count; each call reads the shared record afresh.
    /// </summary>
    public HeroData GetHeroData(){
        HeroData tHeroData;
        if(m_bEnemy){
            tHeroData = HippieManager.Instance.m_tPrewarData.vEnemyData[m_nCurOrder - 1];
        }else{
            tHeroData = HippieManager.Instance.m_tPrewarData.vHeroData[m_nCurOrder - 1];
        }
        return tHeroData;
    }
    public void SetHeroData(HeroData tHeroData){
        if(m_bEnemy){
            HippieManager.Instance.m_tPrewarData.vEnemyData[m_nCurOrder - 1] = tHeroData;
        }else{
            HippieManager.Instance.m_tPrewarData.vHeroData[m_nCurOrder - 1] = tHeroData;
        }
    }

    /// <summary>
    /// 攻击时的计算伤害的
    /// </summary>
    /// <param name="strName"></param>
    public void OnCasting(string strName) {
        // Only "A1" with a claimed target deals damage: 1 point carrying this unit's attribute.
        // Clearing m_pTarget lets the next GetEnemy make a new claim.
        if(strName == "A1" && m_pTarget){
            m_pTarget.GetComponent<MiniEnemy>().OnTakeDamage(this.transform, 1, GetHeroData().nAttribute);
            m_pTarget = null;
        }

    }
    //更新AI行为
    void UpdateNewAIState(){
        // If already walking (2), it sets a 2 s timer. Otherwise Random.Range(1, 3) picks 1 or 2:
        // 2 sets a walk point at the current y and a random x in -3..3 with a 2..5 s timer, and 1
        // sets a 1..3 s timer. The last line then sets m_nAIState to 1 on every path, so only the
        // timer and destination of the chosen branch remain.
        if(m_nAIState == 2){
            //移动中不接受新的行为
            m_nAIState = 1;
            m_fAITime = 2;
        }else{
            m_nAIState = Random.Range(1, 3);
            if(m_nAIState == 2){
                m_vAIpos.y = this.transform.position.y;
                m_vAIpos.x = Random.Range(-3.0f, 3.0f);
                m_fAITime = Random.Range(2.0f, 5.0f);
            }else{
                m_fAITime = Random.Range(1.0f, 3.0f);
            }
        }
        m_nAIState = 1;
    }
    /// <summary>
    /// 寻找镜像Enemy，找到则走向镜像Enemy
    /// </summary>
    /// <returns></returns>
    Transform GetEnemy(){
        Transform mEnemy = null;
        //敌人寻找自己
        Transform pEnemies = GameObject.Find("GameScene").transform.Find("UI").Find("Enemy");
        mEnemy =  pEnemies.Find(this.transform.name);
        if(mEnemy){
            float fDis = Vector2.Distance(mEnemy.position, this.transform.position);
            if(!mEnemy.GetComponent<MiniEnemy>().GetTarget() && Mathf.Abs(mEnemy.position.x) <= 3 && fDis < 3 ){
                m_pTarget = mEnemy;
                m_pTarget.GetComponent<MiniEnemy>().SetTarget(true);
            }
        }
        // Once claimed, m_pTarget is returned even if the lookup now fails, until OnCasting clears
        // it.
        return  m_pTarget;
    }

    // Update is called once per frame
    void Update()
    {
        // A dead unit keeps its death state until it is destroyed.
        if(HippieManager.Instance.m_bShowOffLine || m_bDead){
            return;
        }
        //播放动作中..不做干扰
        int nActionState = GetActionState();
        // While state 2 or 3 plays, CheckActionComplete returns the unit to idle once the clip
        // ends; movement and facing are not updated meanwhile.
        if(nActionState == 2 || nActionState == 3 ){
            CheckActionComplete();
            return;
        }

        Vector3 tempScale1;
        // Past x 15 the object is destroyed, but the rest of this frame still runs because Destroy
        // takes effect at the end of the frame.
        if(this.transform.position.x > 15){
            Destroy(this.gameObject);
        }

        int nNewActionState = 0;
        bool bMove = false;
        //寻找镜像敌人
        //不管哪一方，有寻找目标先攻击再回位
        if(m_bNPC){
            // Facing starts each frame from the resting value.
            m_bLOR = m_bCurLR;
            Transform pEnemy = GetEnemy();
            if(pEnemy){
                // Only horizontal distance decides: more than 1 unit away means walking toward the
                // target's position, otherwise action state 2 starts.
                float fDis1 = Mathf.Abs(this.transform.position.x - pEnemy.position.x);
                if(fDis1 > 1){
                    bMove = true;
                    m_vAIpos = pEnemy.position;
                }else{
                    nNewActionState = 2;
                }
            }else{
                // With no target, the unit walks home until it is within 0.1 on x, then takes its
                // resting facing.
                m_vAIpos = m_vQDpos;
                if(Mathf.Abs(this.transform.position.x - m_vAIpos.x) > 0.1f){
                    bMove = true;
                }else {
                    m_bLOR = m_bCurLR;
                }
            }
        }



        //移动
        Vector3 tPos = this.transform.position;
        if(bMove){
            // Facing follows the side the destination lies on: true when its x is greater.
            if(m_vAIpos.x > this.transform.position.x){
                m_bLOR = true;
            }else{
                m_bLOR = false;
            }
            // y eases toward the destination by a fraction deltaTime of the gap each frame, while
            // x moves at m_fSpeed: at 60 frames per second each x step is about 0.01 units.
            tPos.y = Mathf.Lerp(this.transform.position.y, m_vAIpos.y, Time.deltaTime * 1);
            if(m_bLOR == false){
                tempScale1 = this.transform.localScale;
                tempScale1.x = 1;
                tPos.x -= m_fSpeed *  Time.deltaTime;
                this.transform.localScale = tempScale1;
            }else{
                tempScale1 = this.transform.localScale;
                tempScale1.x = -1;
                tPos.x += m_fSpeed *  Time.deltaTime;
                this.transform.localScale = tempScale1;
            }
            nNewActionState = 1;
        }
       
		// Facing is applied every frame, even when not moving, so changes made in the NPC branch
		// show up.
		if(m_bLOR == false){
			tempScale1 = this.transform.localScale;
			tempScale1.x = 1;
			this.transform.localScale = tempScale1;
		}else{
			tempScale1 = this.transform.localScale;
			tempScale1.x = -1;
			this.transform.localScale = tempScale1;
		}
        // z tracks y with an offset of 6 (y 1 gives z -5), so depth order follows vertical
        // position.
        tPos.z = tPos.y - 6f;
        this.transform.position = tPos;
        // The value is 0 for idle, 1 while walking, or 2 once in range of the target.
        SetActionState(nNewActionState);
    }
    //回复自己多少百分比的血量
    public void OnAddHP(int nBFB){
        // Heals nBFB percent of nHP, truncated (nHP 80 with nBFB 25 heals 20) and capped at nHP;
        // the text shows the uncapped amount.
        HeroData tHeroData = GetHeroData();
        int nHP = (int)(tHeroData.nHP * nBFB / 100f);
        tHeroData.nCurHP += nHP;
        if(tHeroData.nCurHP > tHeroData.nHP){
            tHeroData.nCurHP = tHeroData.nHP;
        }
        ShowTextTips("+" + nHP.ToString());
        string strNews = "";
        if(m_bEnemy){
            strNews += string.Format("<color=red>{0}</color>恢复<color=red>{1}</color>点血量", tHeroData.strName, nHP);
        }else{
            strNews += string.Format("<color=green>{0}</color>恢复<color=green>{1}</color>点血量", tHeroData.strName, nHP);
        }
        HippieManager.Instance.AddNews(strNews);

        SetHeroData(tHeroData);
    }
    //遭受攻击
    public void OnTakeDamage(Transform pEnemy, int nDamage){
        if(m_bDead){
            return;
        }
        string strHc = "触发:";
        // The attacker must carry a Hero component, not this class, or GetComponent returns null
        // and the next line throws.
        Hero enemyHero = pEnemy.GetComponent<Hero>();
        HeroData tHeroData = GetHeroData();
        HeroData tEnemyData = enemyHero.GetHeroData();
        // Dodge rolls against this unit's side's halo 11; Random.Range(0, 100) yields 0..99, so a
        // value of 5 passes on 6 rolls in 100. A dodge shows 0 and leaves HP and totals unchanged.
        EffectData tDodge = HippieManager.Instance.m_pConfigManage.GetHaloValue(11, m_bEnemy);
        if(tDodge.fValue > 0 && UnityEngine.Random.Range(0, 100) <= tDodge.fValue){
            nDamage = 0;
            HippieManager.Instance.AddNews(strHc + tDodge.strDes);

            ShowTextTips(nDamage.ToString());
            return;
        }
        // The remaining rolls use the attacker's side. A crit doubles the damage and rage then
        // adds its percent: 40 becomes 80, then 120 with rage 50.
        EffectData tCrit = HippieManager.Instance.m_pConfigManage.GetHaloValue((int)HEROGH.HALO_DT, !m_bEnemy);
        if(tCrit.fValue > 0 && UnityEngine.Random.Range(0, 100) <= tCrit.fValue){
            nDamage *= 2;
            HippieManager.Instance.AddNews(strHc + tCrit.strDes);
            EffectData tRage = HippieManager.Instance.m_pConfigManage.GetHaloValue((int)HEROGH.HALO_SL, !m_bEnemy);
            if(tRage.fValue > 0){
                nDamage += (int)(nDamage * tRage.fValue / 100f);
                HippieManager.Instance.AddNews(strHc + tRage.strDes);
            }
        }
        EffectData tCripple = HippieManager.Instance.m_pConfigManage.GetHaloValue((int)HEROGH.HALO_DA, !m_bEnemy);
        if(tCripple.fValue > 0 && UnityEngine.Random.Range(0, 100) <= tCripple.fValue){
            // Cripple rolls on its own and multiplies by 11, so it stacks with a crit: 10 with
            // both and no rage becomes 220.
            nDamage *= 11;
            HippieManager.Instance.AddNews(strHc + tCripple.strDes);
        }

        // Judged from the attacker's side: 1 means the attacker counters this unit and deals more.
        int nKZState = enemyHero.GetKZState(tHeroData.nAttribute);
        string strHW = "";
        //我的阵营
        if(m_bEnemy){
            strHW += string.Format("<color=red>{0}</color>", tHeroData.strName);
        }else{
            strHW += string.Format("<color=green>{0}</color>", tHeroData.strName);
        }
        strHW += "被";
        //敌人
        if(!m_bEnemy){
            strHW += string.Format("<color=red>{0}</color>", tEnemyData.strName);
        }else{
            strHW += string.Format("<color=green>{0}</color>", tEnemyData.strName);
        }
        // Countering scales damage by 1.3, then halo 2 adds its percent; being countered scales by
        // 0.7. Both steps truncate, so 10 becomes 13 or 7.
        if(nKZState == 1){
            nDamage = (int)(nDamage * 1.3f);
            EffectData tCounter = HippieManager.Instance.m_pConfigManage.GetHaloValue(2, !m_bEnemy);
            if(tCounter.fValue > 0){
                nDamage += (int)(nDamage * tCounter.fValue / 100f);
                HippieManager.Instance.AddNews(strHc + tCounter.strDes);
            }
        }else if(nKZState == 2){
            nDamage = (int)(nDamage * 0.7f);
        }
        strHW += string.Format("攻击受到<color=red>{0}</color>点伤害！", nDamage);
        if(nKZState == 1){
            strHW += string.Format("<color=red>（属性克制伤害增加30%）</color>");
        }else if(nKZState == 2){
            strHW += string.Format("<color=red>（属性反克制减伤30%）</color>");
        }
        // HP is not clamped and may go negative.
        tHeroData.nCurHP -= nDamage;
        HippieManager.Instance.AddNews(strHW);
        // On death, state 4 plays and the object is destroyed two seconds later; m_bDead rejects
        // hits in between.
        if(tHeroData.nCurHP <= 0){
            //死亡状态
            m_bDead = true;
            SetActionState(4);
            Destroy(this.gameObject, 2);
            string strNews = "";
            // The reward is nLv times 10 for enemies and half that, truncated, for player units,
            // added to the user's gold either way: level 5 gives 50 or 25.
            int nGold = tHeroData.nLv * 10;
            if(m_bEnemy){
                strNews += string.Format("<color=red>{0}</color>死亡获得<color=yellow>{1}</color>金币奖励", tHeroData.strName, nGold);
            }else{
                nGold /= 2;
                strNews += string.Format("<color=green>{0}</color>死亡获得勇者保险赔偿<color=yellow>{1}</color>金币", tHeroData.strName, nGold);
            }
            HippieManager.Instance.m_tUserData.nGold += nGold;
            UEvent mUEvent = new UEvent(EVENT_KEY.UI_UpdateGold.ToString());
            ObjectEventDispatcher.dispatcher.dispatchEvent(mUEvent, this);
            HippieManager.Instance.AddNews(strNews);
            HippieManager.Instance.m_pSoundManager.PlaySoundEffect("Sound/UI/coin2");
            // Halo 14 of the dying unit's side raises the attack of every same-side entry whose
            // nHalon1 or nHalon2 equals its nID by fValue percent, truncated: 30 attack with 10
            // becomes 33.
            EffectData tRally = HippieManager.Instance.m_pConfigManage.GetHaloValue(14, m_bEnemy);
            if(tRally.fValue > 0){
                //死亡触发光环
                if(m_bEnemy){
                    for(int i = 0; i < HippieManager.Instance.m_tPrewarData.vEnemyData.Count; i++){
                        HeroData tHeroData4 = HippieManager.Instance.m_tPrewarData.vEnemyData[i];
                        if(tHeroData4.nHalon1 == tRally.nID || tHeroData4.nHalon2 == tRally.nID){
                            tHeroData4.nAttack += (int)(tHeroData4.nAttack * tRally.fValue / 100f);
                            HippieManager.Instance.m_tPrewarData.vEnemyData[i] = tHeroData4;
                        }
                    }
                }else{
                    for(int i = 0; i < HippieManager.Instance.m_tPrewarData.vHeroData.Count; i++){
                        HeroData tHeroData4 = HippieManager.Instance.m_tPrewarData.vHeroData[i];
                        if(tHeroData4.nHalon1 == tRally.nID || tHeroData4.nHalon2 == tRally.nID){
                            tHeroData4.nAttack += (int)(tHeroData4.nAttack * tRally.fValue / 100f);
                            HippieManager.Instance.m_tPrewarData.vHeroData[i] = tHeroData4;
                        }
                    }
                }
                HippieManager.Instance.AddNews(strHc + tRally.strDes);
            }
        }
        ShowTextTips(nDamage.ToString());
        // Totals are updated after the death branch: this unit's taken damage and the attacker's
        // dealt damage are written back before UI_DPS is dispatched.
        tHeroData.nDPS_D += nDamage;
        SetHeroData(tHeroData);

        tEnemyData.nDPS_A += nDamage;
        enemyHero.SetHeroData(tEnemyData);
        PlayHitEffect(tEnemyData.nAttribute);
        UEvent mUEvent2 = new UEvent(EVENT_KEY.UI_DPS.ToString());
        ObjectEventDispatcher.dispatcher.dispatchEvent(mUEvent2, this);
    }

    /// <summary>
    /// Instantiates Prefabs/HitEffect/Hit_&lt;id&gt; as a child of this unit, raising ids 1 and 4
    /// by 0.25, removes it after two seconds and plays Sound/Skill/A&lt;id&gt;. A missing prefab
    /// makes Instantiate throw.
    /// </summary>
    void PlayHitEffect(int nEffectID){
        string strPath = string.Format("Prefabs/HitEffect/Hit_{0}", nEffectID);
        GameObject pHitEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load(strPath) as GameObject);
        pHitEffect.transform.parent = this.transform;
        if(nEffectID == 1 || nEffectID == 4){
            pHitEffect.transform.localPosition = new Vector3(0,0.25f,0);
        }else{
            pHitEffect.transform.localPosition = new Vector3(0,0.0f,0);
        }
        Destroy(pHitEffect, 2);
        //音效
        string strPathE = string.Format("Sound/Skill/A{0}", nEffectID);
        HippieManager.Instance.m_pSoundManager.PlaySoundEffect(strPathE);
    }

    /// <summary>
    /// 设置一个动作
    /// </summary>
    /// <param name="nState"></param>
    public void SetActionState(int nState){
        // An unchanged value is not written again, since Update calls this every frame.
        if(GetActionState() == nState){
            return;
        }
        
		m_pAnimator.SetInteger("ActionState", nState);

    }
    /// <summary>
    /// 返回当前的动作状态
    /// </summary>
    /// <returns></returns>
    public int GetActionState(){
        return m_pAnimator.GetInteger("ActionState");
    }
    //开始攻击
    public void OnAttack(){
        HeroData tHeroData = GetHeroData();
        //AttackType_Parabola
        System.Type tType = System.Type.GetType(string.Format("AttackType_{0}", tHeroData.nAttackType));
        MonoBehaviour pMB = (MonoBehaviour)this.transform.GetComponent(tType);
        if(!pMB){
            this.gameObject.AddComponent(tType);
            pMB = (MonoBehaviour)this.transform.GetComponent(tType);
        }
        pMB.Invoke("OnAttack",0);
    }
    //根据属性克制排序
    //火->风->土->水->火
    int GetKZState(int nEnemyAttribute){
        //0普通
        //1克制 提升30%攻击
        //2反克制 降低30%伤害
        int nKZState = 0;
        // Returns 1 when this unit's attribute beats the given one, 2 when it loses, and 0
        // otherwise. Wins run in the cycle 1, 2, 5, 3, 4 and back to 1; for example, attribute 5
        // against 3 gives 1, and against 2 gives 2.
        int nAttribute = GetHeroData().nAttribute;
        if(nAttribute == 1){
            if(nEnemyAttribute == 2){
                //火克风
                nKZState = 1;
            }else if(nEnemyAttribute == 4){
                 //水克火
                nKZState = 2;   //反克制
            }  
        }else if(nAttribute == 2){
            if(nEnemyAttribute == 5){
                //风克土
                nKZState = 1;
            }else if(nEnemyAttribute == 1){
                //火克风
                nKZState = 2;   //反克制
            } 
        }
        else if(nAttribute == 3){
            if(nEnemyAttribute == 4){
                //土克水
                nKZState = 1;
            }else if(nEnemyAttribute == 5){
                 //风克土
                nKZState = 2;   //反克制
            }  
        }
        else if(nAttribute == 4){
            if(nEnemyAttribute == 1){
                //水克火
                nKZState = 1;
            }else if(nEnemyAttribute == 3){
                 //土克水
                nKZState = 2;   //反克制
            } 
        }
        else if(nAttribute == 5){
            if(nEnemyAttribute == 3){
                nKZState = 1;
            }else if(nEnemyAttribute == 2){
                 //风克土
                nKZState = 2;   //反克制
            } 
        }
        return  nKZState;
    }

    /// <summary>
    /// 头顶飘字
    /// </summary>
    /// <param name="strData"></param>
    public void ShowTextTips(string strData){
        // Places the Text prefab under Canvas at this unit's screen point, 40 pixels higher. It
        // pops to scale 1.1 in 0.1 s and rises 60 units over 0.5 s in parallel; one second after
        // the pop it fades for 0.6 s and is then destroyed.
        Transform pCanvasTransform = GameObject.Find("Canvas").transform;
        GameObject tPrefabText = UnityEngine.Resources.Load("Prefabs/UI/Text") as GameObject;
        GameObject pTipsText = GameObject.Instantiate(tPrefabText);
        pTipsText.transform.SetParent(pCanvasTransform, false);
        Vector3 tPosition = Camera.main.WorldToScreenPoint(this.transform.position);
        tPosition.y += 40;
        pTipsText.transform.position = tPosition;
        pTipsText.GetComponent<UnityEngine.UI.Text>().text = strData;

        Sequence mSequence = DOTween.Sequence();
        mSequence.Append(pTipsText.transform.DOScale(new Vector3(1.1f,1.1f,1.1f),0.1f));
        pTipsText.transform.DOMoveY(pTipsText.transform.position.y + 60,0.5f);
        mSequence.AppendInterval(1);
        mSequence.AppendCallback(delegate() {
            pTipsText.GetComponent<UnityEngine.UI.Text>().DOFade(0,0.6f).OnComplete(()=> {
                UnityEngine.Object.Destroy(pTipsText);
            });
        });
    }
    //播放技能动作后回待机动作
    void CheckActionComplete(){
        // Reads layer 0 of the Animator; once normalizedTime reaches 1 (one full play) and the
        // current state is named A1 or S1 from ACTION_STATE, it sets idle. Any other state leaves
        // the action state as it is.
        AnimatorStateInfo pSAnimStateIn = m_pAnimator.GetCurrentAnimatorStateInfo(0);
        if (pSAnimStateIn.normalizedTime >= 1)
        {
            if(pSAnimStateIn.IsName(ACTION_STATE.A1.ToString()) || pSAnimStateIn.IsName(ACTION_STATE.S1.ToString())){
                SetActionState(0);
            }
        }
    }
}
