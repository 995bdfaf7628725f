/*
 * Sprite progress bar whose width grows from zero to the width it had in Awake. StartFilling runs
 * it over a given time through Update, while SetFilling draws a fixed fraction and pauses. The bar
 * hides itself once it is full, and it starts hidden.
 */
using UnityEngine;

namespace game
{
    public class CTimeBar : MonoBehaviour
    {
        SpriteRenderer image;

        float fillingTime; //время за которое прогрессбар заполнится
        float timePassed; //время которое прошло с запуска таймера

        float fullWidth;

        bool isPause = true;

        protected void Awake()
        {
            image = gameObject.GetComponent<SpriteRenderer>();
            fullWidth = image.size.x;
            gameObject.SetActive(false);
        }

        public void SetFilling(float t)
        {
            // Here t is a fraction of 1, e.g. 0.25 draws a quarter of the width; 1 or more hides
            // the bar.
            fillingTime = 1;
            timePassed = t;
            gameObject.SetActive(true);
            isPause = true;
            if (timePassed >= fillingTime)
            {
                gameObject.SetActive(false);
                timePassed = fillingTime;
            }
            SetImageFilling(timePassed / fillingTime);
        }

        protected virtual void SetImageFilling(float f)
        {
            image.size = new Vector2(fullWidth * f, image.size.y);
        }

        public void StartFilling(float time)
        {
            fillingTime = time;
            timePassed = 0;
            gameObject.SetActive(true);
            isPause = false;
        }

        void Update()
        {
            // Progress also stops while the sprite renderer is disabled, so the elapsed time does
            // not advance then.
            if (!image.enabled) { return; }
            if (isPause) { return; }

            timePassed += Time.deltaTime;
            // Clamping keeps the last fraction at exactly 1 on the frame the bar hides.
            if (timePassed >= fillingTime)
            {
                gameObject.SetActive(false);
                timePassed = fillingTime;
            }
            SetImageFilling(timePassed / fillingTime);
        }
    }

}
