/*
 * Sends the player back to the MapScene through the scene manager.
 */
using UnityEngine;

namespace game
{
    public class BonusSceneReturn : MonoBehaviour
    {
        public void MoveToMapScene()
        {
            SceneManager.Instance.MoveToScene("MapScene");
        }
    }
}
