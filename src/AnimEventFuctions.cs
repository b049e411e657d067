/*
 * Receives Animator animation events and forwards each one to the global managers reached through
 * MyGameEventManager.s_MyGameEventManager, covering camera shake, stage and boss callbacks, sound,
 * particle effects and cutscene steps. An effect ID goes through GetParticle to a MyPoolGameObject
 * descriptor. That descriptor is then either spawned from the pool at an inspector-assigned
 * anchor, or instantiated with MyGameTools.AddChild and later removed by OnDestroyParticle. A
 * monster's special ability runs in a coroutine that reschedules itself: it stays on for the
 * skill's ValidTime and off for its CD, and repeats until OnStopSpAbilityFX. The cutscene
 * coroutines pause the game, swap the main camera for a child "Camera", wait for dialogue to end
 * and then resume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AnimEventFuctions : MonoBehaviour {

    //角色攻擊的Callback實作
    System.Action Attack;

    //震動參數
    [SerializeField]
    private int shakePower;

    /// <summary>
    /// Together with shakePower, supplies the power and duration for all three modes of
    /// OnTESTShakeCameraParam, so tuning is done per prefab rather than passed in by the animation
    /// event.
    /// </summary>
    [SerializeField]
    private float shakeTime;

    //產生技能位置
    public Transform m_tfEarthCrackPos;

    //怪物
    [Header("怪物特殊")]
    public ActiveParticle m_gSpAbilityFX1;

    public ActiveParticle m_gSpAbilityFX2;

    public ActiveParticle m_gSpAbilityFX3;

    public ActiveParticle m_gSpAbilityFX4;

    /// <summary>
    /// Key into SkillStaticData.s_SkillMap. If it is missing, the four ability effects still
    /// toggle, but no weapons are made and the auto loop logs an error and stops.
    /// </summary>
    public int m_SpAbilitySkillID;

    /// <summary>
    /// Owner of the special-ability weapons. It must be set by OnInitBossSpAbility before the loop
    /// runs, because both weapon creation and the error log dereference it.
    /// </summary>
    private EnemyControl monster;

    /// <summary>
    /// Weapons alive during the current active phase. Set when the ability turns on, interrupted
    /// and cleared when it turns off.
    /// </summary>
    private Weapon[] m_weapons;
    /// <summary>
    /// Handle of the running ability loop. While it is non-null, OnSetSpAbilityAuto will not start
    /// a second loop.
    /// </summary>
    private Coroutine crtnSpAbilityAuto;

    //角色
    [Header("角色特殊")]
    public GameObject m_gWalkFX;

    [SerializeField]
    private GameObject m_gWaterFX;

    /// <summary>
    /// The three water levels stack: higher shield levels switch on more of these objects, as
    /// traced in OnShowWaterShield.
    /// </summary>
    [SerializeField]
    private GameObject m_gWaterLevel1;

    [SerializeField]
    private GameObject m_gWaterLevel2;

    [SerializeField]
    private GameObject m_gWaterLevel3;

    [SerializeField]
    private MeshRenderer m_gArrow;

    [SerializeField]
    private GameObject m_gArrowFX;

    [SerializeField]
    private ActiveParticle m_gFootFX_116R;

    [SerializeField]
    private ActiveParticle m_gFootFX_116L;

    [SerializeField]
    private ActiveParticle m_gFootFX_117R;

    [SerializeField]
    private ActiveParticle m_gFootFX_117L;

    //角色、怪物
    [Header("特效噴發點")]
    [SerializeField]
    private Transform m_tfBuffPos;

    [SerializeField]
    private Transform m_tfHurtPos;

    /// <summary>
    /// Public anchor read by OnAddWeaponFX and OnWeaponFX, and by GetFXPos for FXPosition.Weapon.
    /// </summary>
    public Transform m_tfWeaponPos;

    //怪物專用位置
    [Header("怪物特效噴發點")]
    [SerializeField]
    private Transform m_tfHeadPos;

    [SerializeField]
    private Transform m_tfRightPos;

    [SerializeField]
    private Transform m_tfLeftPos;

    //過場時boss說話時冒煙
    ParticleSystem m_bossheadtalkfx;

    // 過場，直式視窗時，暫停主攝影機，找到指定位置的攝影機
    Camera m_MainCamera;

    //第一次給過場劇情使用的存放的地方，目前給主線202種馬腳本使用
    [SerializeField]
    private MyFunctionTrigger[] m_DramaTriggerArray;

    void Start() {
    }

    /// <summary>
    /// Replaces any earlier callback rather than adding to it, so only the most recently set action
    /// runs on the next attack event.
    /// </summary>
    public void OnSetSkillAction(Action callback) {
        Attack = callback;
    }

    /// <summary>
    /// Does nothing while no callback has been set, so an attack event fired before
    /// OnSetSkillAction is harmless.
    /// </summary>
    public void OnCallSkillAction() {
        if (Attack != null) {
            Attack();
        }
    }

    //根據表來調整該動畫的震動參數
    public void OnTESTShakeCameraParam(int type) {
        // Type 1 shakes both axes, 2 shakes vertically and 3 horizontally; any other value is
        // ignored.
        if (type == 1) {
            OnShakeCameraBoth(shakePower, shakeTime);
        } else if (type == 2) {
            OnShakeCameraVertical(shakePower, shakeTime);
        } else if (type == 3) {
            OnShakeCameraHorizontal(shakePower, shakeTime);
        }
    }

    /// <summary>
    /// Overload with no parameters, leaving mode, power and time to the manager's own defaults.
    /// </summary>
    public void OnShakeCamera() {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnCameraShake();
    }

    public void OnShakeCameraHorizontal(int power, float time) {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnCameraShake(GameManagerControl.CameraShakeMode.Horizontal, power, time);
    }

    public void OnShakeCameraVertical(int power, float time) {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnCameraShake(GameManagerControl.CameraShakeMode.Vertical, power, time);
    }

    public void OnShakeCameraBoth(int power, float time) {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnCameraShake(GameManagerControl.CameraShakeMode.Both, power, time);
    }

    public void OnResumeBossCamera() {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.OnBossCameraAnimEvent();
    }

    public void OnBossAnimEvent() {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.OnBossAnimEvent();
    }
    
    public void OnEarthCrack() {
        if (m_tfEarthCrackPos == null) {
            Debug.LogError("沒有指定裂痕位置");
            return;
        }
        // Spawned with no parent and then moved to the anchor's world position, so the crack stays
        // on the ground where it appeared while the character moves on. A null from the pool is
        // skipped.
        Transform crack = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(MyPoolGameObjectManage.EarthCrack, null);
        if (crack != null) {
            crack.position = m_tfEarthCrackPos.position;
        }
    }

    // 主角攻擊事件
    public void OnCharacterAttack() {
        OnCallSkillAction();
    }

    // 怪物攻擊事件
    public void OnEnemyAttack() {
    }

    public void OnSoundEffect(string filename) {
        // The event string is converted to a MyEffectSound member, with MyEffectSound.None passed
        // to ToEnum as the default.
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(filename.ToEnum(MyEffectSound.None));
    }

    public void OnStartSpAbilityFX() {
        OnSetSpAbilityAuto();
    }

    /// <summary>
    /// Stops the loop and then forces the off state, which hides the effects and interrupts the
    /// weapons. A later OnStartSpAbilityFX begins a fresh cycle from the active phase.
    /// </summary>
    public void OnStopSpAbilityFX() {
        if (crtnSpAbilityAuto != null) {
            StopCoroutine(crtnSpAbilityAuto);
            crtnSpAbilityAuto = null;
        }
        OnSetSpAbilityFX(false);
    }

    /// <summary>
    /// Stores the owner first, because starting the loop immediately reaches OnSetSpAbilityFX and
    /// the monster.name log.
    /// </summary>
    public void OnInitBossSpAbility(EnemyControl em) {
        monster = em;
        OnStartSpAbilityFX();
    }

    /// <summary>
    /// The four effects toggle even when the skill ID is missing; the s_SkillMap check only gates
    /// weapon creation and interruption.
    /// </summary>
    private void OnSetSpAbilityFX(bool isOn) {
        m_gSpAbilityFX1.SetActive(isOn);
        m_gSpAbilityFX2.SetActive(isOn);
        m_gSpAbilityFX3.SetActive(isOn);
        m_gSpAbilityFX4.SetActive(isOn);
        if (!SkillStaticData.s_SkillMap.ContainsKey(m_SpAbilitySkillID)) {
            return;
        }
        if (isOn) {
            // Builds the skill's weapons with the monster as the first argument and its GameObject
            // as the fourth, then starts each one.
            m_weapons = Weapon.CreateWeapon(m_SpAbilitySkillID, monster, null, monster.gameObject, false, null).ToArray();
            if (m_weapons != null) {
                foreach (Weapon wp in m_weapons) {
                    wp.StartWeapon();
                }
            }
        } else {
            // Interrupts the weapons and drops the array, so a second off call finds null and does
            // nothing.
            if (m_weapons != null) {
                foreach (Weapon wp in m_weapons) {
                    wp.InterruptWeapon();
                }
            }
            m_weapons = null;
        }
    }

    /// <summary>
    /// The guard keeps at most one loop running. The loop clears the handle itself before calling
    /// back in here to chain the next cycle.
    /// </summary>
    private void OnSetSpAbilityAuto() {
        if (crtnSpAbilityAuto != null) {
            return;
        }
        crtnSpAbilityAuto = StartCoroutine(ieAutoSpAbilitySkill());
    }

    /// <summary>
    /// One cycle lasts ValidTime plus CD. For example, with ValidTime 5 and CD 10, the ability
    /// turns on at 0 s, turns off at 5 s and turns on again at 15 s.
    /// </summary>
    private IEnumerator ieAutoSpAbilitySkill() {
        // On a missing ID the coroutine ends while crtnSpAbilityAuto remains non-null. No new loop
        // can start until OnStopSpAbilityFX clears the handle.
        if (!SkillStaticData.s_SkillMap.ContainsKey(m_SpAbilitySkillID)) {
            Debug.LogError(monster.name + ">> 沒有設定特殊技能ID");
            yield break;
        }
        float cdTime = SkillStaticData.s_SkillMap[m_SpAbilitySkillID].CD;
        float continueTime = SkillStaticData.s_SkillMap[m_SpAbilitySkillID].ValidTime;
        OnSetSpAbilityFX(true);
        yield return new WaitForSeconds(continueTime);
        OnSetSpAbilityFX(false);
        yield return new WaitForSeconds(cdTime);
        // Clears the handle first, so OnSetSpAbilityAuto schedules the next cycle.
        crtnSpAbilityAuto = null;
        OnSetSpAbilityAuto();
    }

    /// <summary>
    /// Animation events pass strings, and only the exact text "true" shows the effect. "True", "1"
    /// or an empty string all hide it.
    /// </summary>
    public void OnWalkFXVisible(string isVisible) {
        if (m_gWalkFX == null) {
            return;
        }
        m_gWalkFX.SetActive(isVisible == "true");
    }

    /// <summary>
    /// The level is cumulative. Level 1 shows only m_gWaterLevel3, level 2 adds m_gWaterLevel2, and
    /// level 3 or more shows all three. Zero or a negative value hides everything, including
    /// m_gWaterFX.
    /// </summary>
    public void OnShowWaterShield(int level) {
        if (m_gWaterLevel1 == null || m_gWaterLevel2 == null || m_gWaterLevel3 == null || m_gWaterFX == null) {
            Debug.LogError("缺少特效 water shield");
            return;
        }
        m_gWaterLevel1.SetActive(level >= 3);
        m_gWaterLevel2.SetActive(level >= 2);
        m_gWaterLevel3.SetActive(level >= 1);
        m_gWaterFX.SetActive(level > 0);
    }

    /// <summary>
    /// Enables the arrow's renderer rather than its GameObject, and toggles m_gArrowFX by the same
    /// "true" test.
    /// </summary>
    public void OnShowArrow(string isVisible) {
        if (m_gArrow == null) {
            Debug.LogError("缺少 m_gArrow");
            return;
        }
        m_gArrow.enabled = isVisible == "true";
        m_gArrowFX.SetActive(isVisible == "true");
    }

    public void OnShowFootFX116(string isVisible) {
        // Both feet must be assigned, otherwise neither is toggled.
        if (m_gFootFX_116R == null | m_gFootFX_116L == null) {
            Debug.LogError("缺少特效 m_gFoot116FX");
            return;
        }
        m_gFootFX_116R.SetActive(isVisible == "true");
        m_gFootFX_116L.SetActive(isVisible == "true");
    }

    public void OnShowFootFX117(string isVisible) {
        if (m_gFootFX_117R == null | m_gFootFX_117L == null) {
            Debug.LogError("缺少特效 m_gFoot117FX");
            return;
        }
        m_gFootFX_117R.SetActive(isVisible == "true");
        m_gFootFX_117L.SetActive(isVisible == "true");
    }

    /// <summary>
    /// The Add*FX family instantiates a fresh copy under the anchor and schedules its removal after
    /// the descriptor's Timer. The coroutine runs on the scene manager, so the cleanup continues
    /// even if this GameObject is disabled or destroyed first.
    /// </summary>
    public void OnAddRightFX(int id)
    {
        if (m_tfRightPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null)
        {
            Transform target = MyGameTools.AddChild(MyGameTools.GetAsset(asset.Prefabname, asset.Pathname), m_tfRightPos).transform;
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(OnDestroyParticle(target, asset.Timer));
        }
    }

    public void OnAddBuffFX(int id)
    {
        if (m_tfBuffPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null)
        {
            Transform target = MyGameTools.AddChild(MyGameTools.GetAsset(asset.Prefabname, asset.Pathname), m_tfBuffPos).transform;
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(OnDestroyParticle(target, asset.Timer));
        }
    }

    public void OnAddHurtFX(int id)
    {
        if (m_tfHurtPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null)
        {
            Transform target = MyGameTools.AddChild(MyGameTools.GetAsset(asset.Prefabname, asset.Pathname), m_tfHurtPos).transform;
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(OnDestroyParticle(target, asset.Timer));
        }
    }

    public void OnAddWeaponFX(int id)
    {
        if (m_tfWeaponPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null)
        {
            Transform target = MyGameTools.AddChild(MyGameTools.GetAsset(asset.Prefabname, asset.Pathname), m_tfWeaponPos).transform;
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(OnDestroyParticle(target, asset.Timer));
        }
    }

    /// <summary>
    /// The pooled counterpart of OnAddBuffFX. The pool parents the effect to the anchor, and the
    /// local reset pins it to the anchor's origin at unit scale so it follows the character.
    /// </summary>
    public void OnBuffFX(int id)
    {
        if (m_tfBuffPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null) {
            Transform target = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(asset, m_tfBuffPos);
            if (target != null) {
                target.localRotation = new Quaternion(0f, 0f, 0f, 0);
                target.localPosition = Vector3.zero;
                target.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Spawned with no parent and given the anchor's world pose, so the effect stays where it was
    /// emitted instead of following the character.
    /// </summary>
    public void OnLeaveBuffFX(int id)
    {
        if (m_tfBuffPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null) {
            Transform target = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(asset, null);
            if (target != null) {
                target.rotation = m_tfBuffPos.rotation;
                target.position = m_tfBuffPos.position;
            }
        }
    }

    /// <summary>
    /// Instantiated under the scene manager's transform and placed at the buff anchor's world pose.
    /// Like OnLeaveBuffFX it is left behind, but its removal comes from OnDestroyParticle rather
    /// than the pool.
    /// </summary>
    public void OnAddLeaveBuffFX(int id) {
        if (m_tfBuffPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null) {
            Transform target = MyGameTools.AddChild(MyGameTools.GetAsset(asset.Prefabname, asset.Pathname), MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.transform, false).transform;
            target.rotation = m_tfBuffPos.rotation;
            target.position = m_tfBuffPos.position;
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(OnDestroyParticle(target, asset.Timer));
        }
    }

    /// <summary>
    /// A time of zero skips the wait; FX_111, for example, is hidden at once. The effect is then
    /// hidden through ActiveParticle when present, or else deactivated directly. After one frame
    /// the loop polls until the object is inactive in the hierarchy, and only then destroys it.
    /// </summary>
    IEnumerator OnDestroyParticle(Transform tr, float time)
    {
        if(time != 0f)
            yield return Yielders.GetWaitForSeconds(time);
        ActiveParticle ap = tr.GetComponent<ActiveParticle>();
        if (ap != null)
            ap.SetActive(false);
        else
            tr.gameObject.SetActive(false);
        yield return null;
        while(tr.gameObject.activeInHierarchy)
        {
            yield return null;
        }
        Destroy(tr.gameObject);
    }

    public void OnHurtFX(int id) {
        if (m_tfHurtPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null) {
            Transform target = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(asset, m_tfHurtPos);
            if (target != null) {
                target.localRotation = new Quaternion(0f, 0f, 0f, 0);
                target.localPosition = Vector3.zero;
                target.localScale = Vector3.one;
            }
        }
    }

    public void OnWeaponFX(int id) {
        if (m_tfWeaponPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null) {
            Transform target = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(asset, m_tfWeaponPos);
            if (target != null) {
                target.localRotation = new Quaternion(0f, 0f, 0f, 0);
                target.localPosition = Vector3.zero;
                target.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Turns an animation-event ID into an effect descriptor. Some IDs return shared static
    /// descriptors from MyPoolGameObjectManage, while the rest build a new one on each call from a
    /// prefab name, a timer in seconds and the "Particle" folder. For example, 1062 gives
    /// "FX_106-2" with 1.25 s. Any ID not listed logs an error and returns null, and every caller
    /// then does nothing.
    /// </summary>
    private MyPoolGameObject GetParticle(int id)
    {
        if (id == 101) {
            return MyPoolGameObjectManage.FX101;
        } else if (id == 102) {
            return MyPoolGameObjectManage.FX102;
        } else if (id == 103) {
            return MyPoolGameObjectManage.FX103;
        } else if (id == 105) {
            return MyPoolGameObjectManage.FX105;
        } else if (id == 106) {
            // The second constructor argument is the Timer that OnDestroyParticle waits for before
            // removing an instantiated copy.
            return new MyPoolGameObject("FX_106", 1.5f, "Particle");
        } else if (id == 1062) {
            return new MyPoolGameObject("FX_106-2", 1.25f, "Particle");
        } else if (id == 107) {
            return new MyPoolGameObject("FX_107", 1.0f, "Particle");
        } else if (id == 108) {
            return new MyPoolGameObject("FX_108", 0.6f, "Particle");
        } else if (id == 109) {
            return new MyPoolGameObject("FX_109", 3.0f, "Particle");
        } else if (id == 1092) {
            return new MyPoolGameObject("FX_109-2", 3.0f, "Particle");
        } else if (id == 110) {
            return new MyPoolGameObject("FX_110", 1.5f, "Particle");
        } else if (id == 111) {
            return new MyPoolGameObject("FX_111", 0f, "Particle");
        } else if(id == 11402) {
            return MyPoolGameObjectManage.FX11402;
        } else if (id == 115) {
            return new MyPoolGameObject("FX_115", 2.0f, "Particle");
        } else if (id == 116) {
            return new MyPoolGameObject("FX_116", 1.5f, "Particle");
        } else if (id == 117) {
            return new MyPoolGameObject("FX_117", 1.5f, "Particle");
        } else if (id == 118) {
            return new MyPoolGameObject("FX_118", 1.5f, "Particle");

        //測試用特效
        }else if(id == 3001) {
            return new MyPoolGameObject("TestFX_Arrow", 0.25f, "Particle");
        }else if(id == 3002) {
            return new MyPoolGameObject("TestFX_Saltoo", 1.25f, "Particle");
        }else if(id == 3003) {
            return new MyPoolGameObject("TestFX_Shiya", 1.25f, "Particle");
        }
        Debug.LogError("沒有指定的特效檔");
        return null;
    }

    //怪物專屬
    public void OnHeadFX(int id)
    {
        if (m_tfHeadPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null) {
            Transform target = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(asset, m_tfHeadPos);
            if (target != null) {
                target.localRotation = new Quaternion(0f, 0f, 0f, 0);
                target.localPosition = Vector3.zero;
                target.localScale = Vector3.one;
            }
        }
    }

    public void OnLeftFX(int id)
    {
        if (m_tfLeftPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null) {
            Transform target = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(asset, m_tfLeftPos);
            if (target != null) {
                target.localRotation = new Quaternion(0f, 0f, 0f, 0);
                target.localPosition = Vector3.zero;
                target.localScale = Vector3.one;
            }
        }
    }

    public void OnRightFX(int id)
    {
        if (m_tfRightPos == null) {
            Debug.LogError("沒有指定武器特效位置");
            return;
        }
        MyPoolGameObject asset = GetParticle(id);
        if (asset != null) {
            Transform target = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(asset, m_tfRightPos);
            if (target != null) {
                target.localRotation = new Quaternion(0f, 0f, 0f, 0);
                target.localPosition = Vector3.zero;
                target.localScale = Vector3.one;
            }
        }
    }

	/// <summary>
	/// Unlike the fixed-anchor methods, the parent comes from GetFXPos, so a missing anchor falls
	/// back to the parent transform instead of logging.
	/// </summary>
	public void OnSetParticle(FXPosition pos, int id) {
		MyPoolGameObject asset = GetParticle(id);
		if (asset != null) {
			Transform target = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(asset, GetFXPos(pos));
			if (target != null) {
				target.localRotation = new Quaternion(0f, 0f, 0f, 0);
				target.localPosition = Vector3.zero;
				target.localScale = Vector3.one;
			}
		}
	}

    /// <summary>
    /// An unmatched tag or an unassigned anchor both fall back to this object's parent. For
    /// example, FXPosition.Head on a character without m_tfHeadPos returns transform.parent, which
    /// is null if this object is a root.
    /// </summary>
    public Transform GetFXPos(FXPosition posTag) {
        Transform target = null;
        if (posTag == FXPosition.Buff) {
            target = m_tfBuffPos;
        } else if (posTag == FXPosition.Weapon) {
            target = m_tfWeaponPos;
        } else if (posTag == FXPosition.Hurt) {
            target = m_tfHurtPos;
        } else if (posTag == FXPosition.Head) {
            target = m_tfHeadPos;
        } else if (posTag == FXPosition.Left) {
            target = m_tfLeftPos;
        } else if (posTag == FXPosition.Right) {
            target = m_tfRightPos;
        }
        if (target == null)
        {
            target = this.transform.parent;
        }
        return target;
    }

    public void PerformanceSummonMonsters(){
        // Parented to the scene manager so the effect outlives this object, which is destroyed 0.3
        // s later. It is placed at a fixed world offset of (1.5, 0, -0.7) from this object.
        Transform summonFX = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObject(MyPoolGameObjectManage.FX2024, MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.transform);
        if (summonFX != null) {
            summonFX.position = this.transform.position + new Vector3(1.5f, 0f, -0.7f);
            summonFX.localScale = Vector3.one;
            summonFX.rotation = Quaternion.identity;
        }
        Destroy(this.gameObject, 0.3f);
    }

    public void OpenAndCamera(){
        StartCoroutine(IOpenAndCamera());
    }

    /// <summary>
    /// Covers the screen for 0.45 s with a fade to black and back; nothing else changes in between.
    /// </summary>
    IEnumerator IOpenAndCamera() {

        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.FadeinBlackPage();
        yield return Yielders.GetWaitForSeconds(0.45f);

        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.FadeOutBlackPage();
    }

    /// <summary>
    /// Disables a child named "Collider" found by FindAllChild under this object. CloseFence
    /// re-enables the same child, and both do nothing if it is not found.
    /// </summary>
    public void OpenFence() {
        Transform tr = MyGameTools.FindAllChild(this.gameObject, "Collider");
        if (tr != null)
            tr.gameObject.SetActive(false);
    }

    public void CloseFence() {
        Transform tr = MyGameTools.FindAllChild(this.gameObject, "Collider");
        if (tr != null)
            tr.gameObject.SetActive(true);
    }

    //上升Boss開始對話
    public void OpenAndCameraForHead(){
        StartCoroutine(IOpenAndCameraForHead());
    }

    IEnumerator IOpenAndCameraForHead(){

        // Pauses the game and hides the main UI before the fade. Both are restored only at the
        // very end of this coroutine.
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnPauseGame();
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(isShow: false);
        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.FadeinBlackPage();
        yield return Yielders.GetWaitForSeconds(0.45f);
        // The main camera is kept in a field because Camera.main returns only an enabled camera
        // tagged MainCamera. Once it is disabled here, CloseBossHeadTalk could no longer find it
        // to turn it back on.
        m_MainCamera = Camera.main;
        m_MainCamera.gameObject.SetActive(false);
        // The dialogue camera is searched for under the parent's hierarchy, so this component must
        // sit under a parent that owns a child named "Camera".
        Transform talkCamera = MyGameTools.FindAllChild(this.transform.parent.gameObject, "Camera");
        if(talkCamera != null) {
            talkCamera.gameObject.SetActive(true);
        }
        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.FadeOutBlackPage();
        yield return Yielders.GetWaitForSeconds(0.25f);
        BossHeadTalkFX();
        yield return Yielders.GetWaitForSeconds(2f);
        // After the 2 s wait, one more frame passes before IsTalk is polled. The loop then waits
        // however long the dialogue runs.
        yield return null;
        while (MyGameEventManager.s_MyGameEventManager.m_MyFungusManager.IsTalk) {
            yield return null;
        }
        if(m_bossheadtalkfx != null)
            m_bossheadtalkfx.Stop();
        yield return Yielders.GetWaitForSeconds(0.5f);
        // Fires the "Close" trigger on this object's Animator. The camera swap is not undone here;
        // CloseBossHeadTalk does that.
        this.GetComponent<Animator>().SetTrigger("Close");
        yield return Yielders.GetWaitForSeconds(3f);
        // Brings the UI back with isHideExp set and resumes the game, ending the cutscene about 3
        // s after the close animation starts.
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(isShow: true, isHideExp: true);
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnResumeGame();
    }

   
    //上升Boss，boss頭部冒出互動煙
    public void BossHeadTalkFX(){
        // Kept in a field so that the talk coroutine and CloseBossHeadTalk can stop this smoke
        // later. The second effect plays together with its children and is stopped by the delayed
        // callback after 3 s.
        m_bossheadtalkfx = MyGameTools.FindAllChild(this.transform.parent.gameObject, "ron05_boss_fire").GetComponent<ParticleSystem>();
        if(m_bossheadtalkfx != null)
            m_bossheadtalkfx.Play();
        ParticleSystem bossheadtalkfx2 = MyGameTools.FindAllChild(this.transform.parent.gameObject, "smallrock").GetComponent<ParticleSystem>();
        if(bossheadtalkfx2 != null)
            bossheadtalkfx2.Play(true);
        StartCoroutine(MyGameTools.IDelay(3f, 
                                          () => {
                bossheadtalkfx2.Stop(true);
                                          }));
    }

    /// <summary>
    /// Reverses the camera swap from IOpenAndCameraForHead: it stops the smoke, re-enables the
    /// remembered main camera and hides the dialogue camera. Each step is skipped if its object is
    /// null or not found.
    /// </summary>
    public void CloseBossHeadTalk(){
        if(m_bossheadtalkfx != null)
            m_bossheadtalkfx.Stop();
        if(m_MainCamera != null)
            m_MainCamera.gameObject.SetActive(true);
        Transform talkCamera = MyGameTools.FindAllChild(this.transform.parent.gameObject, "Camera");
        if(talkCamera != null)
            talkCamera.gameObject.SetActive(false);
    }

    //提供劇情Animator ScriptFunction使用
    public void DramaAnimatorEnd() {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.OnDramaAnimatorEnd();
    }

    /// <summary>
    /// Rejects any index outside the array with an error log, so a bad number in an animation event
    /// does not throw.
    /// </summary>
    public void TriggerDramaByArray(int index) {
        if(index < 0 || index >= m_DramaTriggerArray.Length) {
            Debug.LogError("找不到對應的DramaTrigger");
            return;
        }
        m_DramaTriggerArray[index].OnStartTriggerEvent();
    }

    /// <summary>
    /// Starts the given trigger directly, with no bounds or null check.
    /// </summary>
    public void TriggerDrama(MyFunctionTrigger trigger) {
        trigger.OnStartTriggerEvent();
    }

}
