using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// Gives the texts of the build language. Awake reads the StreamingAssets file that
    /// GameControllerConfig.LangToDictionaryFileMap names for the config's BuildLanguage: a
    /// &lt;strings&gt; element holding &lt;string key="..."&gt;text&lt;/string&gt; entries in order.
    /// A missing key gives the key itself; "#p" in a text marks the place of a parameter.
    /// Level keys, N being the level number (1-99 main, 101+ extra, 1001+ collection, 0 the Town):
    ///   level_N_name         the full name (loading screen, level title, results, guide);
    ///   level_N_short        the label of the level's map button;
    ///   level_N_objective_I  objective I of the level, counted from 0, with "#p" for the count;
    ///   level_N_quote        the loading screen's quote, found through "ToLevelString" = "level_#p_quote";
    ///   guide_N_task, guide_N_strategy  the guide's texts, found through "ToGuideTask" = "guide_#p_task"
    ///                        and "ToGuideString" = "guide_#p_strategy".
    /// </summary>
    public class TextReplaceController : MonoBehaviour
    {
        static readonly Dictionary<BUILD_LANG, string> LangToCultureMap = new Dictionary<BUILD_LANG, string>()
        {
            {BUILD_LANG.ENG, "en-US"},
            {BUILD_LANG.RUS, "ru-RU"},
            {BUILD_LANG.DCH, "de-DE"},
            {BUILD_LANG.KOR, "ko-KR"},
        };

        static TextReplaceController Instance;
        static Dictionary<string, string> texts = new Dictionary<string, string>();
        // The same entries in file order, for the credits and the walkthrough steps.
        static List<KeyValuePair<string, string>> orderedTexts = new List<KeyValuePair<string, string>>();
        static CultureInfo culture = CultureInfo.InvariantCulture;

        public static bool IsInstance => Instance != null;

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

            BUILD_LANG lang = Resources.Load<GameControllerConfig>("GameControllerConfig").BuildLanguage;
            culture = new CultureInfo(LangToCultureMap[lang]);
            texts = new Dictionary<string, string>();
            orderedTexts = new List<KeyValuePair<string, string>>();

            // A language without its file shows every key as it is.
            string path = Path.Combine(Application.streamingAssetsPath, GameControllerConfig.LangToDictionaryFileMap[lang]);
            if (!File.Exists(path))
                return;
            foreach (XElement entry in XDocument.Load(path).Root.Elements("string"))
            {
                string key = (string)entry.Attribute("key");
                texts[key] = entry.Value;
                orderedTexts.Add(new KeyValuePair<string, string>(key, entry.Value));
            }
        }

        /// <summary>
        /// The key itself when it is missing (or null, as an empty bubble line passes it).
        /// </summary>
        public static string GetTextByKey(string key)
        {
            return key != null && texts.TryGetValue(key, out string text) ? text : key;
        }

        public static string GetText(string key)
        {
            return GetTextByKey(key);
        }

        public static string TryGetTextByKey(string key)
        {
            return texts.TryGetValue(key, out string text) ? text : "";
        }

        /// <summary>
        /// The text of the key, or the argument itself when it is no key, with the parameter in
        /// place of "#p".
        /// </summary>
        public static string GetTextWithParameter<T>(string key, T param)
        {
            return GetTextByKey(key).Replace("#p", param.ToString());
        }

        /// <summary>
        /// The text of the key that the text of key names once the parameter is put in it.
        /// </summary>
        public static string GetTextThroughParameter<T>(string key, T param)
        {
            return GetTextByKey(GetTextWithParameter(key, param));
        }

        public static string GetLevelName(int level)
        {
            return GetTextByKey("level_" + level + "_name");
        }

        public static string GetShortLevelName(int level)
        {
            return GetTextByKey("level_" + level + "_short");
        }

        public static string GetRawObjective(int level, int index)
        {
            return GetTextByKey("level_" + level + "_objective_" + index);
        }

        public static string GetCulturedNumber(int n)
        {
            return n.ToString("N0", culture);
        }

        public static IEnumerable<KeyValuePair<string, string>> GetPairsContains(string part)
        {
            return orderedTexts.Where(pair => pair.Key.Contains(part));
        }

        public static IEnumerable<string> GetStringsContains(string part)
        {
            return GetPairsContains(part).Select(pair => pair.Value);
        }

        /// <summary>
        /// Per-language settings of a text the bubbles have just filled. The shipped language keeps
        /// the font and size that the scene gives the Text, so nothing is changed.
        /// </summary>
        public static void SetTextParametr(Text t)
        {
        }

        /// <summary>
        /// A panel made from a prefab holds keys in its Texts; each one gets its text.
        /// </summary>
        public static void SetPanelParametr(GameObject panel)
        {
            foreach (Text t in panel.transform.GetComponentsInChildren<Text>(true))
            {
                t.text = GetTextByKey(t.text);
                SetTextParametr(t);
            }
        }
    }
}
