/*
 * Asset holding build settings: build type flags, cursor texture, build language and a Steam
 * switch, plus helpers that turn a language into string-file and logo file names.
 */
using System.Collections.Generic;
using UnityEngine;
using game;

namespace game
{
    /// <summary>
    /// Carries no data; it only tags a field, here the build type below.
    /// </summary>
    public class EnumFlagsAttribute : PropertyAttribute
    {
    }
    [CreateAssetMenu(fileName = "GameControllerConfig", menuName = "GameController Config", order = 52)]
    public class GameControllerConfig : ScriptableObject
    {

        #region - Builds - 

        [EnumFlags][SerializeField] public BUILDS_TYPE _buildsType;

        [SerializeField] public Texture2D _gameCursor;
        [SerializeField] public BUILD_LANG BuildLanguage;
        /// <summary>
        /// Languages without an entry have no string file name here.
        /// </summary>
        public static Dictionary<BUILD_LANG, string> LangToDictionaryFileMap = new Dictionary<BUILD_LANG, string>()
        {
            {BUILD_LANG.ENG, "strings_en.xml"},
            {BUILD_LANG.RUS, "strings_ru.xml"},
            {BUILD_LANG.DCH, "strings_de.xml"},
            {BUILD_LANG.KOR, "strings_kr.xml"},
        };
        public bool IsSteamApiEnabled = false;

        public static string GetLogoFileNameByLang(BUILD_LANG lang, bool isCollectors)
        {
            var fileName = "logo";

            if (isCollectors)
                fileName += "_CE";

            switch (lang)
            {
                case BUILD_LANG.RUS:
                    fileName += "_RUS";
                    break;
                case BUILD_LANG.DCH:
                    fileName += "_DCH";
                    break;
                // Any language besides Russian and German, Korean included, gets the English logo:
                // RUS with isCollectors true gives "logo_CE_RUS.png", and KOR gives
                // "logo_ENG.png".
                default:
                    fileName += "_ENG";
                    break;
            }

            fileName += ".png";
            return fileName;
        }
        #endregion
    }
}
