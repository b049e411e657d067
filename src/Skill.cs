/*
 * Drives one skill slot for a player, partner or enemy: stats come from SkillStaticData, the skill
 * is cast through the owner's animation, and the weapons it spawns are kept in a list. Init or
 * InitButton load a skill ID and its table data; OnChantAndSkill or OnCallSkill then pick a target
 * and parent, start the cooldown and count a use. Weapons are built by Weapon.CreateWeapon. They
 * can be created and started later with CreateWeapon followed by OnStartSkill, or restarted with
 * OnStartMultiSkill. The owner's tag ("Player", "Partner", "Enemy", "Death") decides which
 * controller type m_master is cast to and whether any action runs.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class Skill : MonoBehaviour {
	public MonoBehaviour m_master;
	public bool isButton;
	[SerializeField]
	private int m_ButtonNo;
	[SerializeField]
	private bool m_IsNormalAttack;
	public Image m_SkillIcon;
	public Text m_SkillName;
	public ButtonCD m_BtnCdDisplay;
	private int m_SkillID;
	private float m_distance;  //使用的距離
	/// <summary>
	/// Starts at the current time, so a new skill is not in cooldown until OnStartCD pushes this
	/// forward.
	/// </summary>
	private DateTime m_dtCdEndTime = DateTime.UtcNow;  //CD時間
	private int m_priority;//priority優先選擇技能
	private int m_LimitCount;
	/// <summary>
	/// Default true, so a skill is usable by count before Init reads LimitCount.
	/// </summary>
	private bool m_LimitInfinity = true;
	private int m_UseCount;
	private Dictionary<int,int> m_SpSkillTable;
	/// <summary>
	/// Starts empty, so the RemoveAll and loops in OnStartMultiSkill and OnStartSkill work before
	/// any weapon has been created.
	/// </summary>
	private List<Weapon> m_WeaponList = new List<Weapon>();

	public Skill()
	{
	}

	public Skill(MonoBehaviour master,int skillID)
	{
		Init(master,skillID);
	}

	public int SkillID { 
		get {
			// For an object tagged "Player", the special-table ID replaces the stored ID whenever
			// the ability flag is set, so every lookup below (CD, animation, trigger, effects)
			// uses the substituted skill while it holds.
			if(m_master.tag.Equals("Player")&&(m_master as CharacterControl).CharacterStatus.fightAbi.isSpExtraDmg){
				MyGameTools.ShowLog(string.Format("爆氣效果：技能增強{0} >> {1}",m_SkillID,SpSkillID));
					return SpSkillID;
			}else {
					return m_SkillID;
			}
		} 
	}
	/// <summary>
	/// 確認技能是否進入CD時間
	/// </summary>
	/// <value><c>true</c> if this instance is cd; otherwise, <c>false</c>.</value>
	public bool IsCD {get {return m_dtCdEndTime.CompareTo(DateTime.UtcNow)>0;}}
	/// <summary>
	/// 使用技能的距離
	/// </summary>
	/// <value>The skill distance.</value>
	public float SkillDistance {get{ return m_distance*GameManagerControl.BasicAtkRange;}}
	/// <summary>
	/// 技能優先選擇項目
	/// </summary>
	/// <value>The skill priority.</value>
	public float SkillPriority {get{ return m_priority;}}
	/// <summary>
	/// 使用次數限制
	/// </summary>
	/// <value><c>true</c> if this instance can use by count; otherwise, <c>false</c>.</value>
	public bool CanUseByCount { get{ return m_LimitCount > 0 || m_LimitInfinity;}}
	/// <summary>
	/// Gets the use count.
	/// 使用技能的次數
	/// </summary>
	/// <value>The use count.</value>
	public int UseCount { get{ return m_UseCount;}}

	/// <summary>
	/// Only partners can return true. Any partner below half its max HP qualifies, which covers the
	/// quarter-HP check too. Otherwise Random.Range(0,100) gives 0–99, so values 50–99 give an even
	/// chance.
	/// </summary>
	public bool IsAmongPriority{
		get {
			if(m_master.CompareTag("Partner")){
				CharacterControl pc = (m_master as CharacterControl);
				if(pc.CharacterStatus.fightAbi.hp<pc.CharacterStatus.fightAbi.max_hp*0.25f){
					return true;
				}
				if(pc.CharacterStatus.fightAbi.hp<pc.CharacterStatus.fightAbi.max_hp*0.5f){
					return true;
				}
				return UnityEngine.Random.Range(0,100)>=50;
			}
			return false;
		}
	}

	public void Init(MonoBehaviour master,int keyid)
	{
		m_master = master;
		m_SkillID = keyid;
		// When ValidType is 1 the skill's Radius is its range; otherwise Distance is used. Both
		// are later scaled by SkillDistance.
		m_distance = ((SkillStaticData.s_SkillMap[keyid].ValidType!=1)?SkillStaticData.s_SkillMap[keyid].Distance:SkillStaticData.s_SkillMap[keyid].Radius);
		m_priority = SkillStaticData.s_SkillMap[keyid].Priority;
		// Reads the stored ID directly, not SkillID, so the special-table substitution does not
		// affect range, priority or limit.
		m_LimitInfinity = SkillStaticData.s_SkillMap[keyid].LimitCount == 0;
		m_LimitCount = SkillStaticData.s_SkillMap[keyid].LimitCount;
		if(isButton){
			InitButton(m_SkillID);
		}
	}

	public void InitButton(int keyid)
	{
		m_SkillID = keyid;
		if(m_IsNormalAttack){
			// A normal-attack button only swaps its icon. Other buttons also set the highlighted,
			// pressed and disabled sprites, using the "-1" and "-2" suffixed variants of the
			// picture name.
			m_SkillIcon.sprite = MyGameTools.GetSprite("Sprite/"+SkillStaticData.s_SkillMap[m_SkillID].SkillPicture);
		}else{
			Button btn = GetComponent<Button>();
			SpriteState ss = btn.spriteState;
			m_SkillIcon.sprite = MyGameTools.GetSprite("Sprite/"+SkillStaticData.s_SkillMap[m_SkillID].SkillPicture+"-1");
			ss.highlightedSprite = MyGameTools.GetSprite("Sprite/"+SkillStaticData.s_SkillMap[m_SkillID].SkillPicture+"-1");
			ss.pressedSprite = MyGameTools.GetSprite("Sprite/"+SkillStaticData.s_SkillMap[m_SkillID].SkillPicture);
			ss.disabledSprite = MyGameTools.GetSprite("Sprite/"+SkillStaticData.s_SkillMap[m_SkillID].SkillPicture+"-2");
			btn.spriteState = ss;
		}
		m_SkillName.text = MyLocalization.Get(SkillStaticData.s_SkillMap[m_SkillID].SkillNameID);
		m_BtnCdDisplay.m_imageCD.sprite = m_SkillIcon.sprite;
		m_BtnCdDisplay.PositiveCDTime();
		// Saves the chosen ID per button, e.g. button 2 writes key "MySkill02".
		PlayerPrefs.SetInt("MySkill0"+m_ButtonNo,keyid);
	}
	/// <summary>
	/// Called when [master skill].
	/// 施法者施放技能
	/// </summary>
	public void OnChantAndSkill()
	{
		GameObject target = null;
		GameObject parent = null;
		// ValidType 1 casts with no target, attached to the caster. Other types search for a
		// target and attach to the scene manager object.
		if(SkillStaticData.s_SkillMap[SkillID].ValidType==1){//選取目標
			target = null;
			parent = m_master.gameObject;
		}else{
			CharacterControl gc = m_master as CharacterControl;//我的座標
			float distance = SkillStaticData.s_SkillMap[SkillID].Distance;
			// The search reaches from the model's edge, e.g. model radius 0.5 + distance 2 × range
			// 1.5 = 3.5.
			float radius = gc.fModelRadius+distance*GameManagerControl.BasicAtkRange;
			target = GetTarget(SkillStaticData.s_SkillMap[SkillID].SkillTarget,radius);
			parent = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject;
		}
		OnCallSkill(target,parent);
	}

	private void OnCallMasterSkillAnim(animType animID)
	{
		// Does nothing for animType.None or a dead owner. Otherwise it forwards to the controller
		// type that matches the tag.
		if(animID==animType.None){
			return;
		}
		if(m_master.CompareTag("Death")){
			return;
		}
		bool isEnemy = m_master.tag == "Enemy";
		if(isEnemy){
			EnemyControl possessor = m_master as EnemyControl;
			possessor.OnAnimSkill(animID);
		}else{
			CharacterControl possessor = m_master as CharacterControl;
			possessor.OnAnimSkill(animID);
		}
	}

	/// <summary>
	/// Registers a callback on the owner's animation event; the callback runs when that event
	/// fires, not now.
	/// </summary>
	private void OnSetMasterSkillAction(Action act)
	{
		if(m_master.CompareTag("Death")){
			return;
		}
		bool isEnemy = m_master.tag == "Enemy";
		if(isEnemy){
			EnemyControl possessor = m_master as EnemyControl;
			possessor.m_MecAnimator.GetAnimEvent.OnSetSkillAction(act);
		}else{
			CharacterControl possessor = m_master as CharacterControl;
			possessor.animCharacter.AnimEvent.OnSetSkillAction(act);
		}
	}

	private float GetSkillDelay(int skillID)
	{
		// Returns a fixed delay for each listed ID, and 0 for any other ID.
		if(skillID==85001||skillID==85013){
			return 1.38f;
		}else if(skillID==85002||skillID==85014){
			return (3f/12f);
		}else if(skillID==85004||skillID==85016){
			return 1.62f;
		}else if(skillID==85005||skillID==85017){
			return (20f/12.0f*0.6f);
		}else if(skillID==85007){
			return 1f;
		}else if(skillID==85020){
			return 1.33f;
		}else if(skillID==85021){
			return 0.85f;
		}else if(skillID==85019){
			return 0.5f;
		}else if(skillID==85022){
			return 1.85f;
		}
		return 0;
	}
	/// <summary>
	/// Called when [weapon trigger action].
	/// 技能開始行為
	/// </summary>
	public void OnStartMultiSkill()
	{
		if(m_master.CompareTag("Death")){
			return;
		}
		// Drops entries whose script is gone before checking whether any remain unstarted.
		m_WeaponList.RemoveAll(MyGameTools.IsScriptEmpty);
		// When some weapon in the list is unstarted, only those are started. When every weapon is
		// already running, or the list is empty, a new set is created for the enemy's current
		// attack target and started.
		if(OnChackWeaponStart()){
			for(int i = 0;i<m_WeaponList.Count;i++){
				if(!m_WeaponList[i].isStartWeapon){
					m_WeaponList[i].StartWeapon();
				}
			}
		}else {
			// ValidType 1 or 7 attaches to the caster with no target. Other types attach to the
			// scene manager and aim at the AI's attack object, or null if it has none.
			GameObject parent = ((SkillStaticData.s_SkillMap[SkillID].ValidType!=1)&&
				(SkillStaticData.s_SkillMap[SkillID].ValidType!=7))?MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject:m_master.gameObject;
			EnemyControl gc = m_master.GetComponent<EnemyControl>();
			GameObject target = (SkillStaticData.s_SkillMap[SkillID].ValidType==1||
				SkillStaticData.s_SkillMap[SkillID].ValidType==7)?null:((gc.GetAISys.GetAttackObject!=null)?gc.GetAISys.GetAttackObject.gameObject:null);
			List<Weapon> weaponList = Weapon.CreateWeapon(SkillID,gc,target,parent,false);
			for(int i = 0;i<weaponList.Count;i++){
				weaponList[i].StartWeapon();
			}
			m_WeaponList = weaponList;
		}
	}
	public bool OnChackWeaponStart()
	{
		bool isStart = false;
		for(int i = 0; i<m_WeaponList.Count;i++){
			// True as soon as one weapon reports isStartWeapon false; false for an empty list.
			isStart = isStart || !m_WeaponList[i].isStartWeapon;
		}
		return isStart;
	}
	/// <summary>
	/// 創建多重共進法術
	/// </summary>
	public void CreateWeapon()
	{
		if(m_master.CompareTag("Death")){
			return;
		}
		GameObject parent = ((SkillStaticData.s_SkillMap[SkillID].ValidType!=1)&&
			(SkillStaticData.s_SkillMap[SkillID].ValidType!=7))?MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject:m_master.gameObject;
		EnemyControl gc = m_master.GetComponent<EnemyControl>();
		GameObject target = (SkillStaticData.s_SkillMap[SkillID].ValidType==1||
			SkillStaticData.s_SkillMap[SkillID].ValidType==7)?null:((gc.GetAISys.GetAttackObject!=null)?gc.GetAISys.GetAttackObject.gameObject:null);
		// Creates weapons without starting them. OnStartSkill starts them afterwards.
		m_WeaponList = Weapon.CreateWeapon(SkillID,gc,target,parent,false);
	}
	/// <summary>
	/// Called when [weapon trigger action].
	/// 技能開始行為
	/// </summary>
	public void OnStartSkill()
	{
		if(m_master.CompareTag("Death")){
			return;
		}
		m_WeaponList.RemoveAll(MyGameTools.IsScriptEmpty);
		for(int i = 0;i<m_WeaponList.Count;i++){
			m_WeaponList[i].StartWeapon();
		}
	}

	public List<Weapon> WeaponList{ get{return m_WeaponList;}}

	public void OnCallSkillAnim(GameObject target,GameObject parent,bool isNmlAttack){
		if(isNmlAttack){
			// Random.Range(0,2) yields 0 or 1, so each attack animation has an even chance.
			if(UnityEngine.Random.Range(0,2)==0){
				OnCallMasterSkillAnim(animType.Attack01);
			}else{
				OnCallMasterSkillAnim(animType.Attack02);
			}
		}else { 
			OnCallMasterSkillAnim(SkillStaticData.s_SkillMap[SkillID].SkillAnimation);
		}
		// Creates the weapons but does not start them.
		m_WeaponList = Weapon.CreateWeapon(SkillID,m_master,target,parent,false);
	}

	public void OnCallSkill(GameObject target,GameObject parent)
	{
		MyGameTools.ShowLog(m_master.name+">>施放技能 "+name);
		bool isEnemy = m_master.tag == "Enemy";
		if(!isEnemy){
			CharacterControl gc = m_master as CharacterControl;
			// A character already in an attack state ignores the call, so no cooldown or use count
			// is spent.
			if(gc.animCharacter.isAttackState){
				return;
			}
		}
		OnCallMasterSkillAnim(SkillStaticData.s_SkillMap[SkillID].SkillAnimation);
		OnSetMasterSkillAction(()=>{
			// Checked again because the owner may die between starting the animation and its event
			// firing.
			if(m_master.CompareTag("Death")){
				return;
			}
			m_WeaponList = Weapon.CreateWeapon(SkillID,m_master,target,parent,false);
			for(int i = 0;i<m_WeaponList.Count;i++){
				m_WeaponList[i].StartWeapon();
			}
		});
		// The cooldown and counters change right away, even though the weapons only appear when
		// the animation event fires.
		OnStartCD();  //CD時間
		// For unlimited skills this can go below zero; CanUseByCount still holds because of
		// m_LimitInfinity.
		m_LimitCount --;
		m_UseCount++;
	}

	private GameObject GetTarget(int skilltarget,float radius)
	{
		GameObject target = null;
		bool isEnemy = m_master.tag == "Enemy";
		try{
		// Enemies treat skilltarget 2 as themselves and 1 as no target. Characters treat 1 as
		// themselves and 2 as the attack object found within the radius. Any other value yields
		// null.
		if(isEnemy){
			EnemyControl gc = m_master as EnemyControl;
			if(skilltarget==1){
				target = null;
			}else if(skilltarget==2){
				target = gc.gameObject;
			}

		}else{
			CharacterControl gc = m_master as CharacterControl;//我的類別

			if(skilltarget==1){
				target = gc.gameObject;
			}else if(skilltarget==2){
					target = gc.FindAttackObject(radius).gameObject;
			}
		}
		}catch(NullReferenceException){
			return null;
		}
		return target;
	}

	private IEnumerator ieDelayTime(float delay,Action callback)
	{
		// With no delay it still waits one frame before running the callback.
		if(delay<=0)
			yield return null;
		else
			yield return new WaitForSeconds(delay);
		callback();
		yield break;
	}

	void OnStartCD()//durarion時間
	{
		// Uses SkillID, so a substituted skill applies its own cooldown length.
		float cooldown = SkillStaticData.s_SkillMap[SkillID].CD;
		m_dtCdEndTime = DateTime.UtcNow.AddSeconds(cooldown); 
		if(isButton){	//按鈕CD狀態
			m_BtnCdDisplay.ActiveCDTime(cooldown);
		}
	}

	public bool IsSkillTriggerOn(Skill[] skillList)
	{
		// A trigger type of none always allows the skill. Any type not handled below refuses it.
		SkillStaticData.SkillTriggerPack skillTrigger = SkillStaticData.s_SkillMap[SkillID].GetSkillTrigger();
		if(skillTrigger.type == SkillStaticData.SkillTriggerType.none){
			return true;
		}
		if(skillTrigger.type == SkillStaticData.SkillTriggerType.attackerHalfHp){
			return TriggerInAttackerHalfHp();
		}
		if(skillTrigger.type == SkillStaticData.SkillTriggerType.deffenderHalfHp){
			return TriggerInDefenderHalfHp();
		}
		if(skillTrigger.type == SkillStaticData.SkillTriggerType.afterSkill){
			// Looks up the named skill among the given list and passes once it has been used at
			// least count times.
			return TriggerInAfterSkill(GetSkillByID(skillList,skillTrigger.keyID),skillTrigger.count);
		}
		if(skillTrigger.type == SkillStaticData.SkillTriggerType.hitCount){
			return TriggerInMyHitCount(skillTrigger.count);
		}
		if(skillTrigger.type == SkillStaticData.SkillTriggerType.spEvent){
			return TriggerInSpEvent(skillTrigger.keyID);
		}
		return false;
	}
	private Skill GetSkillByID(Skill[] list,int id)
	{
		foreach(Skill skill in list){
			// Compares each skill's SkillID, which may already be its substituted ID.
			if(skill.SkillID==id){
				return skill;
			}
		}
		Debug.LogError("沒有這個技能:"+id);
		return null;
	}
	private bool TriggerInAttackerHalfHp()
	{
		bool isEnemy = m_master.tag == "Enemy";
		
		try{
		if(isEnemy){
			EnemyControl gc = m_master as EnemyControl;
			// Strictly below half, e.g. 49/100 passes and 50/100 does not.
			float hpRatio = (float)gc.EnemyStatus.fightAbi.hp/(float)gc.EnemyStatus.fightAbi.max_hp;
			return hpRatio<0.5f;
			
		}else{
			CharacterControl gc = m_master as CharacterControl;//我的類別
			float hpRatio = (float)gc.CharacterStatus.fightAbi.hp/(float)gc.CharacterStatus.fightAbi.max_hp;
			return hpRatio<0.5f;
		}
		}catch(NullReferenceException){
			return false;
		}
	}
	private bool TriggerInDefenderHalfHp()
	{
		bool isEnemy = m_master.tag == "Enemy";
		try{
		// Only non-enemy owners check this, and they test the manager's player HP rather than
		// their own. Enemy owners always get false.
		if(!isEnemy){
			CharacterControl gc = m_master as CharacterControl;//我的類別
			float hpRatio = (float)gc.m_CharacterManager.player.CharacterStatus.fightAbi.hp/(float)gc.m_CharacterManager.player.CharacterStatus.fightAbi.max_hp;
			return hpRatio<0.5f;
		}
		}catch(NullReferenceException){
			return false;
		}
		return false;
	}
	private bool TriggerInMyHitCount(int count)
	{
		bool isEnemy = m_master.tag == "Enemy";
		
		try{
		if(isEnemy){
			EnemyControl gc = m_master as EnemyControl;  //我的類別
			// Strictly greater, e.g. a count of 3 needs 4 hits.
			return gc.HitCount>count;
		}else{
			CharacterControl gc = m_master as CharacterControl;//我的類別
			return gc.HitCount>count;
		}
		}catch(NullReferenceException){
			return false;
		}
	}
	private bool TriggerInAfterSkill(Skill sk,int count)
	{
		if(sk == null){
			return false;
		}
		return sk.UseCount>=count;
	}
	private bool TriggerInSpEvent(int eventID)
	{
		return false;
	}
	private int CheckChapterSkill(int skillID)
	{
		// Swaps certain skill IDs for the current chapter's variant. Any other ID and chapter
		// pairing is returned unchanged.
		int chapter = StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Chapter;
		if(skillID==85003 && chapter==1){  //莉雅
			return 85015;
		}else if(skillID==85004 && chapter==2){ //米娜
			return 85016;
		}else if(skillID==85002 && chapter==3){  //娜娜
			return 85014;
		}else if(skillID==85001 && chapter==4){  //秋女
			return 85013;
		}else if(skillID==85001 && chapter==5){  //秋女
			return 85013;
		}else if(skillID==85005 && chapter==6){  //芽衣
			return 85017;
		}
		return skillID;
		
		
	}

	private int SpSkillID{
		get{
			// The table is fetched on first read and cached. IDs missing from it fall back to the
			// stored ID.
			if(m_SpSkillTable==null){
				m_SpSkillTable = GameManagerControl.GetSpSkillTable();
			}
			if(m_SpSkillTable.ContainsKey(m_SkillID)){
				return m_SpSkillTable[m_SkillID];
			}else{
				return m_SkillID;
			}
		}
	}
}
