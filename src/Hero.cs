/*
 * Runs one combat unit. Each frame it mirrors the sprite to match its facing and picks an idle or
 * walk animation, unless an action animation is playing. It also resolves incoming hits through a
 * chain of halo effects, elemental counters, death rewards and floating text. The unit's stats are
 * not held here: GetHeroData and SetHeroData read and write the shared battle data in
 * HippieManager, indexed by the order number parsed from the object's name, so every change must
 * be written back through SetHeroData. OnAttack hands the attack to a component chosen by attack
 * type, and OnCasting applies damage through each target's OnTakeDamage, which also credits the
 * attacker's dealt-damage total.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Hero : MonoBehaviour
{
    /// <summary>
    /// Set once HP drops to zero or below; afterwards Update returns early and OnTakeDamage ignores
    /// further hits.
    /// </summary>
    public bool m_bDead = false;
    /// <summary>
    /// Chooses which list in the shared battle data holds this unit's stats (vEnemyData when true,
    /// vHeroData otherwise) and which side's halos apply to it.
    /// </summary>
    public bool m_bEnemy = false;
	/// <summary>
	/// Facing flag: true mirrors the sprite with localScale.x = -1, false restores 1.
	/// </summary>
	public bool m_bLOR = false;
    private float m_fAttackCD = 0.0f;
    public int m_nHeroID;
    private int m_nMaxW = 3;
    /// <summary>
    /// One-based slot of this unit in its side's battle data list, parsed from the GameObject name
    /// in Start.
    /// </summary>
    private int m_nCurOrder;
    public Animator m_pAnimator = null;
    /// <summary>
    /// Spawn position captured in Start, in local coordinates.
    /// </summary>
    public Vector2 m_vQDpos;
    /// <summary>
    /// While true, Update still applies facing but leaves the animation state alone.
    /// </summary>
    public bool m_bMoveTarget = false;
    /// <summary>
    /// Units hit by OnCasting; each entry must carry a Hero component.
    /// </summary>
    public List<Transform> m_vTargetList;
    // Start is called before the first frame update
    void Start()
    {
        m_vTargetList = new List<Transform>();
        // int.Parse throws unless the object name is a plain integer; a unit named "1" reads index
        // 0 of its side's list.
        m_nCurOrder = int.Parse(this.transform.name);
        m_pAnimator = this.GetComponent<Animator>();
        m_pAnimator.speed = 4;
        m_vQDpos = this.transform.localPosition;
        SetLOR(true);
    }
    public int GetCurOrder(){
        return  m_nCurOrder;
    }
    /// <summary>
    /// Reads HippieManager on every call, so it sees changes made by any unit; m_nCurOrder must lie
    /// between 1 and the list count or the indexer throws.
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
    /// <summary>
    /// Replaces the whole record in the same slot; callers read with GetHeroData, modify the copy,
    /// then pass it back here.
    /// </summary>
    public void SetHeroData(HeroData tHeroData){
        if(m_bEnemy){
            HippieManager.Instance.m_tPrewarData.vEnemyData[m_nCurOrder - 1] = tHeroData;
        }else{
            HippieManager.Instance.m_tPrewarData.vHeroData[m_nCurOrder - 1] = tHeroData;
        }
    }
    /// <summary>
    /// Sets facing by side: true gives player units m_bLOR true and enemies false, and false
    /// inverts both, so the two sides always face opposite ways.
    /// </summary>
    public void SetLOR(bool bTrue)
    {
        if(bTrue){
            if(m_bEnemy){
                m_bLOR = false;
            }else{
                 m_bLOR = true;
            }
        }else{
            if(!m_bEnemy){
                m_bLOR = false;
            }else{
                 m_bLOR = true;
            }
		}
    }
    /// <summary>
    /// 攻击时对所有目标计算伤害
    /// </summary>
    /// <param name="strName"></param>
    public void OnCasting(string strName){
        // Only the "A1" name deals damage; each listed target takes this unit's current nAttack,
        // which the rally halo in OnTakeDamage can raise during the fight.
        if(strName == "A1"){
            for(int i = 0; i < m_vTargetList.Count; i++){
                m_vTargetList[i].GetComponent<Hero>().OnTakeDamage(this.transform, GetHeroData().nAttack);
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Dead units stop here, so neither facing nor animation is touched while the death
        // animation plays before Destroy.
        if(m_bDead){
            return;
        }

		if(m_bLOR == false){
			Vector3 tempScale = this.transform.localScale;
			tempScale.x = 1;
			this.transform.localScale = tempScale;
		}else{
			Vector3 tempScale = this.transform.localScale;
			tempScale.x = -1;
			this.transform.localScale = tempScale;
		}

        if(m_bMoveTarget){
            return;
        }
        // Update never overrides action states 2 or 3 once they are set.
        int nActionState = GetActionState();
        if(nActionState == 2 || nActionState == 3 ){
            return;
        }
        // Falls back to idle (0), except player units before HippieManager reports the game
        // started, which get state 1; SetActionState ignores a repeat of the current value.
        int nTarget = 0;
        if(!m_bEnemy && !HippieManager.Instance.m_bStartGame){
            nTarget = 1;
        }
        SetActionState(nTarget);
    }
    /// <summary>
    /// Scans the opposing side's children under GameScene ("Player" for enemies, "Enemy" for player
    /// units), skipping missing and dead units, and returns the nearest one strictly closer than
    /// the starting radius, or null. Enemies search within 15 units and player units within 5; for
    /// example, a player with living enemies 4 and 6 units away gets the one 4 away.
    /// </summary>
    Transform GetEnemy(){
        Transform pEnemy = null;
        float fMinD = 5;
        if(m_bEnemy){
            fMinD = 15;
        }
        Transform pGame = GameObject.Find("GameScene").transform;
        if(m_bEnemy){
            //敌人寻找自己
            Transform pEnemies = pGame.Find("Player");
            for(int i = 0; i < pEnemies.childCount; i++){
                Transform heroTrans = pEnemies.GetChild(i);
                if(!heroTrans){
                    continue;
                }
                if(heroTrans.GetComponent<Hero>().m_bDead){
                    continue;
                }
                float fDis = Vector2.Distance(this.transform.position, heroTrans.position);
                if(fDis < fMinD){
                    fMinD = fDis;
                    pEnemy = heroTrans;
                }
            }
        }else{
            //自己寻找敌人
            Transform pEnemies = pGame.Find("Enemy");
            for(int i = 0; i < pEnemies.childCount; i++){
                Transform heroTrans = pEnemies.GetChild(i);
                if(!heroTrans){
                    continue;
                }
                if(heroTrans.GetComponent<Hero>().m_bDead){
                    continue;
                }
                // Player units ignore enemies whose x is beyond m_nMaxW (3).
                if(heroTrans.position.x > m_nMaxW){
					continue;
				}
                float fDis = Vector2.Distance(this.transform.position, heroTrans.position);
                if(fDis < fMinD){
                    fMinD = fDis;
                    pEnemy = heroTrans;
                }
            }
        }
        return pEnemy;
    }
    //回复自己多少百分比的血量
    public void OnAddHP(int nBFB){
        // Heals a percentage of max nHP, truncated: nHP 250 with nBFB 10 heals 25. The float text
        // and news report the full amount even when the cap at nHP absorbs part of it.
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
        // Hits on a dead unit are dropped before any roll, news or text.
        if(m_bDead){
            return;
        }
        string strHc = "触发:";
        Hero enemyHero = pEnemy.GetComponent<Hero>();
        HeroData tHeroData = GetHeroData();
        HeroData tEnemyData = enemyHero.GetHeroData();
        // Dodge uses this unit's own side's halo, while crit, rage, cripple and counter below use
        // the attacker's side (!m_bEnemy). Random.Range(0, 100) yields 0 to 99, so a value of 10
        // passes on 11 of 100 rolls.
        EffectData tDodge = HippieManager.Instance.m_pConfigManage.GetHaloValue(11, m_bEnemy);
        if(tDodge.fValue > 0 && UnityEngine.Random.Range(0, 100) <= tDodge.fValue){
            // A dodge shows 0 and returns before HP, damage totals or the hit effect change.
            nDamage = 0;
            HippieManager.Instance.AddNews(strHc + tDodge.strDes);

            ShowTextTips(nDamage.ToString());
            return;
        }
        EffectData tCrit = HippieManager.Instance.m_pConfigManage.GetHaloValue((int)HEROGH.HALO_DT, !m_bEnemy);
        // Crit doubles the damage, then rage adds its percent of the doubled value: 100 becomes
        // 200, and rage 50 makes 300. Rage applies only on a crit.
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
            // Cripple multiplies by 11 and rolls independently of crit, so both can stack: 100
            // with both and no rage becomes 2200.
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
        // Countering raises damage by 30 percent, then halo 2 adds its percent of that: 100
        // becomes 130, and a halo value of 20 makes 156. Being countered cuts damage to 70
        // percent, truncated, so 15 becomes 10.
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
        // Nothing clamps HP, so it can go below zero.
        tHeroData.nCurHP -= nDamage;
        HippieManager.Instance.AddNews(strHW);
        // Death sets state 4 and destroys the object after two seconds; m_bDead blocks later hits
        // in the meantime.
        if(tHeroData.nCurHP <= 0){
            //死亡状态
            m_bDead = true;
            SetActionState(4);
            Destroy(this.gameObject, 2);
            string strNews = "";
            // Gold is ten per level and is added to the user's total whichever side dies; player
            // units pay half, truncated, so level 3 gives 15.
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
            // Rally halo 14 is looked up for the dying unit's own side. Every entry on that side
            // whose nHalon1 or nHalon2 matches its nID gains fValue percent attack, truncated: 50
            // attack with a value of 20 becomes 60.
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
        // Damage taken and damage dealt are added after the death branch; both records are then
        // written back and a UI_DPS event is dispatched.
        tHeroData.nDPS_D += nDamage;
        SetHeroData(tHeroData);

        tEnemyData.nDPS_A += nDamage;
        enemyHero.SetHeroData(tEnemyData);
        // The hit effect and its sound are chosen by the attacker's attribute.
        PlayHitEffect(tEnemyData.nAttribute);
        UEvent mUEvent2 = new UEvent(EVENT_KEY.UI_DPS.ToString());
        ObjectEventDispatcher.dispatcher.dispatchEvent(mUEvent2, this);
    }

    /// <summary>
    /// Loads Prefabs/HitEffect/Hit_&lt;id&gt; from Resources, parents it to this unit and removes
    /// it after two seconds; ids 1 and 4 sit 0.25 higher. The prefab must exist, or Instantiate
    /// throws on null.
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
        // Skipping an unchanged value keeps Update from setting the same integer every frame.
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
        // Resolves the class named AttackType_ followed by nAttackType, adds it on first use and
        // runs its OnAttack through Invoke with zero delay. Type.GetType with a bare name searches
        // only the calling assembly and the core library, so the class must live there.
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
    public int GetKZState(int nEnemyAttribute){
        //0普通
        //1克制 提升30%攻击
        //2反克制 降低30%伤害
        int nKZState = 0;
        // Compares this unit's attribute with the given one and returns 1 if this unit counters
        // it, 2 if it is countered, and 0 otherwise, including unknown values. The wins form one
        // cycle, 1 over 2 over 5 over 3 over 4 over 1, and each loss mirrors a win.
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
        // Spawns the Text prefab under the object named Canvas, at this unit's screen point plus
        // 40 pixels. The sequence scales the text to 1.1 in 0.1 s, waits 1 s, then fades it over
        // 0.6 s and destroys it. The 60-unit rise runs alongside, outside the sequence, and ends
        // before the fade starts.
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

}
