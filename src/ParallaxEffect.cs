/*
 * Each frame, shifts the object from its start position against the mouse, with easing, and
 * offsets z by layer.
 */
using UnityEngine;

public class ParallaxEffect : MonoBehaviour
{

    public float multiplyerX = 0.5f;
    public float multiplyerY = 0.05f;
    public float margin;
    public float layer;

    float easing = 0.2f;
    float x;
    float y;

    Vector3 pos;

    void Start()
    {
        pos = this.transform.position;
    }

    void Update()
    {

        // x and y close 20% of the gap to their targets each frame. The mouse is measured from the
        // top-right corner, so both targets are zero there.
        float dx = (Input.mousePosition.x - Screen.width) * multiplyerX - x;
        x += dx * easing;
        float dy = (Input.mousePosition.y - Screen.height) * multiplyerY - y

;
        y += dy * easing;

        Vector3 d = new Vector3(x, y, 0);
        Vector3 layerOffset = new Vector3(0f, 0f, layer);
        // The offset is always applied to the stored start position, so it does not build up over
        // frames.
        this.transform.position = pos - d / 500 * margin + layerOffset;
        
    }
}
