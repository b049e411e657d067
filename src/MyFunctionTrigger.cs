using UnityEngine;
using UnityEngine.Events;
using System;

/// <summary>
/// Inspector event that passes the trigger that raised it, e.g. to StageManagerControl's
/// OnTrigger* handlers.
/// </summary>
[Serializable]
public class MyFunctionTriggerEvent : UnityEvent<MyFunctionTrigger>
{
}

/// <summary>
/// A scripted event (a drama or talk) set up in the inspector: starting it raises m_StartEvent,
/// and its end raises m_EndEvent, each passing this trigger.
/// </summary>
public class MyFunctionTrigger : MonoBehaviour
{
    public MyFunctionTriggerEvent m_StartEvent = new MyFunctionTriggerEvent();
    public MyFunctionTriggerEvent m_EndEvent = new MyFunctionTriggerEvent();

    public void OnStartTriggerEvent()
    {
        MyGameTools.ShowLog("FunctionTrigger start: " + name);
        m_StartEvent.Invoke(this);
    }

    public void OnEventEnd()
    {
        MyGameTools.ShowLog("FunctionTrigger end: " + name);
        m_EndEvent.Invoke(this);
    }
}
