// Stand-in for Unity's UnityEngine.UI.InputField: keeps its text (shown in textComponent); no keyboard.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public enum ContentType
        {
            Standard = 0,
            Autocorrected = 1,
            IntegerNumber = 2,
            DecimalNumber = 3,
            Alphanumeric = 4,
            Name = 5,
            EmailAddress = 6,
            Password = 7,
            Pin = 8,
            Custom = 9
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }

        public class OnChangeEvent : UnityEvent<string>
        {
        }

        private string m_Text = string.Empty;
        private int m_CharacterLimit;
        private bool m_Focused;
        private SubmitEvent m_OnEndEdit = new SubmitEvent();
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public ContentType contentType { get; set; }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }

        public string text
        {
            get { return m_Text; }
            set
            {
                // Unity also filters characters by content type; here contentType is ignored, so
                // any text is kept apart from the character limit.
                string next = value ?? string.Empty;
                if (m_CharacterLimit > 0 && next.Length > m_CharacterLimit)
                {
                    next = next.Substring(0, m_CharacterLimit);
                }
                if (next == m_Text)
                {
                    return;
                }
                m_Text = next;
                if (textComponent != null)
                {
                    textComponent.text = m_Text;
                }
                if (m_OnValueChanged != null)
                {
                    m_OnValueChanged.Invoke(m_Text);
                }
            }
        }

        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                m_CharacterLimit = value < 0 ? 0 : value;
                text = m_Text;
            }
        }

        public bool isFocused
        {
            get { return m_Focused; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public void ActivateInputField()
        {
            // Unity focuses on the next update, and only when active, interactable and given a
            // textComponent with a font; here focus is set at once.
            m_Focused = true;
        }

        // Ending the edit of a focused field fires onEndEdit with the text.
        public void DeactivateInputField()
        {
            if (!m_Focused)
            {
                return;
            }
            m_Focused = false;
            if (m_OnEndEdit != null)
            {
                m_OnEndEdit.Invoke(m_Text);
            }
        }
    }
}
