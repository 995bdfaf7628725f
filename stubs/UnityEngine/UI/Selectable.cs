// Stand-in for Unity's Selectable, Button, Toggle and ToggleGroup: interactable controls that pointer clicks reach.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        /// <summary>Without a target graphic set, the one on the same object is taken.</summary>
        protected override void Awake()
        {
            if (m_TargetGraphic == null)
                m_TargetGraphic = GetComponent<Graphic>();
        }

        public virtual bool IsInteractable() => m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>A left click on an active, interactable button runs onClick.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Joining a group while on turns the group's other toggles off.</summary>
        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                m_Group = value;
                if (m_IsOn && InActiveGroup)
                    m_Group.SwitchOthersOff(this);
            }
        }

        bool InActiveGroup => m_Group != null && m_Group.isActiveAndEnabled && IsActive();

        /// <summary>
        /// A change fires onValueChanged. Turning on switches the group's other toggles off first;
        /// the last toggle on in a group that does not allow switching off stays on.
        /// </summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value)
                    return;
                bool grouped = InActiveGroup;
                if (grouped && !value && !m_Group.allowSwitchOff && !m_Group.AnyOtherOn(this))
                    return;
                m_IsOn = value;
                if (grouped && value)
                    m_Group.SwitchOthersOff(this);
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    /// <summary>The active toggles whose group is this one; at most one of them is on.</summary>
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        internal bool AnyOtherOn(Toggle toggle)
        {
            foreach (var t in FindObjectsOfType<Toggle>())
            {
                if (t != toggle && t.group == this && t.isOn && t.IsActive())
                    return true;
            }
            return false;
        }

        internal void SwitchOthersOff(Toggle toggle)
        {
            foreach (var t in FindObjectsOfType<Toggle>())
            {
                if (t != toggle && t.group == this && t.IsActive())
                    t.isOn = false;
            }
        }
    }
}
