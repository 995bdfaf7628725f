/*
 * Scrolls a ScrollRect from button events. Each direction method sets a direction and resets
 * speed, and Update then raises the velocity every frame until StopMove clears the direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoveImage : MonoBehaviour
{
 

    private RectTransform canvasTransform;
    private ScrollRect selfScroll;

    Vector2 direction = Vector2.zero;
    float speed = 0;

    // Start is called before the first frame update
    void Start()
    {
        canvasTransform = transform.parent.GetComponent<RectTransform>();
        selfScroll = GetComponent<ScrollRect>();
    }

    public void StopMove()
    {
        direction = Vector2.zero;
        speed = 0;
    }

    public void LeftMove()
    {
        direction = Vector2.left;
        speed = 0;
    }

    public void RightMove()
    {
        direction = Vector2.right;
        speed = 0;
    }

    public void UpMove()
    {
        direction = Vector2.up;
        speed = 0;
    }

    public void DownMove()
    {
        direction = Vector2.down;
        speed = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (direction.sqrMagnitude > 0)
        { 
            // Speed drops by 10 per frame, not per second, down to -100, so the velocity points
            // opposite to the direction. For example, three frames after LeftMove the velocity is
            // (30, 0).
            speed -= 10;
            speed = Mathf.Max(speed, -100);
            selfScroll.velocity = speed * direction;
        }
    }

}
