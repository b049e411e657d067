/*
 * Runs a list of inspector-configured actions when a weapon reaches an end point: Init binds
 * OnTriggerEvent to the weapon's finish callback, and subclasses bind it to move-end or collision
 * callbacks instead. Each entry plays a sound, shakes the camera, spawns a particle or launches a
 * follow-up skill. Follow-up skills pick attacker, target and parent, then run a delayed coroutine
 * on the scene manager, which creates and starts the new weapons with this weapon's transform as
 * their starting point.
 */
using UnityEngine;
using System.Collections;

public class WeaponFinishedEvent : MonoBehaviour
{
    public FinishedEventParameter[] Parameter;

    protected Weapon m_Master;
    public virtual void Init(Weapon master)
    {
        m_Master = master;
        m_Master.m_FinishedEvent = OnTriggerEvent;
    }

    /// <summary>
    /// Walks the entries in array order; entries of any other type are skipped.
    /// </summary>
    public void OnTriggerEvent()
    {
        for (int i = 0; i < Parameter.Length; i++)
        {
            if (Parameter[i].Type == WeaponValidEventType.Audio)
            {
                PlayAudio(Parameter[i]);
            }
            else if (Parameter[i].Type == WeaponValidEventType.ShakeCamera)
            {
                ShakeCamera(Parameter[i]);
            }
            else if (Parameter[i].Type == WeaponValidEventType.CreateParticle)
            {
                OnCreateParticle(Parameter[i]);
            }
            else if (Parameter[i].Type == WeaponValidEventType.StartSkill)
            {
                StartWeapon(Parameter[i]);
            }
        }
    }

    protected void PlayAudio(FinishedEventParameter parameter)
    {
        // The name is passed to Extensions.ToEnum with MyEffectSound.None as the default value.
        MyPoolSoundManage.m_MyPoolSoundManage.OnPlayEffectSound(Extensions.ToEnum(parameter.AudioName, MyEffectSound.None));
    }

    protected void ShakeCamera(FinishedEventParameter parameter)
    {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.m_camera.OnShakeCamera(parameter.Amount, parameter.time);
    }

    /// <summary>
    /// SkillWeapon attaches the particle to this weapon's object; other positions use the
    /// attacker's FX point of that kind.
    /// </summary>
    protected void OnCreateParticle(FinishedEventParameter parameter)
    {
        if (parameter.FxPos == FXPosition.SkillWeapon)
        {
            OnCreateParticle(parameter, transform);
        }
        else if (m_Master.Attacker == AttackerType.player)
        {
            OnCreateParticle(parameter, m_Master.Player.GetFXPos(parameter.FxPos));
        }
        else if (m_Master.Attacker == AttackerType.Enemy)
        {
            OnCreateParticle(parameter, m_Master.Enemy.GetFXPos(parameter.FxPos));
        }
    }

    protected void OnCreateParticle(FinishedEventParameter parameter, Transform parent)
    {
        // Pooled particles get scale, offset and rotation reset, and their removal is left to the
        // pool side.
        if (parameter.UsePool == true)
        {
            Transform Particle = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObjectForName(parameter.ParticleName, parent);
            if (Particle == null)
            {
                return;
            }
            Particle.localScale = Vector3.one;
            Particle.localPosition = parameter.Offset;
            Particle.localRotation = Quaternion.identity;
            ActiveParticle ap = Particle.GetComponent<ActiveParticle>();
            if (ap != null)
            {
                ap.SetActive(true);
            }
        }
        else
        {
            var prefab = MyGameTools.GetAsset(parameter.ParticleName, "Particle");

            Transform Particle = MyGameTools.AddChild(prefab, parent).transform;
            Particle.localPosition = parameter.Offset;

            ActiveParticle ap = Particle.GetComponent<ActiveParticle>();
            if (ap != null)
            {
                ap.SetActive(true);
            }
            // Effects made without the pool must be destroyed here; a DestroyTime of 0 keeps them.
            StartCoroutine(OnDestroyParticle(Particle, parameter.DestroyTime));
        }
    }

    /// <summary>
    /// Waits the given seconds, switches the particle off through ActiveParticle when present, then
    /// polls each frame until the object is inactive in the hierarchy before destroying it, so a
    /// delayed shutdown still finishes first.
    /// </summary>
    protected IEnumerator OnDestroyParticle(Transform tr, float time)
    {
        if (time != 0)
            yield return Yielders.GetWaitForSeconds(time);
        else
            yield break;

        ActiveParticle ap = tr.GetComponent<ActiveParticle>();
        if (ap != null)
        {
            ap.SetActive(false);
        }
        else
        {
            tr.gameObject.SetActive(false);
        }

        yield return null;
        while (tr.gameObject.activeInHierarchy)
        {
            yield return null;
        }

        GameObject.Destroy(tr.gameObject);
    }

    /// <summary>
    /// Player side: the search radius is fModelRadius + Distance × BasicAtkRange, for example 0.5 +
    /// 4 × 1.5 = 6.5. ValidType 1 or 7 gets no target, target code 1 aims at the player itself, and
    /// code 2 takes the enemy found within that radius, or null. Enemy side takes its AI's current
    /// attack object unless ValidType is 1 or 7.
    /// </summary>
    private void StartWeapon(FinishedEventParameter parameter)
    {
        GameObject Parent;
        MonoBehaviour attacker;
        GameObject target = null;
        int validType = SkillStaticData.s_SkillMap[parameter.SkillID].ValidType;

        if (m_Master.Attacker == AttackerType.player)
        {
            attacker = m_Master.Player;
            float Distance = SkillStaticData.s_SkillMap[parameter.SkillID].Distance;
            float Radius = m_Master.Player.fModelRadius + Distance * GameManagerControl.BasicAtkRange;
            if (validType == 1 || validType == 7)
            {
                target = null;
            }
            else if (SkillStaticData.s_SkillMap[parameter.SkillID].SkillTarget == 1)
            {
                target = attacker.gameObject;
            }
            else if (SkillStaticData.s_SkillMap[parameter.SkillID].SkillTarget == 2)
            {
                EnemyControl found = m_Master.Player.FindAttackObject(Radius);
                target = found == null ? null : found.gameObject;
                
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
                target = m_Master.Enemy.GetAISys.GetAttackObject != null ? m_Master.Enemy.GetAISys.GetAttackObject.gameObject : null;
            }
        }
        // ValidType 1 or 7 weapons are parented to the attacker; all others go under the scene
        // manager's object.
        if (validType == 1 || validType == 7)
        {
            Parent = attacker.gameObject;
        }
        else
        {
            Parent = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.gameObject;
        }

        // Runs on the scene manager so the delayed launch continues even if this weapon's object
        // is destroyed during the delays.
        MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.StartCoroutine(IStartSkill(parameter, attacker, target, Parent, transform));
    }

    /// <summary>
    /// After SkillCreateDelay it turns the master weapon, not the new ones, toward the target. It
    /// then creates the copies as skill-created weapons starting from this transform, and starts
    /// all of them together after SkillStartDelay.
    /// </summary>
    IEnumerator IStartSkill(FinishedEventParameter parameter, MonoBehaviour attacker, GameObject target, GameObject Parent, Transform startingPos)
    {
        yield return Yielders.GetWaitForSeconds(parameter.SkillCreateDelay);
        if (target != null)
        {
            Weapon.SetLookAt(m_Master, target);
        }
        var newList = Weapon.CreateWeapon(parameter.SkillID, attacker, target, Parent, true, startingPos, parameter.SkillAmount);

        yield return Yielders.GetWaitForSeconds(parameter.SkillStartDelay);

        for (int i = 0; i < newList.Count; i++)
        {
            newList[i].StartWeapon();
        }
    }
}

[System.Serializable]
public class FinishedEventParameter
{
    /// <summary>
    /// Which fields matter depends on Type: FxPos, ParticleName, Offset, UsePool and DestroyTime
    /// for particles; AudioName for sound; Amount and time for camera shake; and the Skill fields
    /// for follow-up skills.
    /// </summary>
    public WeaponValidEventType Type;
    public FXPosition FxPos;
    public string ParticleName = "FX_";
    /// <summary>
    /// Seconds before a non-pooled particle is removed; 0 leaves it in place.
    /// </summary>
    public float DestroyTime;
    public Vector3 Offset = Vector3.zero;
    public bool UsePool = true;

    public string AudioName = "Audio";

    public Vector3 Amount;
    public float time;

    //SkillID，副产生武器
    public int SkillID;
    /// <summary>
    /// 0 lets CreateWeapon use its own per-skill copy count.
    /// </summary>
    public int SkillAmount;
    public float SkillCreateDelay;
    public float SkillStartDelay;
}
