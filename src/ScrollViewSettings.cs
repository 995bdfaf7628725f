/*
 * Multiplies the ScrollRect's scroll sensitivity by WinMultiplier once at Start. It then removes
 * itself, so the scaling happens only once per instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewSettings : MonoBehaviour
{
    public float WinMultiplier = 25f;
    public float MacMultiplier = 1f;

    private void Start()
    {
        GetComponent<ScrollRect>().scrollSensitivity *= WinMultiplier;
        Destroy(this);
    }


}
