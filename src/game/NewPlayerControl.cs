/*
  Этот класс выводит панель для ввода имени игрока или для выбора пользовательского профиля, состоящего из 
  имени игрока и списка пользовательских опций.
*/
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
  /// <summary>
  /// Indexes only these numbered lines; see each note.
  /// </summary>
  public class NewPlayerControl : MonoBehaviour
  {
    /// <summary>
    /// Name slots in display order. Their count is the maximum number of profiles, and each slot's
    /// parent Image serves as the selection highlight.
    /// </summary>
    public List<Text> textFields;
    public CMainMenuScene main;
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
    /// Names read back from the PlayerName0, PlayerName1, ... keys. It stays null until Start calls
    /// LoadPlayersName.
    /// </summary>
    private List<string> playersNames;
    /// <summary>
    /// Index into playersNames of the highlighted slot. A value equal to playersNames.Count means
    /// no saved name is selected.
    /// </summary>
    private int activeIndex;
    private Panel self;
    /// <summary>
    /// Set while SetActivModeButtons changes the toggles from code, so the difficulty handlers
    /// return early and don't write those changes back to the profile.
    /// </summary>
    private bool flagNotReSetDifficulty;

    /// <summary>
    /// Prefix of the stored keys. The slot number is appended, so slot 2 is stored under
    /// "PlayerName2".
    /// </summary>
    readonly string key = "PlayerName";
    readonly string defaultValue = "%#$!"; // Так будет называться стандартный профиль

    void OnEnable()
    {
      // OnEnable runs before Start, so this field is set before any click handler reads it.
      self = GetComponent<Panel>();
      inputField.text = "";
      string last_player_name = ProfileManager.GetString("last_player_name", "");
      // On the first enable Start has not yet loaded the names, so the highlight and the Create
      // button are only updated here on later re-enables.
      if (playersNames != null)
      {
        FindActiveIndex(last_player_name);
        // The Create button stays enabled only while a free slot is left.
        transform.Find("all").Find("Buttons").Find("Create_button").GetComponent<Button>().interactable = playersNames.Count < textFields.Count;
      }
    }

    void Start()
    {
      // Local variable shadowing the field; both refer to the same Panel component.
      Panel self = gameObject.GetComponent<Panel>();
      self.Open();

      Button CreateButton = transform.Find("all").Find("Buttons").Find("Create_button").GetComponent<Button>();
      // Panel runs this listener each time it turns its own buttons back on. Without it that step
      // would re-enable Create even when every slot is full.
      self.SetCustomButtonInteraction.AddListener(() => { CreateButton.interactable = playersNames.Count < textFields.Count; });

      LoadPlayersName();

      // Маска ввода позволяет и русскую №
      string UserNameAcceptedChars = TextReplaceController.GetTextByKey("UserNameAcceptedChars");
      inputField.onValidateInput += delegate (string input, int charIndex, char addedChar)
      {
        if (addedChar == 'l')
        {
          addedChar = 'I';
        }
        return UserNameAcceptedChars.IndexOf(addedChar) < 0 ? '\0' : addedChar;
      };

      transform.localPosition = Vector3.zero;
      // With no stored name the default value is passed on, and SafetyLoadProfile then opens the
      // create panel.
      string last_player_name = ProfileManager.GetString("last_player_name", defaultValue); // По-умолчанию
      bool is_load = SafetyLoadProfile(last_player_name);

      if (playersNames.Count > 0)
      {
        SelectActivePlayer(false);
      }

      // A profile that loaded lets the player skip this panel. The panel stays open only when
      // nothing could be loaded.
      if (is_load && self.IsCurrent)
      {
        self.Close();
      }

      ReloadPlayerName();
    }

    public void ReloadPlayerName()
    {
      string curent_name = ProfileManager.GetCurrentProfileName();
      playerNameOnButton.text = playersNames.Count > 0 ? TextReplaceController.GetTextWithParameter("MainMenu_WelcomeTxt", curent_name) : "";
    }

    /// <summary>
    /// Loads a profile and applies its cursor, volume and difficulty settings to the game and the
    /// toggles. It highlights the profile's slot, or slot 0 if the name is not in the list, and
    /// returns whether the load succeeded.
    /// </summary>
    bool SafetyLoadProfile(string profileName)
    {
      bool is_load = TryLoadProfile(profileName);

      // Устанавливаем курсор
      GameController.SetSystemCursor(ProfileManager.GetCommonProperty("isSystemCursor") == 1);

      // The default value means no player was remembered, so the create panel is forced open.
      if (defaultValue == profileName)
      { // Если отсутствует уже сохраненный
        mesagePanel.Close();
        ActivateCreatePanel(true);
      }

      FindActiveIndex(profileName);
      // Если имя профиля не оказалось в списке сохраненных
      if (activeIndex >= playersNames.Count)
        SetActiveIndex(0);

      // Volumes are stored as whole percentages; 50 becomes 0.5.
      SoundManager.SetMusicVolume(ProfileManager.GetCommonProperty("music_volume") / 100f);
      SoundManager.SetSoundVolume(ProfileManager.GetCommonProperty("sound_volume") / 100f);
      SetActivModeButtons((int)ProfileManager.CurrentProfileDifficulty);

      return is_load;
    }

    /// <summary>
    /// Reads names from consecutive keys and deletes the profiles that fail the check, reporting
    /// them all in one message. It then rewrites the keys so the kept names are numbered without
    /// gaps.
    /// </summary>
    private void LoadPlayersName()
    {
      playersNames = new List<string>();
      System.Text.StringBuilder unavailable_profiles = new System.Text.StringBuilder();
      int num_unavailable_profiles = 0;
      // Stops at the first missing key, so a name stored after a gap is not read.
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
        // Drops the leading separator: ", Ann, Bob" becomes "Ann, Bob".
        unavailable_profiles.Remove(0, 2);
        string msg_pattern = num_unavailable_profiles > 1 ? "ErrorSaveGameMessageSeveral" : "ErrorSaveGameMessageSingle";
        ActivateMessagePanel(msg_pattern, unavailable_profiles.ToString());
      }

      // Keeps the highlight on a filled slot when names were removed. For example, activeIndex 3
      // with two names left moves to 1.
      if (activeIndex >= playersNames.Count && activeIndex > 0)
      {
        SetActiveIndex(playersNames.Count - 1);
      }
      // Если не найден тек. профиль, то отобразить первое имя игрока
      if (activeIndex < 0)
        activeIndex = 0;

      FillPlayersName();

      transform.Find("all").Find("Buttons").Find("Create_button").GetComponent<Button>().interactable = playersNames.Count < textFields.Count;
    }

    /// <summary>
    /// Highlights the slot holding searchName. When the name is absent, the index is set to
    /// playersNames.Count, which SetActiveIndex ignores if every slot is filled.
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
    /// Indexes at or past the number of slots are ignored. Otherwise the old slot's highlight is
    /// hidden before the new one is shown.
    /// </summary>
    private void SetActiveIndex(int index)
    {
      if (index >= textFields.Count)
        return;
      textFields[activeIndex].transform.parent.GetComponent<Image>().enabled = false;
      activeIndex = index;
      textFields[activeIndex].transform.parent.GetComponent<Image>().enabled = true;
    }

    /// <summary>
    /// Writes each name to its key and slot, clears the keys and text of unused slots, then saves.
    /// Because keys are rewritten from the list, removing a name shifts every later name down one
    /// key.
    /// </summary>
    private void FillPlayersName()
    {
      // Вывод все имен игроков в список
      for (int i = 0; i < playersNames.Count; i++)
      {
        ProfileManager.DeleteKey(key + i);
        textFields[i].text = playersNames[i];
        ProfileManager.SetString(key + i, playersNames[i]);
      }
      for (int i = playersNames.Count; i < textFields.Count; i++)
      {
        ProfileManager.DeleteKey(key + i);
        textFields[i].text = "";
      }
      ProfileManager.SaveProfile();
    }

    public void ButtonClick(Button b)
    {
      if (!self.IsCurrent)
        return;

      // The slot number comes from the button's object name: "Slot (3)" splits into "Slot ", "3"
      // and "", and element 1 gives 3.
      int index = int.Parse(b.name.Split('(', ')')[1]);
      // A click on an empty slot selects the last filled one.
      if (index >= playersNames.Count)
        index = playersNames.Count - 1;
      SetActiveIndex(index);
    }

    public void ActivateCreatePanelIfNeeded()
    {
      // Opens the create panel only when there are no players; otherwise it closes the panel.
      ActivateCreatePanel(playersNames.Count <= 0);
    }

    public void ActivateCreatePanel(bool isActivate)
    {
      if (isActivate)
      {
        createPanel.Open();
        inputField.text = "";
        inputField.ActivateInputField();
        // With no players yet, Cancel is disabled and Escape is ignored, so the panel can only be
        // left by creating a profile.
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
        // The comparison ignores case, so "Ann" blocks "ann" and the OK button stays disabled.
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
        // The highlight moves before the add, to the slot the new name will take. With two names,
        // slot 2 is highlighted and the name lands at index 2.
        SetActiveIndex(playersNames.Count);
        playersNames.Add(PlayerName);
        FillPlayersName();
        ProfileManager.CreateProfile(PlayerName);
        ProfileManager.SetString("last_player_name", PlayerName);

        // Loads the new profile right away, which also records it as the last player.
        SelectActivePlayer(false);
      }

      ActivateCreatePanel(false);

      inputField.text = "";
    }

    public void DeleteActivePlayer()
    {
      if (activeIndex >= playersNames.Count)
        return;

      string name = playersNames[activeIndex];
      playersNames.RemoveAt(activeIndex);
      // Removing the last name in the list moves the highlight back one. With three names and slot
      // 2 active, slot 1 becomes active.
      if (activeIndex >= playersNames.Count && playersNames.Count > 0)
        SetActiveIndex(activeIndex - 1);
      FillPlayersName();
      ProfileManager.DeleteProfile(name);

      if (playersNames.Count > 0)
      {
        SelectActivePlayer(false);
        transform.Find("all").Find("Buttons").Find("Create_button").GetComponent<Button>().interactable = playersNames.Count < textFields.Count;
      }
      else
      {
        // Storing the default value makes the next Start open the create panel.
        ProfileManager.SetString("last_player_name", defaultValue);
        playerNameOnButton.text = "";
        ActivateCreatePanel(true);
      }
    }

    public void SelectActivePlayer(bool need_close_panel = true)
    {
      if (activeIndex >= playersNames.Count)
        return;

      string name = playersNames[activeIndex];
      // A profile that fails to load is removed from the list and its data deleted.
      if (!SafetyLoadProfile(name))
        DeleteActivePlayer();

      // Если грузим из плана, то панель закрывается
      if (need_close_panel)
        GetComponent<Panel>().Close();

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
      // Only a missing file or a hash mismatch counts as failure. Those cases delete the profile
      // and forget the last player; any other result saves the profile and remembers the name.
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
    /// The index is the difficulty value cast to int, so the toggle order must match the difficulty
    /// order.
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
      ProfileManager.CurrentProfileDifficulty = (DIFFICULTY_NAMES)difficulty;
      ProfileManager.SaveProfile();

      // With a single player, the panel closes as soon as a difficulty is chosen.
      if (playersNames.Count == 1)
        ClosePanel();
    }

    public void ReSetDifficultyByButtons()
    {
      if (flagNotReSetDifficulty)
        return;
      // The difficulty is the position of the first toggle that is on, or 0 if none is on.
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
