/*
 * Deactivates its GameObject once isOpen has been set for DisableTime seconds. Enabling resets the
 * count while it is armed, and DisableThisDelay arms it with a new time.
 */
using UnityEngine;


public class DisableGameObjectTimed : MonoBehaviour
{
	public float DisableTime = 1f;
	public bool isOpen;

	float timeCounter;
	void Start()
	{
		
	}

	void OnEnable()
	{
		if(isOpen)
		{
			timeCounter = 0f;
		}
	}

	
	void Update () 
	{
		if( isOpen )
		{
			timeCounter += Time.deltaTime;

			if(timeCounter >= DisableTime)
			{
				DisableThis();
			}
		}
	}

	public void DisableThis()
	{
		gameObject.SetActive(false);
	}

	public void DisableThisDelay(float t)
	{
        timeCounter = 0;
        isOpen = true;
		DisableTime = t;
	}
}
