using UnityEngine;

/// <summary>
/// Put on a pooled object to send it back to the pool m_Time seconds after its first Update.
/// </summary>
public class MyPoolDestoryObj : MonoBehaviour {

	public float m_Time = 1f;
	[HideInInspector]public bool OpenBool = true;

	// Reset on every activation, so a copy the pool reuses is sent back again.
	void OnEnable ()
	{
		OpenBool = true;
	}
	
	void Update () 
	{
		// OpenBool limits this to one despawn request per activation; the manager must have run
		// Awake first.
		if (OpenBool)
		{
			MyPoolGameObjectManage.s_MyPoolGameObjectManage.OnCloseGamObject(this.transform,m_Time);
			OpenBool = false;
		}
	}
}
