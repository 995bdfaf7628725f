/*
 * Scrubs the "Parallax" animation state by the mouse's horizontal screen position instead of
 * playing it over time. The clamp keeps the normalized time inside [0, 1).
 */
using UnityEngine;

public class ParallaxController : MonoBehaviour
{
    private Animator parallaxAnimator;

    private void Start()
    {
        parallaxAnimator = GetComponent<Animator>();
    }

    void Update()
    {
        if (parallaxAnimator != null)
        {
            parallaxAnimator.Play("Parallax", 0, Mathf.Clamp(Input.mousePosition.x / Screen.width, 0, 0.9999999f));
        }
    }
}
