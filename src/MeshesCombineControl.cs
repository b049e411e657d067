/*
 * On Awake runs OnCombine on every MeshesCombine in this hierarchy, then calls
 * MyGameTools.SetAllStatic on this object with true.
 */
using UnityEngine;

public class MeshesCombineControl : MonoBehaviour
{
	void Awake()
	{
		var AllMeshesCombine = this.GetComponentsInChildren<MeshesCombine>(); 

		for(int i = 0 ; i < AllMeshesCombine.Length ; i++)
		{
			AllMeshesCombine[i].OnCombine();
		}

		MyGameTools.SetAllStatic(this.gameObject, true);
	}
}
