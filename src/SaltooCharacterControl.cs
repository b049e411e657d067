using UnityEngine;

/// <summary>
/// 系統控制薩爾圖腳本。
/// </summary>
public class SaltooCharacterControl : CharacterControl
{
    /// <summary>
    /// 暴怒狀態粒子特效。
    /// </summary>
    public GameObject m_gFXSpMode;
    /// <summary>
    /// 憤怒特效。
    /// </summary>
    private ActiveParticle angerParticle;

    private void Start()
    {
        // Resets the scene's static characterDetermination whenever this component starts.
        SceneManagerControl.characterDetermination = 0;
    }
    /// <summary>
    /// 初始化。
    /// </summary>
    public override void Init()
    {
        //Tag
        m_chTag = CharacterManagerControl.CharacterTag.Saltoo;
        //取得 Components
        fsmCharacter = GetComponent<PlayMakerFSM>();
        animCharacter = GetComponent<SaltooAnimControl>();
        // The same chapter Player ID serves as both the ability ID and the weapon ID.
        OnInitStatus(
            StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Player,
            CharacterSpecies.Orcs, CharacterJob.鐵匠師);
        animCharacter.OnChangeEquipment(
            StageStaticData.s_StageMap[(int)PlayerSaveData.s_PlayerData.NowChapterID].Player);

        // Requires m_gFXSpMode to be assigned in the scene. OnActiveSuperMode adds the component
        // later if it is missing.
        angerParticle = m_gFXSpMode.GetComponent<ActiveParticle>();
        base.Init();
    }
    /// <summary>
    /// 初始化。
    /// </summary>
    public void Init(int abilityID)
    {
        //Tag
        m_chTag = CharacterManagerControl.CharacterTag.Saltoo;
        //取得 Components
        fsmCharacter = GetComponent<PlayMakerFSM>();
        animCharacter = GetComponent<SaltooAnimControl>();
        // The same ID is used both for stats and for choosing equipment.
        OnInitStatus(abilityID, CharacterSpecies.Orcs, CharacterJob.鐵匠師);
        animCharacter.OnChangeEquipment(abilityID);
        base.Init();
    }
    /// <summary>
    /// 自動鎖定敵人。
    /// </summary>
    /// <param name="skillID"></param>
    public override void OnAutoFindEnemy(int skillID)
    {

    }
    /// <summary>
    /// 初始化技能。
    /// </summary>
    /// <param name="abilityID"></param>
    public override void OnInitSkill(int abilityID)
    {
        OnSetMySkillAtUI();
    }
    /// <summary>
    /// 設定技能位置在UI上。
    /// </summary>
    public void OnSetMySkillAtUI(bool isChangeCharacter = false)
    {
        OnSetSkillAtUI(AbilityID, isChangeCharacter);
    }
    /// <summary>
    /// 激活爆氣狀態。
    /// </summary>
    public override void OnActiveSuperMode(bool isOn)
    {
        MyGameTools.ShowLog("薩爾圖爆氣func");
        if (angerParticle == null)
        {
            angerParticle = m_gFXSpMode.AddComponent<ActiveParticle>();
        }
        angerParticle.SetActive(isOn);
        base.OnActiveSuperMode(isOn);
    }
    /// <summary>
    /// 開啟角色死亡畫面。
    /// </summary>
    public override void OnDie()
    {
        // Shows the death screen only. Unlike the companions, this does not clear aggro or change
        // the tag.
        m_CharacterManager.m_GameManager.OnShowDead();
        MyGameTools.ShowLog("薩爾圖死亡");
    }
    /// <summary>
    /// 復活，重置Buff。
    /// </summary>
    public override void OnRelive()
    {
        // Buffs are cleared before the base revive, so revived stats start free of buffs.
        m_BuffContinue.OnResetAllBuff();
        base.OnRelive();
    }

    #region Walkable
    /// <summary>
    /// 暫停操作。
    /// </summary>
    /// <param name="time"></param>
    public override void OnPauseWalkable(float time)
    {
        // Pausing this character disables the main UI input, not a navigation agent, and it is
        // turned back on after the given time; a later call replaces the earlier pending unlock.
        m_CharacterManager.m_GameManager.m_MainUI.OnSetActive(false, true);
        CancelInvoke("EnableWalkable");
        Invoke("EnableWalkable", time);
    }
    /// <summary>
    /// 回復操作能力。
    /// </summary>
    public override void EnableWalkable()
    {
        m_CharacterManager.m_GameManager.m_MainUI.OnSetActive(true, true);
    }
    #endregion
}
