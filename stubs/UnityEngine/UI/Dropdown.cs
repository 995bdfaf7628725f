// Stand-in for Unity's Dropdown: a list of options and the chosen index.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;

            public OptionData() { }
            public OptionData(string text) => m_Text = text;

            public string text { get => m_Text; set => m_Text = value; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options { get => m_Options; set => m_Options = value; }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        /// <summary>Kept within the options; a change fires onValueChanged.</summary>
        public int value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (m_Value == value)
                    return;
                m_Value = value;
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        /// <summary>
        /// Nothing is refreshed afterwards; Unity's AddOptions also refreshes the shown caption.
        /// </summary>
        public void AddOptions(List<string> options)
        {
            foreach (var text in options)
                m_Options.Add(new OptionData(text));
        }
    }
}
