/*
 * Keeps the BoxCollider switched off after OnOpenTriggerDelay is called, then switches it on once
 * more than fDelay seconds have been counted. Time is counted only on frames when IsGameActive is
 * true. OnSetTrigger changes the collider only while isOpen is set.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TriggerDelay : MonoBehaviour {
    [SerializeField]
    bool isOpen = false;

    [SerializeField]
    float fDelay = 0;
    float fPassedTime = 0;

	void Start () {
	
	}

    private void OnEnable()
    {
        OnSetTrigger(false);
    }
	
	// Update is called once per frame
	void Update () {
        if (!isOpen) return;

        if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.IsGameActive())
        {
            OnCountDelay();
        }
	}

    private void OnCountDelay()
    {
        if (isOpen)
        {
            fPassedTime += Time.deltaTime;
            // The comparison is strictly greater, so with fDelay 0 the collider opens on the first
            // counted frame.
            if (fPassedTime > fDelay)
            {
                // OnSetTrigger acts only while isOpen is true, so isOpen has to be cleared after
                // this call, not before it.
                OnSetTrigger(true);
                isOpen = false;
            }
        }
    }

    private void OnSetTrigger(bool isOn)
    {
        if (isOpen)
        {
            fPassedTime = 0;
            GetComponent<BoxCollider>().enabled = isOn;
        }
    }

    public void OnOpenTriggerDelay(float time)
    {
        enabled = true;
        gameObject.SetActive(true);
        fDelay = time;
        isOpen = true;
        OnSetTrigger(false);
    }
}
