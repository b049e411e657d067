/*
 * Per-group spawn settings that the emitter on the same object reads. Drawing its gizmos also
 * enforces rules: static and boss types get Single birth, chase distance covers the birth square,
 * and iInitNum is 1 unless the type is RandomMulti. Scene-view spheres and boxes show the chase,
 * warning and birth ranges.
 */
#pragma warning disable 0219

using UnityEngine;


public class MonsterSetting : MonoBehaviour {
        
    [Tooltip("怪物設定描述")]
    [SerializeField]
    string Description;
    
    [Tooltip("怪物ID")]
    public int MonsterID;

    [Tooltip("偏移位置")]
    public Vector3 m_vOffset;

    [Tooltip("出生規則")]
    public BirthType birthType;

    [Tooltip("是否重生")]
    public bool isRebirth;

    [Tooltip("重生時間間隔")]
    public float fRebirthTime;

    [Tooltip("是否顯示參數範圍")]
    public bool isShowEditMode = true;

    [Tooltip("預設數量")]
    public int iInitNum = 1;

    [Tooltip("AI類型")]
    public SpAbilityType[] ai = new SpAbilityType[0];

    [Tooltip("在地形上放置幾個空的物件當作路徑範圍")]
    public Transform[] tfRouteList;

    [Tooltip("怪物類型")]
    public MonsterType type = MonsterType.定點怪_被動;

    [Tooltip("警戒距離")]
    public float fWarnDist = 5;
    [Tooltip("追擊距離")]
    public float fChasingDist = 15;

    [Tooltip("重生範圍:重生點以原出生點為基準")]
    public float fBirthRange = 5;
    
    public MonsterSetting monTarget;

    public int m_iInitMin { get { return 1; } }
    public int m_iInitMax { get { return 10; } }
    public float m_fDistMin { get { return 0; } }
    public float m_fDistMax { get { return 40; } }
    public float m_fBirthDistMax { get { return 20; } }

    private void OnDrawGizmos()
    {
        // With isShowEditMode on, the shapes are drawn and the rules applied even when the object
        // is not selected.
        if (isShowEditMode) OnDrawGizmosSelected();
    }

    private void OnDrawGizmosSelected ()
	{
		if (type == MonsterType.靜態物件_不攻擊
			|| type == MonsterType.Boss_主動
			|| type == MonsterType.不消失靜態物件_不攻擊
			) birthType = BirthType.Single;

		// Example: fBirthRange 5 raises fChasingDist to at least 7.07, reaching the corners of the
		// 10×10 birth square drawn below.
		if (birthType != BirthType.Single && fChasingDist < fBirthRange * Mathf.Sqrt(2)) fChasingDist = fBirthRange * Mathf.Sqrt(2);

		if (type == MonsterType.守護型_條件被動) {
			Gizmos.color = Color.yellow;
			
			if (monTarget != null) Gizmos.DrawLine(transform.position + m_vOffset, monTarget.transform.position + monTarget.m_vOffset);
		}
		
		if (type != MonsterType.靜態物件_不攻擊
			&& type != MonsterType.不消失靜態物件_不攻擊
			) {
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(transform.position + m_vOffset, fChasingDist);
			
			if (type == MonsterType.定點怪_被動
				|| type == MonsterType.巡邏怪_主動
				|| type == MonsterType.Boss_主動
				|| type == MonsterType.巡邏怪_不攻擊
				) {
				Gizmos.color = Color.magenta;
                Gizmos.DrawWireSphere(transform.position + m_vOffset, fWarnDist);
			}
		}
		
		if (birthType != BirthType.Single) {
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireCube(transform.position + m_vOffset, new Vector3(fBirthRange * 2, 0.1f, fBirthRange * 2));
		}
		
		if (birthType != BirthType.RandomMulti) {
			// Only RandomMulti keeps a count other than 1.
			iInitNum = 1;
            Gizmos.color = new Color(0, 0, 1, 0.5f);
            Gizmos.DrawSphere(transform.position + m_vOffset, 0.5f);
		}
		
	}


	/// <summary>
	/// 設置重生狀態
	/// </summary>
	/// <param name="On"></param>
	public void SetRebirth(bool On) {
		isRebirth = On;
	}
}
