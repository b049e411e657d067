/*
 * Spawns particle effects at set points of an attack or skill animation. Each ParParameter entry
 * becomes due when normalizedTime passes its DelayTimer. It then spawns either at every position
 * the enemy reports for a skill weapon, or at one named point from EnemyMecanimControl.GetFXPos.
 * Effects come from the shared object pool or are instantiated from an asset, and instantiated
 * ones are removed by a coroutine. Entries are handled one per frame in array order, and
 * OnStateExit resets the counter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// 怪物動畫特效行為，請將此腳本掛至攻擊或技能動畫中
/// </summary>
public class EnemyParticleBehaviour : StateMachineBehaviour
{
    private EnemyControl m_enemy;
    private bool m_IsTrigger;
    private int m_Count;

    public ParticleBehaviourParameter[] ParParameter;

    /// <summary>
    /// 當狀態結束時
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="stateInfo"></param>
    /// <param name="layerIndex"></param>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        m_IsTrigger = false;
        m_Count = 0;
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_enemy == null)
        {
            SetMasterEnemy(animator);
        }
    }

    /// <summary>
    /// 當狀態更新時
    /// </summary>
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (m_IsTrigger)
        {
            return;
        }

        // Once all entries have fired, nothing more spawns until the state is exited, even if it
        // loops.
        if (stateInfo.normalizedTime > ParParameter[m_Count].DelayTimer)
        {
            Transform Pos = null;
            // PosList starts empty, so the single-position branch is taken unless the skill lookup
            // fills it.
            List<Transform> PosList = new List<Transform>();
            if (ParParameter[m_Count].FxPos == FXPosition.SkillWeapon)
            {
                //當位置是技能上時
                PosList = m_enemy.GetFXPos(ParParameter[m_Count].TheAnimType);
            }
            else
            {
                // SkillHurt returns before m_Count advances. This entry stays current, and later
                // entries are not reached while the state plays.
                if (ParParameter[m_Count].FxPos == FXPosition.SkillHurt)
                {
                    return;
                }

                //當位置是一般時
                Pos = m_enemy.m_MecAnimator.GetFXPos(ParParameter[m_Count].FxPos);
            }

            //當位置是技能上時
            if (PosList.Count > 0)
            {
                // If a SkillWeapon lookup yields no positions, Pos is still null and nothing
                // spawns, but the entry is still consumed.
                for (int i = 0; i < PosList.Count; i++)
                {
                    // Pooled effects get no destroy coroutine, because DestroyTime applies only to
                    // instantiated ones.
                    if (ParParameter[m_Count].UsePool == true)
                    {
                        //產生物件
                        Transform go = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObjectForName(ParParameter[m_Count].ParticleName, PosList[i]);
                        // If the pool has no object for the first position, this returns without
                        // advancing and the same entry is tried again next frame; a later position
                        // is skipped, so positions already filled get no second effect.
                        if (go == null)
                        {
                            if (i == 0)
                            {
                                return;
                            }
                            continue;
                        }

                        //設定參數
                        go.localPosition = ParParameter[m_Count].Offset;
                        go.localRotation = Quaternion.identity;
                        go.localScale = Vector3.one;

                        // Offset is applied in the spawn point's local space before unparenting.
                        // SetParent(null) keeps world position by default, so a detached effect
                        // stays where it spawned.
                        if (ParParameter[m_Count].IsNullParent)
                        {
                            go.SetParent(null);
                        }

                        //開啟特效
                        ActiveParticle ap = go.GetComponent<ActiveParticle>();
                        if (ap != null)
                        {
                            ap.SetActive(true);
                        }
                    }
                    else
                    {
                        //產生物件
                        var prefab = MyGameTools.GetAsset(ParParameter[m_Count].ParticleName, "Particle", true);
                        var go = MyGameTools.AddChild(prefab, PosList[i], false);

                        //設定參數
                        go.transform.localPosition = ParParameter[m_Count].Offset;
                        go.transform.localRotation = Quaternion.identity;
                        go.transform.localScale = Vector3.one;

                        if (ParParameter[m_Count].IsNullParent)
                        {
                            go.transform.SetParent(null);
                        }

                        //開啟特效
                        ActiveParticle ap = go.GetComponent<ActiveParticle>();
                        if (ap != null)
                        {
                            ap.SetActive(true);
                        }

                        //特效移除
                        m_enemy.StartCoroutine(OnDestroyParticle(go.transform, ParParameter[m_Count].DestroyTime));
                    }
                }
            }
            else if (Pos != null)
            {
                //當位置是一般時
                if (ParParameter[m_Count].UsePool == true)
                {
                    //產生物件
                    Transform go = MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCreateGameObjectForName(ParParameter[m_Count].ParticleName, Pos);
                    // With a single position, an empty pool returns before m_Count advances, so
                    // the spawn is tried again next frame.
                    if (go == null)
                    {
                        return;
                    }

                    //設定參數
                    go.localPosition = ParParameter[m_Count].Offset;
                    go.localRotation = Quaternion.identity;
                    go.localScale = Vector3.one;

                    if (ParParameter[m_Count].IsNullParent)
                    {
                        go.SetParent(null);
                    }

                    //開啟特效
                    ActiveParticle ap = go.GetComponent<ActiveParticle>();
                    if (ap != null)
                    {
                        ap.SetActive(true);
                    }
                }
                else
                {
                    //產生物件
                    var prefab = MyGameTools.GetAsset(ParParameter[m_Count].ParticleName, "Particle", true);
                    var go = MyGameTools.AddChild(prefab, Pos, false);

                    //設定參數
                    go.transform.localPosition = ParParameter[m_Count].Offset;
                    go.transform.localRotation = Quaternion.identity;
                    go.transform.localScale = Vector3.one;

                    if (ParParameter[m_Count].IsNullParent)
                    {
                        go.transform.SetParent(null);
                    }

                    //開啟特效
                    ActiveParticle ap = go.GetComponent<ActiveParticle>();
                    if (ap != null)
                    {
                        ap.SetActive(true);
                    }

                    //特效移除
                    m_enemy.StartCoroutine(OnDestroyParticle(go.transform, ParParameter[m_Count].DestroyTime));
                }
            }

            m_Count += 1;
            if (m_Count >= ParParameter.Length)
            {
                m_IsTrigger = true;
            }
        }
    }

    /// <summary>
    /// 設定怪物
    /// </summary>
    /// <param name="animator"></param>
    private void SetMasterEnemy(Animator animator)
    {
        m_enemy = animator.gameObject.GetComponent<EnemyMecanimControl>().m_Enemy;
    }

    /// <summary>
    /// Runs on the enemy because a StateMachineBehaviour cannot start coroutines itself. A time of
    /// 0 leaves the effect in place. Otherwise, after the wait the effect is switched off through
    /// ActiveParticle when present, or deactivated directly. The coroutine then waits at least one
    /// frame and until the object is inactive before destroying it.
    /// </summary>
    private IEnumerator OnDestroyParticle(Transform tr, float time)
    {
        if (time != 0f)
        {
            yield return Yielders.GetWaitForSeconds(time);
        }
        else
        {
            yield break;
        }

        var ap = tr.GetComponent<ActiveParticle>();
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

        Destroy(tr.gameObject);
    }
}

[System.Serializable]
public class ParticleBehaviourParameter
{
    [Header("噴發特效的名稱")]
    public string ParticleName = "FX_";

    [Header("噴發特效的位置")]
    public FXPosition FxPos;

    [Header("噴發特效的位置的偏移量")]
    public Vector3 Offset = Vector3.zero;

    [Header("噴發特效的延遲時間")]
    [Range(0f, 1f)]
    public float DelayTimer;

    [Header("是否使用緩衝池產生特效")]
    public bool UsePool = true;

    [Header("消除特效的時間(不使用緩衝池才要填)")]
    public float DestroyTime;

    [Header("需要放置特效的技能(當特效位置選擇技能上的時候才要填)")]
    public animType TheAnimType;

    [Header("在特效生成後需不需解除父物件")]
    public bool IsNullParent;
}
