/*
 * Keeps one persistent scene loader that also tracks GameController's current level number.
 * MoveToScene switches to a loading scene and stores the target. StartLoading then begins an async
 * load that waits for ActivateScene, and GetLoadProgress reports on it. MoveToSceneFast skips the
 * loading scene and activates the target itself after a delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace game
{
public class SceneManager : MonoBehaviour {

    public static SceneManager Instance;

    public string next_scene = "";
    AsyncOperation async;
    // Use this for initialization
    void Awake()
    {
        if (Instance == null)
        {
            DontDestroyOnLoad(this.gameObject);
            Instance = this;   
            // The starting scene sets the level number too, not only later moves.
            TrySetCurrentLevelNumber(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }
        else
        {
            if (Instance != this)
            {
                Destroy(this.gameObject);
            }
        }
    }
    public string GetActiveSceneName()
    {
         return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }
    public void RestartScene()
    { 
        MoveToScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
    public void MoveToSceneFast(string name, float delay = 0)
    { 
        if (name == "")
            return;
        StartCoroutine(DelayedLoad(name, delay));
        TrySetCurrentLevelNumber(name);
    }
    public void MoveToScene(string _name)
    {
        // next_scene is what StartLoading will load later; the loading scene replaces the current
        // one first.
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScene");
         
        next_scene = _name;
        TrySetCurrentLevelNumber(_name);
    }
    private void TrySetCurrentLevelNumber(string _name)
    {
        if (_name == "Town")
        {
            GameController.CurrentLevelNumber = 0;
            return;
        }

        // Assumes names shaped like "level_" plus a number, as the map's level buttons and the
        // level scenes are named: the first six characters are removed, so "level_12" gives 12.
        // Anything else containing "evel" can make int.Parse throw.
        if (_name.Contains("evel"))
            GameController.CurrentLevelNumber = int.Parse(_name.Remove(0, 6));
    }

    public void  StartLoading()
    {
        if (next_scene == "")
            return;
        StartCoroutine(Load());
    }
    IEnumerator Load()
    {
        Debug.Log("LOAD " + next_scene);
        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(next_scene);
        // With activation off, the load parks at progress 0.9 until ActivateScene is called, so
        // GetLoadProgress cannot reach 1 before then.
        async.allowSceneActivation = false;

        yield return async;
    }
    IEnumerator DelayedLoad( string name,float delay)
    {
        Debug.Log("LOAD " + name);
        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name);
        async.allowSceneActivation = false;

        // WaitForSeconds uses scaled time, so while Time.timeScale is 0 this delay does not end.
        yield return new WaitForSeconds(delay);
        async.allowSceneActivation = true;

        yield return async;
    }

    public float GetLoadProgress()
    {
       // -1 means no load has started yet, and 1 means the load is done.
       if (async == null)
        {
            return -1.0f;
        }
       if (async.isDone)
        {
            return 1.0f;
        }
       return async.progress;
    }
    public void ActivateScene()
    {
        // Needs a prior StartLoading or MoveToSceneFast, because async stays null until then.
        async.allowSceneActivation = true;
    }

}
}
