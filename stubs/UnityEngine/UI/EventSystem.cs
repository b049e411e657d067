// Stand-in for Unity's UnityEngine.EventSystems UIBehaviour, EventSystem, BaseRaycaster (UI module): selection kept, no input polling.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Enabled = new List<EventSystem>();
        private static EventSystem s_Current;

        private GameObject m_Selected;
        private bool m_Selecting;

        // The last enabled EventSystem; with none in the scene one is made on demand.
        public static EventSystem current
        {
            // Unity returns the first enabled EventSystem, or null when there is none; this stub
            // prefers the last one enabled and creates a new one when none is found.
            get
            {
                if (s_Current == null)
                {
                    s_Current = null;
                    for (int i = s_Enabled.Count - 1; i >= 0 && s_Current == null; i--)
                    {
                        if (s_Enabled[i] == null)
                        {
                            s_Enabled.RemoveAt(i);
                        }
                        else
                        {
                            s_Current = s_Enabled[i];
                        }
                    }
                    if (s_Current == null)
                    {
                        s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                    }
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject firstSelectedGameObject { get; set; }
        public bool sendNavigationEvents { get; set; } = true;

        public GameObject currentSelectedGameObject
        {
            get { return m_Selected; }
        }

        public bool alreadySelecting
        {
            get { return m_Selecting; }
        }

        protected override void OnEnable()
        {
            s_Enabled.Remove(this);
            s_Enabled.Add(this);
            s_Current = this;
        }

        protected override void OnDisable()
        {
            s_Enabled.Remove(this);
            if (ReferenceEquals(s_Current, this))
            {
                s_Current = null;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        // Sends Deselect to the old selection and Select to the new one.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // Unity logs an error when a selection is requested during another selection; this
            // stub returns silently.
            if (m_Selecting || selected == m_Selected)
            {
                return;
            }
            m_Selecting = true;
            GameObject old = m_Selected;
            m_Selected = selected;
            ExecuteEvents.Execute(old, pointer, ExecuteEvents.deselectHandler);
            ExecuteEvents.Execute(selected, pointer, ExecuteEvents.selectHandler);
            m_Selecting = false;
        }

        // No pointer positions are raycast here.
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        /// <summary>
        /// The pointerId is ignored here; Unity asks the current input module instead.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
        }
    }
}
