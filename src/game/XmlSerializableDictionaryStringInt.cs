/*
 * Declares a concrete string-to-int XML-serializable dictionary and the user profile record built
 * on it. A profile holds a player name, a property table preset with sound and music volume 50,
 * system cursor 0 and hints 1, a savable flag and a difficulty, and GetProperty and SetProperty
 * read and write that table.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace game
{
[Serializable]
public class XmlSerializableDictionaryStringInt : XmlSerializableDictionary<string, int> { }

[Serializable]
 public class CUserProfile
  {
    public string User_name = "player";
    public XmlSerializableDictionaryStringInt propertyDictionary = new XmlSerializableDictionaryStringInt();
    public bool IsSavable;
    // Выьранная сложность
    public game.DIFFICULTY_NAMES Difficulty;

    public CUserProfile()
    {
      propertyDictionary.Add("sound_volume", 50);
      propertyDictionary.Add("music_volume", 50);
      propertyDictionary.Add("isSystemCursor", 0);
      propertyDictionary.Add("isShowHint", 1);
      IsSavable = true;
    }
    // Только для копирования при изменении какой-либо переменной, чтобы все равно сохранить параметры аудио и видео
    public CUserProfile(CUserProfile sample) : this()
    {
      propertyDictionary["sound_volume"] = sample.propertyDictionary["sound_volume"];
      propertyDictionary["music_volume"] = sample.propertyDictionary["music_volume"];
    }

    public int GetProperty(string _name)
    {
      // Unknown names read as 0, the same as a stored 0.
      if (!propertyDictionary.ContainsKey(_name))
      {
        return 0;
      }
      return propertyDictionary[_name];
    }
    public void SetProperty(string _name, int _value)
    {
      // Remove then Add replaces an existing value or inserts a new one.
      propertyDictionary.Remove(_name);
      propertyDictionary.Add(_name, _value);
    }

    public void ShowValues()
    {
      foreach (KeyValuePair<string, int> pair in propertyDictionary)
      {
        UnityEngine.Debug.Log(": " + pair.Key + "   " + pair.Value);
      }
    }
    public void RemoveAllProperty()
    {
      propertyDictionary.Clear();
    }
  }
}
