/*
 * Turns on the child named bg_3d when the scene starts.
 */
using UnityEngine;

public class BG : MonoBehaviour
{
    private void Start()
    {
        transform.Find("bg_3d").gameObject.SetActive(true);
    }

}
