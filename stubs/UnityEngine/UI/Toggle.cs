// Stand-in for Unity's UnityEngine.UI.Toggle and ToggleGroup: isOn changes fire onValueChanged; a group keeps one toggle on.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        private bool m_IsOn;
        private ToggleGroup m_Group;

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group != null)
                {
                    m_Group.UnregisterToggle(this);
                }
                m_Group = value;
                if (m_Group != null)
                {
                    m_Group.RegisterToggle(this);
                    if (m_IsOn)
                    {
                        m_Group.NotifyToggleOn(this);
                    }
                }
            }
        }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }
            // The last toggle on in a group that forbids all-off stays on.
            if (!value && m_Group != null && !m_Group.allowSwitchOff && m_Group.CountOn() <= 1)
            {
                return;
            }
            m_IsOn = value;
            // Unity applies this group step only while the group and toggle are active and
            // enabled; this stub ignores both.
            if (m_IsOn && m_Group != null)
            {
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            // Unity also fades the toggle's check graphic here; this stub has no graphic.
            if (sendCallback && onValueChanged != null)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            InternalToggle();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        private List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get; set; }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        internal int CountOn()
        {
            int count = 0;
            foreach (Toggle toggle in m_Toggles)
            {
                if (toggle != null && toggle.isOn)
                {
                    count++;
                }
            }
            return count;
        }

        // Turns every other toggle of the group off.
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            // Unity first throws ArgumentException when the toggle is not in the group; this stub
            // skips that check.
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other != null && other != toggle)
                {
                    other.Set(false, sendCallback);
                }
            }
        }

        public bool AnyTogglesOn()
        {
            return CountOn() > 0;
        }

        public void SetAllTogglesOff()
        {
            bool oldAllow = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle toggle in m_Toggles.ToArray())
            {
                if (toggle != null)
                {
                    toggle.Set(false, true);
                }
            }
            allowSwitchOff = oldAllow;
        }
    }
}
