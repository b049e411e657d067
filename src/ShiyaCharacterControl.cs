/*
 * Sets up and drives the Shiya character on top of the shared CharacterControl base. Init reads
 * the current chapter's Ally02 stage entry to set status and equipment, caches the ActiveParticle
 * on the super-mode effect object, then runs the base Init. The other overrides pass attacks,
 * death, revival and walk pauses on to the game manager and main UI.
 */
using UnityEngine;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using RawDataSystem;
using Spine;
using SoundSystem;


//角色控制
public class ShiyaCharacterControl : CharacterControl {

	public GameObject m_gFXSpMode;
	ActiveParticle angerParticle;
	public SceneManagerControl characterDeter;
	void Start()
	{
		// The field is static, so this value is shared by every instance rather than held per
		// character.
		SceneManagerControl.characterDetermination = 1;
	}
	public override void Init() 
	{
		m_chTag = CharacterManagerControl.CharacterTag.Shiya;
		fsmCharacter = GetComponent<PlayMakerFSM> ();
		animCharacter = GetComponent<ShiyaAnimControl> ();
		//V2 Initial for data
		OnInitStatus (StageStaticData.s_StageMap [(int)PlayerSaveData.s_PlayerData.NowChapterID].Ally02, CharacterSpecies.Elf, CharacterJob.祈福師);
		animCharacter.OnChangeEquipment (StageStaticData.s_StageMap [(int)PlayerSaveData.s_PlayerData.NowChapterID].Ally02);
        // This can be null if the effect object has no ActiveParticle; OnActiveSuperMode adds one
        // in that case.
        angerParticle = m_gFXSpMode.GetComponent<ActiveParticle>();
        base.Init ();
	}
    
    public override void OnInitSkill(int abilityID)
    {
    }
  
	public void OnSetMySkillAtUI(bool isChangeCharacter = false)
	{
		OnSetSkillAtUI (AbilityID, isChangeCharacter);
	}
    #region 爆氣
    /// <summary>
    /// 爆炸爆SKILL開關
    /// </summary>
    /// <param name="isOn">If set to <c>true</c> is on.</param>
    public override void OnActiveSuperMode(bool isOn)
    {
		MyGameTools.ShowLog("頌雅爆氣func");
        m_gFXSpMode.SetActive(isOn);
        if(angerParticle == null)
        {
            // Adding the component here gives the SetActive call below a target on the first
            // super-mode toggle.
            angerParticle = m_gFXSpMode.AddComponent<ActiveParticle>();
        }
        angerParticle.SetActive(isOn); 
		base.OnActiveSuperMode (isOn);
    }
    #endregion
	public override void OnNmlAttack(){
		OnAnimAttack();
		m_CharacterManager.m_GameManager.m_MainUI.m_AttackBtn.OnChantAndSkill();
	}

	#region 死亡
	/// <summary>
	/// 死亡
	/// </summary>
	public override void OnDie()
	{
		m_CharacterManager.m_GameManager.OnShowDead ();
		MyGameTools.ShowLog("頌雅死亡");
	}
	/// <summary>
	/// 復活
	/// </summary>
	public override void OnRelive()
	{
		// Buffs are cleared before the base revival logic runs.
		m_BuffContinue.OnResetAllBuff ();
		base.OnRelive ();
	}
	#endregion

    /// <summary>
    /// //停止移動多久秒
    /// </summary>
    /// <param name="time">Time.</param>
    public override void OnPauseWalkable(float time)
    {
        // Passing false turns the main UI controls off; EnableWalkable later passes true to turn
        // them back on.
        m_CharacterManager.m_GameManager.m_MainUI.OnSetActive(false,true);
        // The controls stay locked until the Invoke fires after time seconds; calling this again
        // before then replaces the earlier call's pending unlock.
        CancelInvoke("EnableWalkable");
        Invoke("EnableWalkable", time);


    }
    /// <summary>
    /// Invoke calls this method by its string name, so renaming it would stop the scheduled unlock
    /// from running.
    /// </summary>
    public override void EnableWalkable()
    {
        m_CharacterManager.m_GameManager.m_MainUI.OnSetActive(true,true);
    }
}
