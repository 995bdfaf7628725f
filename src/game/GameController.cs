/*
 * Keeps one persistent controller that exposes build-feature flags from a config asset, swaps the
 * mouse cursor and supplies save folders under Documents. Initialize registers the instance and
 * loads the config; until then the IsTypeActive queries return true. The static cursor methods
 * route through the instance. A system-cursor switch blocks custom cursors, and the click cursor
 * runs as a per-frame coroutine that any later cursor change stops. Releasing M or L during play
 * turns the map cheat or collection flag off.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace game
{
    public enum CURSOR_TYPE
    {
        GAME_CURSOR,
        HIT_CURSOR,
        FINGER_CURSOR,
        BUILD_CURSOR,
        ATTACK_CURSOR,
        HEAL_CURSOR,

        CLICK_CURSOR = 10
    }
    public class GameController : MonoBehaviour
    {
        static GameController Instance;
        /// <summary>
        /// Every bit of b must be set. With flags CHEATS|SURVEY, asking for CHEATS gives true and
        /// asking for CHEATS|MAP_CHEATS gives false. With no instance yet, everything counts as
        /// enabled.
        /// </summary>
        public static bool IsTypeActive(BUILDS_TYPE b) => Instance == null || (Instance._config._buildsType & b) == b;

        public static bool IsGamePlayCheats => IsTypeActive(BUILDS_TYPE.CHEATS);
        public static bool IsSurveyMessage => IsTypeActive(BUILDS_TYPE.SURVEY);
        public static bool IsCollectorMode => IsTypeActive(BUILDS_TYPE.COLLECTION);
        public static bool IsMapCheats => IsTypeActive(BUILDS_TYPE.MAP_CHEATS);
        public static bool IsSteamVersion => Instance._config.IsSteamApiEnabled;

        public static int CurrentLevelNumber { get; set; } = 1;



        [SerializeField] Texture2D game_cursor;
        [SerializeField] Texture2D hit_cursor;
        [SerializeField] Texture2D finger_cursor;
        [SerializeField] Texture2D build_cursor;
        [SerializeField] Texture2D attack_cursor;
        [SerializeField] Texture2D heal_cursor;
        [SerializeField] Texture2D click_up_cursor;
        [SerializeField] Texture2D click_down_cursor;
        bool is_system_cursor;
        GameControllerConfig _config;

        /// <summary>
        /// Makes the first caller the persistent instance; a later caller destroys this component.
        /// </summary>
        public void Initialize()
        {
            if (Instance == null ||
                Instance == this)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);

            }
            else
            {
                Destroy(this);
            }

            _config = Resources.Load<GameControllerConfig>("GameControllerConfig");
            // Made in code, this component gets no serialized cursors; the game cursor is the
            // config's.
            game_cursor = _config._gameCursor;
        }

        private void OnEnable()
        {
            // With runInBackground off, the player stops updating while the window lacks focus.
            // The cursor flag resets each time the object is enabled.
            Application.runInBackground = false;
            is_system_cursor = false;
        }

        public static void SetSystemCursor(bool b)
        {
            if (!Instance)
                return;

            // While this is true, SetCursor returns early, so the default cursor stays until this
            // is called with false, which restores the config's game cursor.
            Instance.is_system_cursor = b;

            if (b)
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            else
                Cursor.SetCursor(Instance._config._gameCursor, Vector2.zero, CursorMode.Auto);
        }

        public static void SetCursor(CURSOR_TYPE _type)
        {
            if (!Instance)
                return;

            if (Instance.is_system_cursor)
                return;

            // Stops a running click coroutine, which would otherwise keep overwriting whichever
            // cursor is set next.
            Instance.StopAllCoroutines();

            switch (_type)
            {
                case CURSOR_TYPE.GAME_CURSOR:
                    Cursor.SetCursor(Instance.game_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.ATTACK_CURSOR:
                    Cursor.SetCursor(Instance.attack_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.BUILD_CURSOR:
                    Cursor.SetCursor(Instance.build_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.FINGER_CURSOR:
                    Cursor.SetCursor(Instance.finger_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.HEAL_CURSOR:
                    Cursor.SetCursor(Instance.heal_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.HIT_CURSOR:
                    Cursor.SetCursor(Instance.hit_cursor, Vector2.zero, CursorMode.Auto);
                    break;

                // The click cursor is not set once; the coroutine below polls for it every frame.
                case CURSOR_TYPE.CLICK_CURSOR:
                    {
                        Instance.StartCoroutine(Instance.ClickCorutine());
                        break;
                    }
            }
        }
        IEnumerator ClickCorutine()
        {
            while (true)
            {
                // Both click textures use hotspot (32, 32) and ForceSoftware. Holding the left
                // button shows the down texture, and releasing it shows the up texture.
                if (Input.GetMouseButton(0))
                    Cursor.SetCursor(click_down_cursor, new Vector2(32, 32), CursorMode.ForceSoftware);
                else
                    Cursor.SetCursor(click_up_cursor, new Vector2(32, 32), CursorMode.ForceSoftware);

                // Loops until StopAllCoroutines in SetCursor ends it or the GameObject is
                // deactivated.
                yield return null;
            }
        }
        /// <summary>
        /// Both paths are rebuilt on each access and are not created here.
        /// </summary>
        public static string ImagesSavePath => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), Application.productName + "_Images");
        public static string AudioSavePath => Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), Application.productName + "_OST");
        private void Update()
        {
            // Clearing a bit is one-way: nothing in this class sets MAP_CHEATS or COLLECTION back.
            if (Input.GetKeyUp(KeyCode.M))
                _config._buildsType &= ~BUILDS_TYPE.MAP_CHEATS;

            if (Input.GetKeyUp(KeyCode.L))
                _config._buildsType &= ~BUILDS_TYPE.COLLECTION;
        }
    }
}
