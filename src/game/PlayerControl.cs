/*
  Этот класс выводит панель для ввода имени игрока или для выбора пользовательского профиля, состоящего из 
  имени игрока и списка пользовательских опций.
*/
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
	public class PlayerControl : MonoBehaviour
	{
    public List<Text> textFields;
    public Panel deletePanel;
    public Panel createPanel;
    public Button createPanelCanselButton;
    public Button createPanelOkButton;
    public Panel mesagePanel;
    public InputField inputField;
    public Text messageField;
    public List<Toggle> modeButtons;
    public Text playerNameOnButton;
    /// <summary>
    /// Shown only while a free slot is left. Unlike a disabled button, it is hidden entirely.
    /// </summary>
    public Button CreateButton;

    private readonly string key = "PlayerName";
    private readonly string defaultValue = "%#$!"; // Так будет называться стандартный профиль

    private List<string> playersNames;
    private int activeIndex;
    private Panel self;
    private bool flagNotReSetDifficulty;

    /// <summary>
    /// Set to true on each enable and after Start's own selection. Picking a profile or changing
    /// difficulty sets it to false; this class never reads it.
    /// </summary>
    private bool NotChangedPlayer;

    void OnEnable()
    {
      self = GetComponent<Panel>();
      inputField.text = "";
      NotChangedPlayer = true;
    }

    void Start()
    {
      // Local copy of the Panel; the field itself is filled in OnEnable, which runs first.
      Panel self = gameObject.GetComponent<Panel>();
      self.Open();

      LoadPlayersName();

      // Маска ввода позволяет и русскую 
      string UserNameAcceptedChars = TextReplaceController.GetTextByKey("UserNameAcceptedChars");
      // A typed character missing from the localized accepted set is replaced by '\0', which the
      // InputField discards.
      inputField.onValidateInput += delegate (string input, int charIndex, char addedChar) 
      {
        return UserNameAcceptedChars.IndexOf(addedChar) < 0 ? '\0' : addedChar;
      };

      transform.localPosition = Vector3.zero;
      // The default value stands for no remembered player and leads SafetyLoadProfile to open the
      // create panel when no profiles exist.
      string last_player_name = ProfileManager.GetString("last_player_name", defaultValue); // По-умолчанию
      bool is_load = SafetyLoadProfile(last_player_name);

      if (playersNames.Count > 0)
      {
        SelectActivePlayer(false);
      }
      // Reset because the selection just above cleared it.
      NotChangedPlayer = true;

      // With a profile loaded the panel closes at startup. Otherwise it stays open for the user to
      // choose or create a profile.
      if (is_load && self.IsCurrent)
      {
        self.Close();
      }

      ReloadPlayerName();
    }

    public void ReloadPlayerName()
    {
      string curent_name = ProfileManager.GetCurrentProfileName();
      if (playersNames.Count <= 0) // обнулять имя игрока, если список имен пуст. на всякий случай
      {
        curent_name = "";
      }
      playerNameOnButton.text = TextReplaceController.GetTextWithParameter("MainMenu_WelcomeTxt", curent_name);
    }

    /// <summary>
    /// Loads the named profile and applies its cursor, volume and difficulty settings. It
    /// highlights the profile's slot, or slot 0 if the name is absent, and returns whether the load
    /// succeeded.
    /// </summary>
    bool SafetyLoadProfile(string profileName)
    {
      bool is_load = TryLoadProfile(profileName);

      // Устанавливаем курсор
      GameController.SetSystemCursor(ProfileManager.GetCommonProperty("isSystemCursor") == 1);

      if (defaultValue == profileName)
      { // Если отсутствует уже сохраненный
        mesagePanel.Close();
        // The create panel opens only if the name list is empty; otherwise it stays closed.
        ActivateCreatePanelIfNeeded();
      }
      else
      {
        if (mesagePanel.IsCurrent)
        {
          // The message panel then cannot be closed with Escape, and its button opens the create
          // panel if no profiles are left. An earlier call's listener is removed first, so it is
          // added once.
          mesagePanel.IsIgnoreEsc = true;
          mesagePanel.GetComponentInChildren<Button>().onClick.RemoveListener(ActivateCreatePanelIfNeeded);
          mesagePanel.GetComponentInChildren<Button>().onClick.AddListener(ActivateCreatePanelIfNeeded);
        }
      }

      FindActiveIndex(profileName);
      // Если имя профиля не оказалось в списке сохраненных
      if (activeIndex >= playersNames.Count)
        SetActiveIndex(0);
      
      // Stored volumes are percentages; 80 gives 0.8.
      SoundManager.SetMusicVolume(ProfileManager.GetCommonProperty("music_volume") / 100f);
      SoundManager.SetSoundVolume(ProfileManager.GetCommonProperty("sound_volume") / 100f);
      SetActivModeButtons((int)ProfileManager.CurrentProfileDifficulty);

      return is_load;
    }

    /// <summary>
    /// Collects names from PlayerName0 upward until a key is missing, then drops and deletes those
    /// failing CheckProfile and lists them in the error message. Finally it renumbers the keys and
    /// shows the Create button only if a slot is free.
    /// </summary>
    private void LoadPlayersName()
    {
      playersNames = new List<string>();
      System.Text.StringBuilder unavailable_profiles = new System.Text.StringBuilder();
      int num_unavailable_profiles = 0;
      for (int i = 0; ProfileManager.HasKey(key + i); i++)
      {
        string player_name = ProfileManager.GetString(key + i, "");
        if (ProfileManager.CheckProfile(player_name) == READ_PROFILE_RESULT.NO_ERROR)
        {
          playersNames.Add(player_name);
        }
        else
        {
          num_unavailable_profiles++;
          unavailable_profiles.Append(", ");
          unavailable_profiles.Append(player_name);
          ProfileManager.DeleteProfile(player_name);
        }
      }

      // Сообщить о повреждении файлов
      if (num_unavailable_profiles != 0)
      {
        // Removes the first ", " so two bad profiles read "A, B".
        unavailable_profiles.Remove(0, 2);
        string msg_pattern = num_unavailable_profiles > 1 ? "ErrorSaveGameMessageSeveral" : "ErrorSaveGameMessageSingle";
        ActivateMessagePanel(msg_pattern, unavailable_profiles.ToString());
      }

      // If fewer names remain than the old index allows, the highlight goes to the last name.
      if (activeIndex >= playersNames.Count && activeIndex > 0)
      {
        SetActiveIndex(playersNames.Count - 1);
      }
      // Если не найден тек. профиль, то отобразить первое имя игрока
      if (activeIndex < 0)
        activeIndex = 0;

      FillPlayersName();

      CreateButton.gameObject.SetActive(playersNames.Count < textFields.Count);
    }

    /// <summary>
    /// Falls back to playersNames.Count when searchName is absent. Callers treat an index at or
    /// past the list end as no selection.
    /// </summary>
    private void FindActiveIndex(string searchName)
    {
      for (int i = 0; i < playersNames.Count; i++)
      {
        if (playersNames[i] == searchName)
        {
          SetActiveIndex(i);
          return;
        }
      }
      SetActiveIndex(playersNames.Count);
    }

    /// <summary>
    /// The highlight is the slot parent's Image colour: fully transparent when not selected, white
    /// when selected. An out-of-range index leaves the current selection unchanged.
    /// </summary>
    private void SetActiveIndex(int index)
    {
      if (index >= textFields.Count)
        return;
      textFields[activeIndex].transform.parent.GetComponent<Image>().color = new Color(1, 1, 1, 0);
      activeIndex = index;
      textFields[activeIndex].transform.parent.GetComponent<Image>().color = Color.white;
    }

    /// <summary>
    /// Saves every name under its key in list order and hides the rows of empty slots. After a
    /// deletion, later names move up one key and one row.
    /// </summary>
    private void FillPlayersName()
    {
      // Вывод все имен игроков в список
      for (int i = 0; i < playersNames.Count; i++)
      {
        ProfileManager.DeleteKey(key + i);
        textFields[i].text = playersNames[i];
        ProfileManager.SetString(key + i, playersNames[i]);
        textFields[i].transform.parent.gameObject.SetActive(true);
      }
      for (int i = playersNames.Count; i < textFields.Count; i++)
      {
        ProfileManager.DeleteKey(key + i);
        textFields[i].text = "";
        textFields[i].transform.parent.gameObject.SetActive(false);
      }
      ProfileManager.SaveProfile();
    }

    /// <summary>
    /// A click past the last name selects the last name instead.
    /// </summary>
    public void ButtonClick(int index)
    {
      if (!self.IsCurrent)
        return;
      if (index >= playersNames.Count)
        index = playersNames.Count - 1;
      SetActiveIndex(index);
    }

    public void ActivateCreatePanelIfNeeded()
    {
      ActivateCreatePanel(playersNames.Count <= 0);
      // Runs after ActivateCreatePanel has cleared the field, so the field ends up showing the
      // localized default name.
      inputField.text = TextReplaceController.GetTextByKey("Player");
    }

    public void ActivateCreatePanel(bool isActivate)
    {
      if (isActivate)
      {
        createPanel.Open();
        inputField.text = "";
        inputField.ActivateInputField();
        // Without players there is no Cancel and no Escape, so the user must create a profile.
        createPanelCanselButton.interactable = playersNames.Count > 0;
        createPanel.IsIgnoreEsc = playersNames.Count <= 0;
        OnTextChange();
      }
      else
      {
        createPanel.IsIgnoreEsc = false;
        createPanel.Close();
      }
    }

    public void OnTextChange()
    {
      // Разрешить создание профиля только непустое имя
      createPanelOkButton.interactable = inputField.text.Length > 0;

      for (int i = 0; i < playersNames.Count; i++)
      {
        // The match ignores case: typing "BOB" while "Bob" exists keeps OK disabled.
        if (playersNames[i].ToLower() == inputField.text.ToLower())
        {
          createPanelOkButton.interactable = false;
          return;
        }
      }
    }

    public void CreateNewPlayer()
    {
			
			string PlayerName = inputField.text;
			if (PlayerName == "" || playersNames.Contains(PlayerName))
				return;

			if (playersNames.Count < textFields.Count)
      {
        // The new name's slot is highlighted before the add, so activeIndex ends up pointing at
        // the new entry.
        SetActiveIndex(playersNames.Count);
        playersNames.Add(PlayerName);
        FillPlayersName();
        ProfileManager.CreateProfile(PlayerName);
        ProfileManager.SetString("last_player_name", PlayerName);

        // Loads the new profile immediately, recording it as the last player.
        SelectActivePlayer(false);
      }

      ActivateCreatePanel(false);
      // Hides Create once the new profile fills the last slot.
      CreateButton.gameObject.SetActive(playersNames.Count < textFields.Count);

      inputField.text = "";
    }

    public void DeleteActivePlayer()
    {
      if (activeIndex >= playersNames.Count)
        return;

      string name = playersNames[activeIndex];
      playersNames.RemoveAt(activeIndex);
      // Deleting the final name shifts the highlight one slot up. For example, four names with
      // slot 3 active leave slot 2 active.
      if (activeIndex >= playersNames.Count && playersNames.Count > 0)
        SetActiveIndex(activeIndex - 1);
      FillPlayersName();
      ProfileManager.DeleteProfile(name);

      if (playersNames.Count > 0)
      {
        SelectActivePlayer(false);
        CreateButton.gameObject.SetActive(playersNames.Count < textFields.Count);
      }
      else
      {
        // The next start then sees the default value and opens the create panel.
        ProfileManager.SetString("last_player_name", defaultValue);
        playerNameOnButton.text = "";
        ActivateCreatePanelIfNeeded();
      }
    }

    public void SelectActivePlayer(bool need_close_panel = true)
    {
      if (activeIndex >= playersNames.Count)
        return;
      NotChangedPlayer = false;
      string name = playersNames[activeIndex];
      // On a failed load DeleteActivePlayer removes the profile and then selects and loads a
      // remaining one, if any is left.
      if (!SafetyLoadProfile(name))
        DeleteActivePlayer();

      // Если грузим из плана, то панель закрывается
      if (need_close_panel)
        ClosePanel();

      ReloadPlayerName();
    }

    public void ClosePanel()
    {
      GetComponent<Panel>().Close();
    }

    public void ActivateMessagePanel(string mesage, string param = "")
    {
      mesagePanel.Open();
      if (param == "")
      {
        messageField.text = TextReplaceController.GetTextByKey(mesage);
        return;
      }

      messageField.text = TextReplaceController.GetTextWithParameter(mesage, param);
    }

    bool TryLoadProfile(string name)
    {
      READ_PROFILE_RESULT read_profile_result = ProfileManager.LoadProfile(name);
      // A missing file or hash mismatch deletes the profile and forgets the last player. Every
      // other result saves and records the name.
      if (read_profile_result == READ_PROFILE_RESULT.FILE_NOT_FOUND ||
          read_profile_result == READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH)
      {
        ProfileManager.DeleteProfile(name);
        ProfileManager.DeleteKey("last_player_name");
        return false;
      }
      ProfileManager.SaveProfile();
      ProfileManager.SetString("last_player_name", name);
      return true;
    }

    public void SetActivModeButttonsCurentDifficulty()
    {
      SetActivModeButtons((int)ProfileManager.CurrentProfileDifficulty);
    }

		/// <summary>
		/// Toggles are set from code while flagNotReSetDifficulty is raised, so the handlers below
		/// ignore the resulting changes.
		/// </summary>
		private void SetActivModeButtons(int index)
    {
      flagNotReSetDifficulty = true;
      modeButtons[index].isOn = true;
      for (int i = 0; i < modeButtons.Count; i++)
      {
        if (index != i)
          modeButtons[i].isOn = false;
      }
      flagNotReSetDifficulty = false;
    }

    public void ReSetDifficulty(int difficulty)
    {
      if (flagNotReSetDifficulty)
        return;
      NotChangedPlayer = false;
      ProfileManager.CurrentProfileDifficulty = (DIFFICULTY_NAMES)difficulty;
      ProfileManager.SaveProfile();

      // When there is only one player, choosing a difficulty also closes the panel.
      if (playersNames.Count == 1)
        ClosePanel();
    }

    public void ReSetDifficultyByButtons()
    {
      if (flagNotReSetDifficulty)
        return;
      NotChangedPlayer = false;
      // Picks the index of the first toggle that is on, defaulting to 0.
      int difficulty = 0;
      for (int i = 0; i < modeButtons.Count; i++)
      {
        if (modeButtons[i].isOn)
        {
          difficulty = i;
          break;
        }
      }

      ProfileManager.CurrentProfileDifficulty = (DIFFICULTY_NAMES)difficulty;
      ProfileManager.SaveProfile();
    }
  }
}
