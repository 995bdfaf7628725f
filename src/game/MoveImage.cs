/*
 * Scrolls a ScrollRect while a direction is set, ramping its velocity over frames; the direction
 * methods pick the axis and reset the ramp, and StopMove ends it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MoveImage : MonoBehaviour
    {
        private ScrollRect selfScroll;

        private Vector2 direction;
        private float speed;

        void Start()
        {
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

        void Update()
        {
            if (direction.sqrMagnitude > 0)
            {
                // Speed drops 10 per frame to a floor of -100, so velocity points against
                // direction: after LeftMove, ten frames give (100, 0).
                speed -= 10;
                speed = Mathf.Max(speed, -100);
                selfScroll.velocity = speed* direction;
            }
        }
    }
}
