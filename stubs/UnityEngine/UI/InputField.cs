// Stand-in for Unity's InputField: text typed a character at a time through onValidateInput.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public OnValidateInput onValidateInput { get; set; }
        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>A change fires onValueChanged.</summary>
        public string text
        {
            get => m_Text;
            set
            {
                value = value ?? "";
                if (m_Text == value)
                    return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Gives the field the keyboard focus; the host types into it (StandIn.Pointer.Type).</summary>
        public void ActivateInputField() { }

        /// <summary>One typed character at the end of the text; onValidateInput may change it or drop it ('\0').</summary>
        internal void Append(char c)
        {
            if (onValidateInput != null)
                c = onValidateInput(m_Text, m_Text.Length, c);
            if (c != '\0')
                text = m_Text + c;
        }
    }
}
