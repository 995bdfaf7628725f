using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace game
{
  /// <summary>
  /// A stack of panels: opening a child locks its parent's buttons, and closing it gives them back.
  /// A panel without a Parent is a root and never closes.
  /// </summary>
  public class Panel : MonoBehaviour
  {
    public bool IsIgnoreEsc;

    public GameObject ButtonHolder;

    /// <summary>
    /// Активная ли текущая панель
    /// </summary>
    public bool IsCurrent
    {
      get {
        // A panel counts as current only while it is active and no child is open over it.
        return gameObject.activeSelf && !_isChildActive;
      }
    }

    /// <summary>
    /// Если данное значение true, то данная панель активной быть не может
    /// </summary>
    bool _isChildActive;

    /// <summary>
    /// When a child last closed over this panel, so the Escape that closed it doesn't close this
    /// panel in the same frame too.
    /// </summary>
    float _childClosedTime = -1f;

    [SerializeField]
    Panel Parent;

    [HideInInspector]
    public UnityEvent SetCustomButtonInteraction = new UnityEvent(); // используется в NewPlayerControl

    Button[] _selfButtons;

    void Awake()
    {
      _isChildActive = false;
      // Buttons are collected once from ButtonHolder when it is set, otherwise from the panel
      // itself.
      _selfButtons = ButtonHolder ? ButtonHolder.GetComponentsInChildren<Button>() : gameObject.GetComponentsInChildren<Button>();
      if (_selfButtons == null)
        _selfButtons = new Button[0];
    }

    /// <summary>
    /// выход по escape
    /// </summary>
    void Update()
    {
      if (Parent == null || !IsCurrent || IsIgnoreEsc || _childClosedTime == Time.unscaledTime)
        return;

      if (Input.GetKeyDown(KeyCode.Escape))
        Close();
    }

    /// <summary>
    /// Открыть текущую панель
    /// </summary>
    public void Open()
    {
      // Only the current top panel may open a child.
      if (Parent != null && !Parent.IsCurrent)
        return;

      if (Parent != null)
      {
        Parent._isChildActive = true;
        Parent.SetSelfButtonInteraction(false);
      }
      SetSelfButtonInteraction(true);

      gameObject.SetActive(true);
    }

    /// <summary>
    /// Закрыть текущую панель
    /// </summary>
    public void Close()
    {
      // A root panel, with no Parent, ignores Close.
      if (!IsCurrent || Parent == null)
        return;

      gameObject.SetActive(false);
      SetSelfButtonInteraction(false);

      if (Parent != null)
      {
        Parent._isChildActive = false;
        Parent._childClosedTime = Time.unscaledTime;
        Parent.SetSelfButtonInteraction(true);
        Parent.gameObject.SetActive(true);
      }
    }

    void SetSelfButtonInteraction(bool isOn)
    {
      // Open can be called before Awake has run, so the button list is filled here if needed.
      if (_selfButtons == null)
        Awake();
      foreach (Button selfButton in _selfButtons)
        if (selfButton)
          selfButton.interactable = isOn;
      if (isOn)
        SetCustomButtonInteraction.Invoke();
    }
  }
}
