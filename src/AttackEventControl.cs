/*
 * Picks targets around this object and applies hits to them, for both directions: characters
 * attacking enemies and enemies attacking characters. Every target query goes through
 * GetObjectListAtRange, which prunes the scene's own monster or character list in place and keeps
 * only entries that pass both the pie-slice angle test (IsInAngle) and the distance test
 * (IsInRange). The range is m_radius, which stays 0 until OnSetColliderSize is called, so that
 * call should come before any query. Attack methods read the skill's table entry to decide between
 * hitting the single nearest target and hitting every target inside the angle.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AttackEventControl : MonoBehaviour
{
    private List<IMyGameObject> m_listEnemy = new List<IMyGameObject>();
    /// <summary>
    /// 指玩家的
    /// </summary>
    private List<IMyGameObject> m_listCharacter = new List<IMyGameObject>();
    private SceneManagerControl m_SceneManager;
    /// <summary>
    /// Attack reach used by every range test; set only through OnSetColliderSize.
    /// </summary>
    private float m_radius;

    // Use this for initialization
    void Start()
    {
        // Reads the scene manager from the global event manager singleton; every target list
        // property depends on it being set here.
        m_SceneManager = MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl;
        m_listEnemy.Clear();
        m_listCharacter.Clear();
    }


    /// <summary>
    /// Each read builds a new filtered list with a full 360-degree angle, so it is range-only, and
    /// it also strips emptied entries from the scene's monster list.
    /// </summary>
    public List<IMyGameObject> ListEnemy
    {
        get { return GetObjectListAtRange(m_SceneManager.m_listMonster, 360f); }
    }
    public List<IMyGameObject> ListCharacter
    {
        get { return GetObjectListAtRange(this.m_SceneManager.m_GameManager.m_CharacterManager.ListCharacter, 360f); }
    }



    /// <summary>
    /// Returns this so the call can be chained before a query, for example
    /// OnSetColliderSize(r).GetNearestEnemy(a).
    /// </summary>
    public AttackEventControl OnSetColliderSize(float radius, bool isBasicAtkRange = true)
    {
        // By default the given radius is treated as a multiplier of the game-wide basic attack
        // range, not as an absolute distance.
        if (isBasicAtkRange)
            radius = radius * GameManagerControl.BasicAtkRange;
        m_radius = radius;
        return this;
    }

    public GameObject m_RandomEnemy
    {
        get
        {
            List<IMyGameObject> list = ListEnemy;
            if (list.Count == 0)
                return null;
            // The integer overload of Random.Range excludes its upper bound, so the index always
            // falls within 0 to Count-1.
            return list[UnityEngine.Random.Range(0, list.Count)].gameObject;
        }
    }

    public GameObject m_RandomCharacter
    {
        get
        {
            List<IMyGameObject> list = ListCharacter;
            if (list.Count == 0)
                return null;
            return list[UnityEngine.Random.Range(0, list.Count)].gameObject;
        }
    }

    /// <summary>
    /// 取得區域內(備註:不是三角形解釋夾角的角度是指餅狀角度)最近的敵人
    /// </summary>
    public GameObject GetNearestEnemy(float angle)
    {
        IMyGameObject nearest = null;
        // The angle here is the full width of the slice, not a half-angle; the returned list only
        // tells whether anything qualified.
        List<IMyGameObject> list = GetObjectListAtRange(ListEnemy, angle, out nearest);

        if (list.Count == 0)
            return null;
        return nearest.gameObject;
    }

    /// <summary>
    /// 取得區域内(備註:不是三角形解釋夾角的角度是指餅狀角度)最近的角色
    /// </summary>
    public GameObject GetNearestCharacterObj(float angle)
    {
        IMyGameObject nearest = null;
        GetObjectListAtRange(ListCharacter, angle, out nearest);
        // Null when no character is inside both the slice and m_radius.
        if (nearest == null)
            return null;
        return nearest.gameObject;
    }

    public IMyGameObject GetNearestCharacter(float angle)
    {
        IMyGameObject nearest = null;
        GetObjectListAtRange(ListCharacter, angle, out nearest);
        return nearest;
    }

    public void OnNmlAttack(CharacterControl attacker)
    {
        ListEnemy.RemoveAll(MyGameTools.IsScriptEmpty);
        ListEnemy.TrimExcess();

        int atkID = attacker.GetAttackID();
        // A skill type of 2 is what makes this hit a repel.
        bool bIsRepel = SkillStaticData.s_SkillMap[atkID].SkillType == 2;
        bool bIsRepulse = SkillStaticData.s_SkillMap[atkID].IsRepulse;
        bool bIsAreaSkill = SkillStaticData.s_SkillMap[atkID].IsAreaSkill;
        float angle = SkillStaticData.s_SkillMap[atkID].Angle;
        // For a non-area skill only the closest enemy inside the slice is hit, and the method ends
        // here.
        if (bIsAreaSkill == false)
        {
            GameObject enemy = GetNearestEnemy(angle);
            if (enemy != null)
                enemy.GetComponent<EnemyControl>().OnHit(attacker, 0, bIsRepel, bIsRepulse, false, 0);
            return;
        }
        // ListEnemy is already limited by distance, so here only the skill's angle decides which
        // enemies are hit.
        if (ListEnemy.Count > 0)
        {
            foreach (IMyGameObject item in ListEnemy)
            {
                if (IsInAngle(item.transform, angle))
                    item.GetComponent<EnemyControl>().OnHit(attacker, 0, bIsRepel, bIsRepulse, false, 0);
            }
        }
    }

    /// <summary>
    /// 使用技能攻擊範圍內的單位
    /// </summary>
    /// <returns>有沒有打中任何人</returns>
    public bool OnSkillAtEnemy(Weapon skill, float skillPower, float angle)
    {
        ListEnemy.RemoveAll(MyGameTools.IsScriptEmpty);
        ListEnemy.TrimExcess();
        bool isHit = false;

        if (ListEnemy.Count > 0)
        {
            foreach (IMyGameObject enemy in ListEnemy)
            {
                // The active check is repeated although IsInRange already rejects inactive
                // objects; each enemy is cast to EnemyControl before it takes the skill hit.
                if (IsInAngle(enemy.transform, angle) && enemy.gameObject.activeInHierarchy)
                {
                    (enemy as EnemyControl).OnHitBySkill(skill, skillPower);
                    isHit = true;
                }
            }
        }
        return isHit;
    }

    public void OnNmlAttack(EnemyControl attacker)
    {       
        ListCharacter.RemoveAll(MyGameTools.IsScriptEmpty);
        ListCharacter.TrimExcess();

        // Reads the attack ID from the enemy's status rather than calling a method on the
        // attacker, then follows the same rules as the character overload.
        bool bIsRepel = SkillStaticData.s_SkillMap[attacker.EnemyStatus.attackID].SkillType == 2;
        bool bIsRepulse = SkillStaticData.s_SkillMap[attacker.EnemyStatus.attackID].IsRepulse;
        bool bIsAreaSkill = SkillStaticData.s_SkillMap[attacker.EnemyStatus.attackID].IsAreaSkill;
        float angle = SkillStaticData.s_SkillMap[attacker.EnemyStatus.attackID].Angle;
        if (bIsAreaSkill == false)
        {            
            IMyGameObject character = GetNearestCharacter(angle);
            if (character != null)
                MyGameTools.OnHitCharacter(character, attacker, 0, bIsRepel, bIsRepulse);
            return;
        }
        if (ListCharacter.Count > 0)
        {
            foreach (IMyGameObject item in ListCharacter)
            {
                if (IsInAngle(item.transform, angle))
                    MyGameTools.OnHitCharacter(item, attacker, 0, bIsRepel, bIsRepulse);
            }
        }
    }

    /// <summary>
    /// 使用技能攻擊範圍內的單位
    /// </summary>
    /// <returns>有沒有打中任何人</returns>
    public bool OnSkillAtcharacter(Weapon skill, float skillPower, float angle)
    {        
        ListCharacter.RemoveAll(MyGameTools.IsScriptEmpty);
        ListCharacter.TrimExcess();
        bool isHit = false;
        // Unlike OnSkillAtEnemy this has no count check; an empty list simply returns false.
        foreach (IMyGameObject character in ListCharacter)
        {
            if (IsInAngle(character.transform, angle) && character.gameObject.activeInHierarchy)
            {
                MyGameTools.OnHitCharacterBySkill(character, skill, skillPower);
                isHit = true;
            }
        }
        return isHit;
    }

    /// <summary>
    /// 傳進來的物件 是否要介於一個角度内
    /// </summary>
    public bool IsInAngle(Transform other, float fRangeAngle = 178f)
    {
        // The slice is centred on forward, so it is halved: the default 178 allows 89 degrees
        // either side, and 360 allows 180, which Vector3.Angle never exceeds, so every direction
        // passes.
        fRangeAngle = fRangeAngle * 0.5f;
        return GetAngle(this.transform, other) <= fRangeAngle;
    }
    /// <summary>
    /// 對方是否要介於一個角度内
    /// </summary>
    /// <param name="me">自己</param>
    /// <param name="other">對方</param>
    public bool IsInAngle(Transform me, Transform other, float fRangeAngle = 178f)
    {
        fRangeAngle = fRangeAngle * 0.5f;
        return GetAngle(me, other) <= fRangeAngle;
    }
    /// <summary>
    /// 取得兩個點之間的角度
    /// </summary>
    public float GetAngle(Transform me, Transform other)
    {
        Vector3 targetDir = other.position - me.position;
        // Height is flattened out so targets above or below still count by their horizontal
        // bearing.
        targetDir.y = 0;
        Vector3 forward = me.forward;
        forward.y = 0;
        // Vector3.Angle gives an unsigned result from 0 to 180, so left and right are treated
        // alike.
        return Vector3.Angle(targetDir, forward);
    }    
    /// <summary>
    /// 某個物件是否在攻擊範圍裡
    /// </summary>
    public bool IsInRange(IMyGameObject other)
    {
        return IsInRange(other, m_radius);
    }
    /// <summary>
    /// 取得目前範圍中，是否包含指定怪物
    /// </summary>
    public bool IsInRange(IMyGameObject other, float fDistance)
    {
        if (!other.gameObject.activeInHierarchy)
            return false;
        // The distance is measured to the target's mid-height point, and the target's model radius
        // is then taken off. Example: a target 5 units away on flat ground, 2 high with radius
        // 0.5, gives sqrt(25+1) ≈ 5.10, minus 0.5 ≈ 4.60, so it is in range when fDistance is at
        // least 4.60.
        float fTargetRadius = other.fModelRadius;
        float fTargetHalfHigh = other.fModelHigh / 2.0f;
        return Vector3.Distance(this.transform.position, other.transform.position + new Vector3(0, fTargetHalfHigh, 0)) - fTargetRadius <= fDistance;
    }

    public int GetEnemyCountAtRange()
    {
        // This counts range-filtered enemies with a 360-degree angle, not ones inside an attack
        // slice.
        return ListEnemy.Count;
    }

    public int GetCharadcterCountAtRange()
    {
        return ListCharacter.Count;
    }

    /// <summary>
    /// 取得覆蓋範圍內的物件
    /// </summary>
    private List<IMyGameObject> GetObjectListAtRange(List<IMyGameObject> list, float angle = 178)
    {
        List<IMyGameObject> result = new List<IMyGameObject>();
        result.Clear();
        // Emptied entries are removed from the caller's list itself, which is the scene's shared
        // list when called through the properties.
        list.RemoveAll(MyGameTools.IsScriptEmpty);
        list.TrimExcess();
        foreach (IMyGameObject item in list)
        {
            // The angle test comes first and the range test second; both must pass.
            if (IsInAngle(item.transform, angle))
            {
                if (IsInRange(item, m_radius))
                {
                    result.Add(item);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// 取得每次攻擊時，覆蓋範圍內的物件
    /// </summary>
    /// <param name="nearest">傳回最近物件</param>
    private List<IMyGameObject> GetObjectListAtRange(List<IMyGameObject> list, float angle, out IMyGameObject nearest)
    {
        List<IMyGameObject> result = new List<IMyGameObject>();
        result.Clear();
        list.RemoveAll(MyGameTools.IsScriptEmpty);
        list.TrimExcess();
        // The starting minimum is 999, so a target at 999 or farther is still added to the list
        // but never becomes nearest.
        float MinDis = 999;
        nearest = null;
        foreach (IMyGameObject item in list)
        {
            if (IsInAngle(item.transform, angle))
            {
                if (IsInRange(item, m_radius))
                {
                    result.Add(item);
                    // The nearest target is chosen by plain pivot distance, without the height
                    // offset and model radius that IsInRange uses.
                    float dis = Vector3.Distance(this.transform.position, item.transform.position);
                    if (MinDis > dis)
                    {
                        MinDis = dis;
                        nearest = item;
                    }
                }
            }
        }
        return result;
    }
}
