/*
 * Before the first scene loads, this builds the game's persistent service objects in code. Each
 * service gets its own new GameObject with one component added. The controller and the profile
 * manager are initialized right away, and so is the sound manager, using a config asset loaded
 * from Resources. The text, scene and screen-resolution components are only created here.
 */
using UnityEngine;

namespace game
{
    public class GameInitializer
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnBeforeSceneLoadRuntimeMethod()
        {
            Application.runInBackground = false;

            Debug.Log("After first Scene loaded");

            var gameController = new GameObject("GameController").AddComponent<GameController>();
            gameController.Initialize();

            var textControler = new GameObject("TextControler").AddComponent<TextReplaceController>();
            var sceneManager = new GameObject("SceneManager").AddComponent<SceneManager>();
            var profileManager = new GameObject("ProfileManager").AddComponent<ProfileManager>();
            profileManager.Initialize();

            var soundManager = new GameObject("SoundManager").AddComponent<SoundManager>();
            var soundManagerConfig = Resources.Load<SoundManagerConfig>("SoundManagerConfig");
            soundManager.Initialize(soundManagerConfig);

            var screenResolutionController = new GameObject("ScreenResolutionController").AddComponent<CScreenResolutionController>();
        }
    }
}
