// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents (UI module): sends an event to the handlers on a GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's ExecuteEvents also offers dropHandler, scrollHandler, updateSelectedHandler and
    /// initializePotentialDrag; this stub has none of them.
    /// </summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        private static readonly EventFunction<IPointerEnterHandler> s_PointerEnter = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IPointerExitHandler> s_PointerExit = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IPointerDownHandler> s_PointerDown = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IPointerUpHandler> s_PointerUp = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IPointerClickHandler> s_PointerClick = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IBeginDragHandler> s_BeginDrag = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IDragHandler> s_Drag = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<IEndDragHandler> s_EndDrag = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
        private static readonly EventFunction<ISelectHandler> s_Select = (h, d) => h.OnSelect(d);
        private static readonly EventFunction<IDeselectHandler> s_Deselect = (h, d) => h.OnDeselect(d);
        private static readonly EventFunction<IMoveHandler> s_Move = (h, d) => h.OnMove(ValidateEventData<AxisEventData>(d));
        private static readonly EventFunction<ISubmitHandler> s_Submit = (h, d) => h.OnSubmit(d);
        private static readonly EventFunction<ICancelHandler> s_Cancel = (h, d) => h.OnCancel(d);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return s_PointerEnter; } }
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return s_PointerExit; } }
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return s_PointerDown; } }
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return s_PointerUp; } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return s_PointerClick; } }
        public static EventFunction<IBeginDragHandler> beginDragHandler { get { return s_BeginDrag; } }
        public static EventFunction<IDragHandler> dragHandler { get { return s_Drag; } }
        public static EventFunction<IEndDragHandler> endDragHandler { get { return s_EndDrag; } }
        public static EventFunction<ISelectHandler> selectHandler { get { return s_Select; } }
        public static EventFunction<IDeselectHandler> deselectHandler { get { return s_Deselect; } }
        public static EventFunction<IMoveHandler> moveHandler { get { return s_Move; } }
        public static EventFunction<ISubmitHandler> submitHandler { get { return s_Submit; } }
        public static EventFunction<ICancelHandler> cancelHandler { get { return s_Cancel; } }

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T result = data as T;
            if (result == null)
            {
                // With null data, Unity's version fails on data.GetType(); this stub instead
                // throws an ArgumentException that names null.
                throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
            }
            return result;
        }

        // Calls the handler on every active and enabled component of target that implements T;
        // a handler's exception is logged and the rest still run. True when any handler was called.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            for (int i = 0; i < handlers.Count; i++)
            {
                try
                {
                    functor(handlers[i], eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        // Sends the event to root or the nearest parent that handles it; returns that object.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, callbackFunction))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return GetHandlers<T>(go).Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
        {
            List<T> result = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return result;
            }
            Component[] components = go.GetComponents<Component>();
            for (int i = 0; i < components.Length; i++)
            {
                if (!(components[i] is T))
                {
                    continue;
                }
                Behaviour behaviour = components[i] as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }
                result.Add((T)(object)components[i]);
            }
            return result;
        }
    }
}
