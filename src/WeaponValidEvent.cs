/*
 * Runs a list of inspector-configured side effects each time its Weapon reports a hit. Init
 * installs OnTriggerEvent as the weapon's m_ValidEvent callback and enables every entry. Each hit
 * then walks the entries in order: it plays a sound, shakes the camera, changes the attacker's
 * animation speed, spawns a particle or launches a follow-up skill, and disables any entry not
 * marked to repeat. Particles are placed on the weapon, at a computed hit point, on the attacker
 * or on the hit object. They come from the pool or are fresh instances that a coroutine later
 * deactivates and destroys. Follow-up skills are created and started after configured delays.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using CoreDataTable;
using Random = UnityEngine.Random;

public class WeaponValidEvent : MonoBehaviour
{

    /// <summary>
    /// Entries run in array order on every hit. ValidEventEnable is set to true by Init and cleared
    /// once a one-shot entry has fired.
    /// </summary>
    public ValidEventParameter[] Parameter;

    /// <summary>
    /// The weapon whose hits drive this component; it also supplies the attacker type, the player
    /// or enemy, and validType.
    /// </summary>
    private Weapon m_Master;

    /// <summary>
    /// Must run before hits can reach this component, because it installs the callback and arms the
    /// entries.
    /// </summary>
    public void Init(Weapon master)
    {
        m_Master = master;
        // Plain assignment replaces any callback already stored on the weapon.
        m_Master.m_ValidEvent = OnTriggerEvent;

        // Re-enables every entry, so calling Init again re-arms the one-shot entries.
        for (int i = 0; i < Parameter.Length; i++)
        {
            Parameter[i].ValidEventEnable = true;
        }
    }


    /// <summary>
    /// def is the object that was hit and isBuff marks a buff hit; only particle entries read them.
    /// </summary>
    public void OnTriggerEvent(IMyGameObject def, bool isBuff)
    {
        for (int i = 0; i < Parameter.Length; i++)
        {
            // A disabled entry is skipped; the entries after it still run.
            if (!Parameter[i].ValidEventEnable)
            {
                continue;
            }
            else
            {
                if (Parameter[i].Type == WeaponValidEventType.Audio)
                {
                    PlayAudio(Parameter[i]);
                }
                else if (Parameter[i].Type == WeaponValidEventType.ShakeCamera)
                {
                    ShakeCamera(Parameter[i]);
                }
                else if (Parameter[i].Type == WeaponValidEventType.Particle)
                {
                    OnCreateParticle(def, Parameter[i], isBuff);                    
                }
                else if (Parameter[i].Type == WeaponValidEventType.BreakPoint)
                {
                    BreakPoint(Parameter[i]);                    
                }
                else if (Parameter[i].Type == WeaponValidEventType.StartSkill)
                {
                    StartWeapon(Parameter[i]);                  
                }
            }
            // A non-repeating entry is disabled after its first hit whatever its type, so it fires
            // at most once until Init runs again.
            if (!Parameter[i].ValidEventRepeat)
            {
                Parameter[i].ValidEventEnable = false;
            }
        }
    }


    //播放音樂
    private void PlayAudio(ValidEventParameter parameter)
    {
        // Passes MyEffectSound.None to ToEnum as the fallback value for AudioName.
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(parameter.AudioName.ToEnum<MyEffectSound>(MyEffectSound.None));
    }


    //搖晃畫面
    private void ShakeCamera(ValidEventParameter parameter)
    {
        // Amount and time are handed directly to the stage camera's shake.
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.m_camera.OnShakeCamera(parameter.Amount, parameter.time);        
    }

    //控制技能或玩家動畫
    private void BreakPoint(ValidEventParameter parameter)
    {
        // Applies AnimSpeed for BreakPointTime to the attacker's animation; any other attacker
        // type gets no change.
        if(m_Master.Attacker== AttackerType.Player)
            m_Master.Player.animCharacter.OnSetAnimSpeedTimer(parameter.AnimSpeed, parameter.BreakPointTime);
        else if (m_Master.Attacker == AttackerType.Enemy)
            m_Master.Enemy.OnSetAnimSpeedTimer(parameter.AnimSpeed, parameter.BreakPointTime);
    }

    //產生特效
    private void OnCreateParticle(IMyGameObject def, ValidEventParameter parameter, bool isBuff)
    {
        // Buff-only particles ignore normal hits.
        if (parameter.IsBuffParticle && !isBuff)
        {
            return;
        }

        // For Player or Partner targets, an Affect of Player passes any character. Each character
        // value passes only when the hit object's name contains its Char_ code; for example, Moon
        // needs Char_003. Any other value blocks. Enemy and Trap targets pass only for Enemy, and
        // targets with any other tag pass every Affect.
        if (parameter.Affect != AffectObject.All)
        {
            if (def.CompareTag("Player") || def.CompareTag("Partner"))
            {
                if (parameter.Affect != AffectObject.Player)
                {
                    if (parameter.Affect == AffectObject.Saltoo1)
                    {
                        if (def.name.IndexOf("Char_001") == -1)
                        {
                            return;
                        }
                    }
                    else if (parameter.Affect == AffectObject.Shiya1)
                    {
                        if (def.name.IndexOf("Char_002") == -1)
                        {
                            return;
                        }
                    }
                    else if (parameter.Affect == AffectObject.Saltoo2)
                    {
                        if (def.name.IndexOf("Char_004") == -1)
                        {
                            return;
                        }
                    }
                    else if (parameter.Affect == AffectObject.Shiya2)
                    {
                        if (def.name.IndexOf("Char_005") == -1)
                        {
                            return;
                        }
                    }
                    else if (parameter.Affect == AffectObject.Moon)
                    {
                        if (def.name.IndexOf("Char_003") == -1)
                        {
                            return;
                        }
                    }
                    else
                    {
                        return;
                    }
                }
            }
            else if (def.CompareTag("Enemy") || def.CompareTag("Trap"))
            {
                if (parameter.Affect != AffectObject.Enemy)
                {
                    return;
                }
            }
        }

        // Placement uses the first match: SkillWeapon on the weapon, SkillHurt at a computed hit
        // point, IsPlaceAttacker at the attacker's FX point, and otherwise at the hit object's FX
        // point.
        if (parameter.FxPos == FXPosition.SkillWeapon)
        {
            OnCreateParticle(parameter, this.transform);
        }
        else if (parameter.FxPos == FXPosition.SkillHurt)
        {
            // The hit point is found by stepping from the weapon toward the target on the flat
            // plane, stopping short by the target's model radius plus 0.1. On level ground with
            // the target 5 units away and radius 1, the point is 3.9 units from the weapon.
            Vector3 weaponFlat = this.transform.position;
            weaponFlat.y = 0;
            Vector3 targetFlat = def.transform.position;
            targetFlat.y = 0;
            Vector3 hitPos;
            Vector3 dir = def.transform.position - this.transform.position;
            hitPos = dir.normalized;
            hitPos.y = 0;

            hitPos = this.transform.position + hitPos * (Vector3.Distance(weaponFlat, targetFlat) - (def.fModelRadius + 0.1f));
            // Valid types 3, 4 and 5 keep the weapon's height. The others raise the point by half
            // the target's model height above the weapon's height.
            if (m_Master.validType == 3 || m_Master.validType == 4 || m_Master.validType == 5)
            {
                hitPos.y = this.transform.position.y;                
            }
            else
            {
                hitPos.y += def.fModelHigh / 2;
            }
            // The particle is parented to the target and turned to face the weapon.
            OnCreateParticle(parameter, def.transform, hitPos, true, this.transform);
        }
        else if (parameter.IsPlaceAttacker)
        {
            if (m_Master.Attacker == AttackerType.Player)
            {
                OnCreateParticle(parameter, m_Master.Player.GetFXPos(parameter.FxPos));
            }
            else if (m_Master.Attacker == AttackerType.Enemy)
            {
                OnCreateParticle(parameter, m_Master.Enemy.GetFXPos(parameter.FxPos));
            }
            
        }
        else
        {
            // EnemyControl is checked first; an object with neither component gets no particle.
            EnemyControl enemy = def.GetComponent<EnemyControl>();
            CharacterControl character = def.GetComponent<CharacterControl>();
            if (enemy != null)
            {
                OnCreateParticle(parameter, enemy.GetFXPos(parameter.FxPos));
            }
            else if (character != null)
            {
                OnCreateParticle(parameter, character.GetFXPos(parameter.FxPos));
            }
        }
    }
    /// <summary>
    /// There are three paths: pooled for non-buff entries with UsePool, replace-then-spawn for buff
    /// entries, and a fresh instance otherwise. A pos of Vector3.zero means the parent's origin, so
    /// a hit point exactly at the world origin is placed the same way.
    /// </summary>
    private void OnCreateParticle(ValidEventParameter parameter, Transform parent, Vector3 pos = new Vector3(), bool isLook = false, Transform lookTarget = null)
    {
        if (parameter.UsePool && !parameter.IsBuffParticle)
        {
            Transform pooledParticle = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObjectForName(parameter.ParticleName, parent);
            if (pooledParticle == null)
            {
                // If the pool returns nothing, the effect is skipped without any other action.
                return;
            }
            pooledParticle.localScale = Vector3.one;
            if (pos != Vector3.zero)
            {
                pooledParticle.position = pos;
            }
            else
            {
                pooledParticle.localPosition = Vector3.zero;
            }
            if (isLook)
            {
                pooledParticle.LookAt(lookTarget);
                // Drops the pitch from LookAt, keeping yaw and roll, so the effect stays upright.
                pooledParticle.rotation = Quaternion.Euler(0, pooledParticle.eulerAngles.y, pooledParticle.eulerAngles.z);
            }
            else
            {
                pooledParticle.localRotation = Quaternion.identity;
            }

            // Offset is applied in world space when pos is given, and in the parent's local space
            // otherwise.
            if (pos != Vector3.zero)
                pooledParticle.position += parameter.Offset;
            else
                pooledParticle.localPosition += parameter.Offset;
            // DestroyTime is not applied on this pooled path; no teardown coroutine is started for
            // it.
            ActiveParticle activeParticle = pooledParticle.GetComponent<ActiveParticle>();
            if (activeParticle != null)
            {
                activeParticle.SetActive(true);
            }
        }
        else if (parameter.IsBuffParticle)
        {
            // Children whose name contains ParticleName are destroyed shortly after, so a repeated
            // buff replaces its effect instead of stacking. The new child is added after this
            // loop, so it is not caught by it.
            for (int i = 0; i < parent.childCount; i++)
            {
                if (parent.GetChild(i).name.IndexOf(parameter.ParticleName) != -1)
                {
                    Destroy(parent.GetChild(i).gameObject, 0.03f);
                }
            }
            Transform particle = MyGameTools.AddChild(MyGameTools.GetAsset(parameter.ParticleName, "Particle"),parent).transform;
            particle.localScale = Vector3.one;
            if (pos != Vector3.zero)
            {
                particle.position = pos;
            }
            else
            {
                particle.localPosition = Vector3.zero;
            }
            if (isLook)
            {
                particle.LookAt(lookTarget);
                particle.rotation = Quaternion.Euler(0, particle.eulerAngles.y, particle.eulerAngles.z);
            }
            else
            {
                particle.localRotation = Quaternion.identity;
            }
            if (pos != Vector3.zero)
                particle.position += parameter.Offset;
            else
                particle.localPosition += parameter.Offset;
            ActiveParticle activeParticle = particle.GetComponent<ActiveParticle>();
            if (activeParticle != null)
            {
                activeParticle.SetActive(true);
            }
            // Started on the scene manager rather than this component, so the wait keeps running
            // even if this object is disabled or destroyed.
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(OnDestroyParticle(particle, parameter.DestroyTime));
        }
        else
        {
            // A fresh instance for entries that are neither pooled nor buff, with the same
            // placement and timed teardown as the buff path.
            Transform particle = MyGameTools.AddChild(MyGameTools.GetAsset(parameter.ParticleName, "Particle"), parent).transform;
            particle.localScale = Vector3.one;
            if (pos != Vector3.zero)
            {
                particle.position = pos;
            }
            else
            {
                particle.localPosition = Vector3.zero;
            }
            if (isLook)
            {
                particle.LookAt(lookTarget);
                particle.rotation = Quaternion.Euler(0, particle.eulerAngles.y, particle.eulerAngles.z);
            }
            else
            {
                particle.localRotation = Quaternion.identity;
            }
            if (pos != Vector3.zero)
                particle.position += parameter.Offset;
            else
                particle.localPosition += parameter.Offset;
            ActiveParticle activeParticle = particle.GetComponent<ActiveParticle>();
            if (activeParticle != null)
            {
                activeParticle.SetActive(true);
            }
            MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(OnDestroyParticle(particle, parameter.DestroyTime));
        }
    }


    /// <summary>
    /// After the wait, the object is deactivated through ActiveParticle if it has one, or directly
    /// otherwise. It is destroyed only once it is inactive in the hierarchy, and each null check
    /// ends the coroutine if the object was destroyed in the meantime.
    /// </summary>
    IEnumerator OnDestroyParticle(Transform tr, float time)
    {
        // A time of 0 keeps the effect: it is never deactivated or destroyed.
        if (time != 0)
        {
            yield return Yielders.GetWaitForSeconds(time);      
        }
        else
        {
            yield break;
        }
        if (tr == null)
        {
            yield break;
        }
        ActiveParticle ap = tr.GetComponent<ActiveParticle>();
        if (ap != null)
        {
            ap.SetActive(false);
        }
        else
        {
            tr.gameObject.SetActive(false);
        }
        yield return null;  //延遲一個block
        if (tr == null)
        {
            yield break;
        }
        // Polls once a frame; if the object never becomes inactive, it is never destroyed.
        while (tr.gameObject.activeInHierarchy)
        {
            yield return null;  //延遲一個block
        }
        if (tr == null)
        {
            yield break;
        }
        Destroy(tr.gameObject);
    }

    //開始技能
    void StartWeapon(ValidEventParameter parameter)
    {
        // ValidEventParameter is a class, so this disables the array entry itself. Even a
        // repeating launch entry therefore fires once until Init runs again.
        parameter.ValidEventEnable = false;
        MonoBehaviour attacker = null;
        GameObject target = null;
        GameObject Parent = null;
        int validType = SkillStaticData.s_SkillMap[parameter.SkillID].ValidType;

        if (m_Master.Attacker == AttackerType.Player)
        {
            attacker = m_Master.Player;
            float distance = SkillStaticData.s_SkillMap[parameter.SkillID].Distance;
            // The search range is the model radius plus the table distance times BasicAtkRange;
            // for example, radius 0.5, distance 2 and BasicAtkRange 1.5 give 3.5.
            float attackdis = m_Master.Player.fModelRadius + distance * GameManagerControl.BasicAtkRange;
            // Valid types 1 and 7 take no target and are parented to the attacker. All other types
            // go under the scene manager.
            if (validType == 1 || validType == 7)
            {
                target = null;
            }
            else
            {
                // SkillTarget 1 targets the attacker itself and 2 targets an enemy found within
                // range; any other value leaves the target null.
                if (SkillStaticData.s_SkillMap[parameter.SkillID].SkillTarget == 1)
                {
                    target = attacker.gameObject;
                }
                else if (SkillStaticData.s_SkillMap[parameter.SkillID].SkillTarget == 2)
                {
                    // FindAttackObject returns null when no object is found within attackdis.
                    EnemyControl found = m_Master.Player.FindAttackObject(attackdis);
                    target = found == null ? null : found.gameObject;
                }
            }
        }
        else
        {
            attacker = m_Master.Enemy;
            if (validType == 1 || validType == 7)
            {
                target = null;
            }
            else
            {
                // Enemy attackers use their AI's current attack object, or no target when it has
                // none.
                target = m_Master.Enemy.GetAISys.GetAttackObject == null ? null : m_Master.Enemy.GetAISys.GetAttackObject.gameObject;
            }
        }

        //以下設定
        if (validType == 1 || validType == 7)  //歸屬於誰的Hierarchy視窗內
        {
            Parent = attacker.gameObject;
        }
        else
        {
            Parent = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject;
        }
        // this.transform is captured now and becomes the starting position of the new weapons.
        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(IStartSkill(parameter, attacker, target, Parent, this.transform));
    }

    /// <summary>
    /// Waits SkillCreateDelay, then passes the master weapon and target to Weapon.SetLookAt when a
    /// target exists. It then creates SkillAmount weapons from startingPos and, after
    /// SkillStartDelay, starts each one in list order.
    /// </summary>
    IEnumerator IStartSkill(ValidEventParameter parameter, MonoBehaviour attacker, GameObject target, GameObject Parent, Transform startingPos)
    {
        yield return Yielders.GetWaitForSeconds(parameter.SkillCreateDelay);

        if (target != null)
        {
            Weapon.SetLookAt(m_Master, target);
        }

        List<Weapon> newList = Weapon.CreateWeapon(parameter.SkillID, attacker, target, Parent, true, startingPos, parameter.SkillAmount);

        yield return Yielders.GetWaitForSeconds(parameter.SkillStartDelay);

        for (int i = 0; i < newList.Count; i++)
        {
            newList[i].StartWeapon();
        }
    }

}

/// <summary>
/// Serializable so that entries can be edited as an array in the inspector. Besides the enable and
/// repeat flags, only the fields used by the chosen Type are read.
/// </summary>
[Serializable]
public class ValidEventParameter
{
    public WeaponValidEventType Type;   //事件類型
    public string ParticleName = "FX_"; //如果是產生特效:文件名稱
    public AffectObject Affect;         //如果是產生特效的話,人物產生的特效matchID(玩家,對手)
    public FXPosition FxPos;            //特效產生位置
    public bool IsPlaceAttacker;         //是否是選取攻擊者身上的位置
    public Vector3 Offset = Vector3.zero;   //特效位置偏移值
    public float DestroyTime;           //摧毀時間(0不摧毀)
    public bool UsePool = true;         //是否使用物件池
    public string AudioName = "Audio";  //播放音效名稱
    public Vector3 Amount;              //晃動量
    public float time;                  //晃動時間
    public float AnimSpeed;             //動畫播放速率
    public float BreakPointTime;        //動畫控制影響時間
    public bool IsBuffParticle;         //是否是Buff顯示特效
    public bool ValidEventRepeat;       //是否重複施放 
    public bool ValidEventEnable;       //是否可以施放(流程內用)
    /// <summary>
    /// SkillID is the key into SkillStaticData.s_SkillMap for StartSkill entries, and SkillAmount
    /// is passed to Weapon.CreateWeapon.
    /// </summary>
    public int SkillID;
    public int SkillAmount;
    /// <summary>
    /// Seconds to wait before creating the follow-up weapons, and then before starting them.
    /// </summary>
    public float SkillCreateDelay=0;
    public float SkillStartDelay=0;
}
