/*
 * Turns on the cutscene trigger object five seconds after this component starts.
 */
using UnityEngine;

public class ToBeContinued : MonoBehaviour
{
    public GameObject CutsceneTrigger;

	// Use this for initialization
	void Start () {
        StartCoroutine(MyGameTools.IDelay(5, () => { CutsceneTrigger.SetActive(true); }));
	}
}
