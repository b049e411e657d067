/*
 * Relays the pointer click, down, up and drag events that Unity's event system sends to this
 * GameObject on to delegates that code assigns, passing the GameObject along with the event data.
 * Get reuses a listener already on a GameObject or adds one, so callers set the delegate fields on
 * the component it returns. A delegate left null makes its event do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Passes pointer events of its GameObject to delegates set from code.
/// </summary>
public class MyEventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public delegate void PointerDelegate(GameObject go, PointerEventData eventData);

    /// <summary>
    /// These are plain public delegate fields, so assigning with = replaces any earlier handler,
    /// while += chains handlers.
    /// </summary>
    public PointerDelegate onClick;
    public PointerDelegate onDown;
    public PointerDelegate onUp;
    public PointerDelegate onDrag;

    /// <summary>
    /// The listener of go, added when it has none.
    /// </summary>
    public static MyEventTriggerListener Get(GameObject go)
    {
        MyEventTriggerListener listener = go.GetComponent<MyEventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<MyEventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject, eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (onDown != null)
        {
            onDown(gameObject, eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (onUp != null)
        {
            onUp(gameObject, eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, eventData);
        }
    }
}
