/*
 * Selects a UI object in the current EventSystem one frame after the component is enabled or a
 * method is called, because yielding a plain value resumes on the next frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class FirstOptionTool : MonoBehaviour
{
    public GameObject firstOption;
   
    void OnEnable()
    {
		OnDelayByFrame();
    }
		
	void OnDelayByFrame()
	{
        StartCoroutine(ieDelayByFrame(1, firstOption));
	}

	IEnumerator ieDelayByFrame(int n,GameObject obj)
	{
		yield return n;

		EventSystem.current.SetSelectedGameObject(obj);
	}

	public void OnSelectFirstObj()
	{
		OnDelayByFrame();
	}

    public void OnSelectObj(GameObject obj)
    {
        StartCoroutine(ieDelayByFrame(1, obj));
    }
}
