using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;

namespace game
{
    /// <summary>
    /// Keeps the player profiles, the common settings and a string store as plain XML files under
    /// Application.persistentDataPath:
    ///   profiles/NAME.xml  one player's CUserProfile; profiles/NAME.hash the SHA-256 of that file in
    ///                      hex, which only tells that the file was changed outside the game;
    ///   common.xml         a CUserProfile with the settings of all players (volumes, cursor, hints);
    ///   strings.xml        the string store (player names, last player, scene after a cartoon, ...).
    /// The common settings and the strings are written on every change and again by SaveProfile;
    /// the current profile is written by SaveProfile only.
    /// </summary>
    public class ProfileManager : MonoBehaviour
    {
        static readonly XmlSerializer profileSerializer = new XmlSerializer(typeof(CUserProfile));
        static readonly XmlSerializer stringsSerializer = new XmlSerializer(typeof(XmlSerializableDictionary<string, string>));

        static string folder;
        static CUserProfile current;
        static CUserProfile common = new CUserProfile();
        static XmlSerializableDictionary<string, string> strings = new XmlSerializableDictionary<string, string>();

        /// <summary>
        /// Reads the common settings and the strings of the data folder; no profile is current yet.
        /// </summary>
        public void Initialize()
        {
            DontDestroyOnLoad(gameObject);
            folder = Application.persistentDataPath;
            Directory.CreateDirectory(Path.Combine(folder, "profiles"));
            current = null;
            common = File.Exists(CommonPath) ? (CUserProfile)Read(profileSerializer, CommonPath) : new CUserProfile();
            strings = File.Exists(StringsPath) ? (XmlSerializableDictionary<string, string>)Read(stringsSerializer, StringsPath) : new XmlSerializableDictionary<string, string>();
        }

        public static DIFFICULTY_NAMES CurrentProfileDifficulty
        {
            get { return current != null ? current.Difficulty : DIFFICULTY_NAMES.NORMAL; }
            set
            {
                if (current != null)
                    current.Difficulty = value;
            }
        }

        public static bool IsExist()
        {
            return current != null;
        }

        public static string GetCurrentProfileName()
        {
            return current != null ? current.User_name : "";
        }

        public static int GetProperty(string key)
        {
            return current != null ? current.GetProperty(key) : 0;
        }

        public static void SetProperty(string key, int value)
        {
            current?.SetProperty(key, value);
        }

        public static int GetLevelMedal(int level)
        {
            return GetProperty("level" + level + "_medal");
        }

        public static void DeleteAllProperty()
        {
            current?.RemoveAllProperty();
        }

        public static void SaveProfile()
        {
            if (current != null)
                WriteProfile(current);
            Write(profileSerializer, common, CommonPath);
            Write(stringsSerializer, strings, StringsPath);
        }

        public static int GetCommonProperty(string key)
        {
            return common.GetProperty(key);
        }

        public static void SetCommonProperty(string key, int value)
        {
            common.SetProperty(key, value);
            Write(profileSerializer, common, CommonPath);
        }

        public static string GetString(string key, string defaultValue)
        {
            return strings.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            strings[key] = value;
            Write(stringsSerializer, strings, StringsPath);
        }

        public static bool HasKey(string key)
        {
            return strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (strings.Remove(key))
                Write(stringsSerializer, strings, StringsPath);
        }

        /// <summary>
        /// Checks the file and its hash without loading it.
        /// </summary>
        public static READ_PROFILE_RESULT CheckProfile(string name)
        {
            if (!File.Exists(ProfilePath(name)))
                return READ_PROFILE_RESULT.FILE_NOT_FOUND;
            if (!File.Exists(HashPath(name)))
                return READ_PROFILE_RESULT.HASH_NOT_FOUND;
            if (File.ReadAllText(HashPath(name)) != Hash(File.ReadAllBytes(ProfilePath(name))))
                return READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH;
            return READ_PROFILE_RESULT.READ_SUCCESS;
        }

        /// <summary>
        /// Makes the profile current unless its file is missing or was changed; a profile without a
        /// hash is loaded too, and the next SaveProfile writes the hash.
        /// </summary>
        public static READ_PROFILE_RESULT LoadProfile(string name)
        {
            READ_PROFILE_RESULT result = CheckProfile(name);
            if (result == READ_PROFILE_RESULT.FILE_NOT_FOUND || result == READ_PROFILE_RESULT.HASH_DOES_NOT_MATCH)
                return result;
            current = (CUserProfile)Read(profileSerializer, ProfilePath(name));
            return result;
        }

        /// <summary>
        /// Writes a new profile that keeps the common volumes; it becomes current through LoadProfile.
        /// </summary>
        public static void CreateProfile(string name)
        {
            WriteProfile(new CUserProfile(common) { User_name = name });
        }

        public static void DeleteProfile(string name)
        {
            File.Delete(ProfilePath(name));
            File.Delete(HashPath(name));
            // A deleted current profile must not be written back by the next SaveProfile.
            if (current != null && current.User_name == name)
                current = null;
        }

        static string CommonPath => Path.Combine(folder, "common.xml");
        static string StringsPath => Path.Combine(folder, "strings.xml");
        static string ProfilePath(string name) => Path.Combine(folder, "profiles", name + ".xml");
        static string HashPath(string name) => Path.Combine(folder, "profiles", name + ".hash");

        static string Hash(byte[] content)
        {
            return Convert.ToHexString(SHA256.HashData(content));
        }

        static void WriteProfile(CUserProfile profile)
        {
            byte[] content = Write(profileSerializer, profile, ProfilePath(profile.User_name));
            File.WriteAllText(HashPath(profile.User_name), Hash(content));
        }

        static byte[] Write(XmlSerializer serializer, object data, string path)
        {
            byte[] content;
            using (MemoryStream stream = new MemoryStream())
            {
                serializer.Serialize(stream, data);
                content = stream.ToArray();
            }
            File.WriteAllBytes(path, content);
            return content;
        }

        static object Read(XmlSerializer serializer, string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return serializer.Deserialize(stream);
            }
        }
    }
}
