/*
 * Handles a character entering a fall zone and putting it back. Zones add themselves to the stage
 * manager's FallControlList in Start, and a Player-tagged collider entering an open zone closes
 * every listed zone and runs IDead. IDead freezes role switching and the HUD, stops camera follow
 * and waits for the game manager's OnFallDead coroutine. Afterwards, unless the game is over, a
 * dead character only gets the zones and camera back after a delay, while a living one is moved
 * back near the navmesh if needed and everything is restored. SetFallPos, which
 * GameChracterAnim.DieFall calls on every zone, supplies the return pose.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AI;

/// <summary>
/// 墜落判定控制
/// </summary>
public class FallControl : MonoBehaviour
{
    /// <summary>
    /// When assigned, this anchor is used instead of the snapshot from SetFallPos for putting the
    /// character back.
    /// </summary>
    public Transform BridgeFallPos;
    private CameraFollow m_MainCameraFollow;    //取得相機Follow
    private Vector3 m_FallPos;
    private Quaternion m_FallRot;

    /// <summary>
    /// Closed on every zone while one fall is being handled, so a second trigger entry cannot start
    /// another IDead.
    /// </summary>
    public bool IsOpen = true;

    public Vector3 FallPos
    {
        get { return this.m_FallPos; }
    }
    public Quaternion FallRot
    {
        get { return this.m_FallRot; }
    }

    void Start()
    {
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.AddFallControl(this);
        this.m_MainCameraFollow = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.m_camera;
    }

    public void SetFallPos(Transform tr)
    {
        // Vector3 and Quaternion are structs, so these keep the pose from the moment of the call
        // and do not follow the transform afterwards.
        this.m_FallPos = tr.position;
        this.m_FallRot = tr.rotation;
    }

    void OnTriggerEnter(Collider col)
    {
        if (!IsOpen)
        {
            return;
        }

        //主角碰撞
        if(col.CompareTag("Player"))
        {
            List<FallControl> fallControls = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.FallControlList;
            for (int i = 0; i < fallControls.Count; i++)
            {
                fallControls[i].IsOpen = false;
            }
            StartCoroutine(this.IDead());
        }
    }

    /// <summary>
    /// 掉落返回控制
    /// </summary>
    /// <returns></returns>
    IEnumerator IDead()
    {
        yield return null;
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnFreezeChangeRole(true, 0);
        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(false, true);
        IGameCharacter character = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_CharacterManager.player;
        this.m_MainCameraFollow.IsFollow = false;
        // Control stays here until OnFallDead finishes, and only then are the game-over and
        // IsAlive checks made.
        yield return StartCoroutine(MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnFallDead());
        if (!MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameOver())
        {
            if (!character.IsAlive)
            {
                //死亡
                StartCoroutine(MyGameTools.IDelay(5.1f, () =>
                {
                    this.m_MainCameraFollow.IsFollow = true;
                    List<FallControl> fallControls = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.FallControlList;
                    for (int i = 0; i < fallControls.Count; i++)
                    {
                        fallControls[i].IsOpen = true;
                    }
                }));
            }
            else
            {
                //NavMesh
                NavMeshHit navHit = new NavMeshHit();
                // Area mask 1 limits the check to navmesh area 0 within 0.5 units, so a character
                // already that close keeps its position and rotation.
                if (!NavMesh.SamplePosition(character.transform.position, out navHit, 0.5f, 1))
                {
                    //橋梁
                    if (this.BridgeFallPos != null)
                    {
                        character.transform.position = MyGameTools.BackNavMesh(this.BridgeFallPos.position, 4f, 25f);
                        character.transform.rotation = this.BridgeFallPos.rotation;
                    }
                    //其他
                    else
                    {
                        character.transform.position = MyGameTools.BackNavMesh(this.FallPos, 4f, 25f);
                        character.transform.rotation = this.FallRot;
                    }
                }

                // Camera follow and every zone come back only on this path and the delayed death
                // path; a game over leaves them switched off. The HUD input and hero switching
                // turned off at the start come back here too.
                this.m_MainCameraFollow.IsFollow = true;
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnSetActive(true, true);
                MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_MainUI.OnFreezeChangeRole(false);
                List<FallControl> fallControls = MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.m_StageManager.FallControlList;
                for (int i = 0; i < fallControls.Count; i++)
                {
                    fallControls[i].IsOpen = true;
                }
            }
        }
    }
}
