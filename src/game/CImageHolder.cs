/*
 * Switches the sprite shown by a SpriteRenderer or UI Image on the same GameObject among the
 * entries of Sprites, and keeps currentIndex as the position of the shown sprite. OnEnable matches
 * the current sprite to an index and pads an optional child holder so that every index the parent
 * sets is valid there too. Every stepping, random, timed and fraction method goes through
 * SetSpriteByIndex, which applies the sprite and forwards the same index to the child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CImageHolder : MonoBehaviour
    {
        [SerializeField]
        private CImageHolder ChildImageHolder;
        public List<Sprite> Sprites = new();

        private SpriteRenderer spriteRenderer;
        private Image image;

        private int currentIndex;

        private void OnEnable()
        {
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            image = gameObject.GetComponent<Image>();

            // With neither component there is nothing to draw on, so the holder removes itself.
            if (!spriteRenderer && !image)
            {
                Destroy(this);
            }
            else
            {
                SetIndex();
            }

            if (ChildImageHolder != null)
            {
                // Need to copy sprites count
                while (ChildImageHolder.Sprites.Count < Sprites.Count)
                    ChildImageHolder.Sprites.Add(null);
            }
        }

        private void SetIndex()
        {
            Sprite currentSprite = spriteRenderer ? spriteRenderer.sprite : image.sprite;

            // FindIndex gives -1 when the shown sprite is not in the list, and the next line then
            // applies the first entry.
            currentIndex = Sprites.FindIndex((Sprite s) => s == currentSprite);

            if (currentIndex < 0)
                SetSpriteByIndex(0);
        }

        public void SetSpriteBy(int index)
        {
            SetSpriteByIndex(index);
        }

        public bool SetSpriteByIndex(int index)
        {
            // Returning false for the current index means reapplying the shown sprite does
            // nothing, and the child is not touched either.
            if (index < 0 || index >= Sprites.Count || index == currentIndex)
                return false;

            if (spriteRenderer)
                spriteRenderer.sprite = Sprites[index];
            else
                image.sprite = Sprites[index];

            currentIndex = index;

            if (ChildImageHolder != null)
                ChildImageHolder.SetSpriteByIndex(index);

            return true;
        }

        public bool NextSprite()
        {
            return SetSpriteByIndex(currentIndex + 1);
        }

        public bool PrivSprite()
        {
            return SetSpriteByIndex(currentIndex - 1);
        }

        public void NextSpriteV()
        {
            SetSpriteByIndex(currentIndex + 1);
        }

        public void NextSpriteC()
        {
            // Wraps around: with three sprites, index 2 steps to 0.
            SetSpriteByIndex((currentIndex + 1) % Sprites.Count);
        }

        public int GetCount()
        {
            return Sprites.Count;
        }

        public void RandomSprite()
        {
            // The int overload excludes the upper bound, so the result runs from 0 to Count-1;
            // drawing the current index changes nothing.
            int index = Random.Range(0, Sprites.Count);
            SetSpriteByIndex(index);
        }

        public void AutoUpdate(float time)
        {
            // Resets the index without changing the shown sprite, so the timer steps from entry 1
            // to the last.
            currentIndex = 0;
            StartCoroutine(SwitchImageByTimer(time));
        }

        public void SetTime(float time)
        {   
            // Maps 0..1 onto the list: with five sprites, 0.6 gives 2.4 and index 2, and 1 gives
            // the last index, 4.
            float f_index = time*(Sprites.Count - 1);
            SetSpriteByIndex(Mathf.FloorToInt(f_index));
        }
        
        IEnumerator SwitchImageByTimer(float time)
        {
            if (Sprites.Count <= 1 || currentIndex >= Sprites.Count)
                yield break;

            // With five sprites and time 2, four steps run, each after 0.5 seconds.
            var count = Sprites.Count - currentIndex - 1;
            var wait_timer = time / count;
            
            for (int i = 0; i < count; i++)
            {
                yield return new WaitForSeconds(wait_timer);
                NextSprite();
            }
        }
    }
}
