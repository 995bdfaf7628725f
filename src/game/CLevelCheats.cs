/*
 * Debug keys for a level, kept only when cheats are enabled or on level 0. Number keys add 50 of
 * the matching resource. C wipes the profile, keypad Enter completes the level, 0 resets the
 * cameras, and keypad plus or minus doubles or halves game speed.
 */
using UnityEngine;

namespace game
{
    public class CLevelCheats : MonoBehaviour
    {
        public Sprite[] cheatsResources;
        ResourceList addCheatRes;
        // Use this for initialization
        void Start()
        {
            if (!(GameController.IsGamePlayCheats || GameController.CurrentLevelNumber == 0))
            {
                // Destroy takes effect after the frame, so the rest of Start still runs.
                Destroy(this);
            }
            addCheatRes = new ResourceList();
        }

        // Update is called once per frame
        void Update()
        {
            for (int i = 0; i < cheatsResources.Length; ++i)
            {
                var res = cheatsResources[i];
                // Alpha keys are consecutive, so resource 0 maps to key 1, resource 1 to key 2,
                // and so on.
                if (Input.GetKeyUp(KeyCode.Alpha1 + i))
                {
                    addCheatRes.AddResource(res, 50);
                }
            }
            if (!addCheatRes.IsEmpty())
            {
                CLevelController.Instance.AddResource(addCheatRes);
                // After the hand-off, positive amounts are cleared so the same gain is not added
                // again next frame.
                addCheatRes.RemovePositiveValues();
            }
            if (Input.GetKeyUp(KeyCode.C))
            {
                ProfileManager.DeleteAllProperty();
                ProfileManager.SaveProfile();
            }
            if (Input.GetKeyUp(KeyCode.KeypadEnter))
            {
                CLevelController.Instance.SetLevelComplete();
            }
            if (Input.GetKeyUp(KeyCode.Alpha0))
            {
                Camera.SetupCurrent(GameObject.Find("Main Camera").GetComponent<Camera>());
                GameObject.Find("BG Camera").GetComponent<Camera>().enabled = false;
                // The BG camera is switched off and on again in the same frame after the main
                // camera is made current.
                GameObject.Find("BG Camera").GetComponent<Camera>().enabled = true;
            }
            if (Input.GetKeyUp(KeyCode.KeypadPlus))
            {
                Time.timeScale *= 2f;
            }
            if (Input.GetKeyUp(KeyCode.KeypadMinus))
            {
                Time.timeScale /= 2f;
            }
        }
    }
}
