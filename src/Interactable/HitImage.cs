/*
 * Tints and animates the hit sprites of an object through the property block from
 * PropertyBlockHolder, limited to renderers whose shared material name contains "hit_material".
 * Awake snaps the object to the sprite's pixel grid, remembers its scale and applies the normal
 * tint. Color has two layers: baseColor is the lasting tint, while SetTempColor overrides it until
 * ResetTempColor or SetNormalColor is called. Flashes and the jump are coroutines that write those
 * colors and the local scale each frame.
 */
using System.Collections;
using System.Linq;
using System;
using UnityEngine;

namespace Interactable
{
    public class HitImage : PropertyBlockHolder
    {
        private static int PropertyId;

        private static string MaterialName;
        static HitImage()
        {
            MaterialName = "hit_material";
        }
        Vector3 localScale;

        protected override void UpdateRenderers()
        {
            base.UpdateRenderers();
            // Drops null renderers, renderers without a shared material, and those whose material
            // name lacks the marker.
            Renderers.RemoveAll(r =>
                    r == null ||
                    r.sharedMaterial == null ||
                    !r.sharedMaterial.name.Contains(MaterialName)
            );
        }
        protected void Awake()
        {
            // Stored before any jump, so MainImageJump scales from this value and returns to it.
            localScale = transform.localScale;
            NewPosition();
            base.Awake();
            SetNormalColor();
        }

        [SerializeField]
        private Color normalColor = Color.gray;

        private Color baseColor = Color.gray;

        private void NewPosition()
        {
            // calculate new pixel perfect position
            var sprite = GetComponentsInChildren<SpriteRenderer>()
                .Select(sr => sr.sprite)
                .FirstOrDefault(s => s != null);

            if (!sprite) return;

            var point = transform.position;

            // hit image moves only in x and y axis
            // so we can make this simplifications
            point *= sprite.pixelsPerUnit;

            // An odd sprite size adds half a pixel on that axis.
            point += new Vector3(
                (sprite.rect.size.x % 2) * 0.5f,
                (sprite.rect.size.y % 2) * 0.5f
            );

            point += new Vector3(
                sprite.rect.size.x * sprite.pivot.x,
                sprite.rect.size.y * sprite.pivot.y
            );

            // Only the fractional offset is kept, and z cancels to 0, so depth does not change.
            // For example, with pixelsPerUnit 100, x 1.234, even width 64 and pivot.x 0.5: 123.4 +
            // 32 = 155.4, the offset is 0.4, and x moves back by 0.004 to 1.23.
            var round = point - new Vector3(
                Mathf.Round(point.x),
                Mathf.Round(point.y),
                point.z
                );

            round /= sprite.pixelsPerUnit;

            transform.position -= round;
        }

        Coroutine currentColorCoroutine;

        internal void OnClickAnimation(EventInfo info)
        {
            // A met interaction gets the jump; an unmet one plays the missing-resources sound and
            // three red flashes.
            if (info.isAllTrue)
            {
                JumpEffect();
                return;
            }
            game.CLevelController.Instance.Bubble.NeedResourcesSound();
            RednessTimes(3);
        }

        public Color GetNormalColor()
        {
            return normalColor;
        }

        public void SetNormalColor()
        {
            baseColor = normalColor;
            SetTintColor(baseColor);
        }

        public void SetBaseColor(Color c)
        {
            baseColor = c;
            SetTintColor(baseColor);
        }
        public void SetTempColor(Color c)
        {
            SetTintColor(c);
        }
        public void ResetTempColor()
        {
            SetTintColor(baseColor);
        }
        void SetTintColor(Color c)
        {
            TintColor = c;
        }

        public void RednessTimes(int count)
        {
            StartCoroutine(Redness(count));
        }

        public void Highlight(Color color)
        {
            StartColorCoroutine(HighlightRoutine(color, times: 3));
        }

        IEnumerator Redness(int count)
        {
            if (count <= 0) yield break;
            float t = -1.0f;
            
            // t runs from -1 to 1 at 4 per second, so each flash lasts about 0.5 s. The tint (1 -
            // t²) * 0.3 peaks at 0.3 when t is 0 and falls back to 0. Color.Lerp clamps the final
            // negative value, which leaves normalColor rather than baseColor.
            while (t <= 1)
            {
                t += Time.deltaTime * 4;
                float Tint = (1.0f - t * t) * 0.3f;
                Color InterpolVertexColor = Color.Lerp(normalColor, Color.red, Tint);
                SetTempColor(InterpolVertexColor);
                yield return null;
            }
            // Each call runs one flash and then the remaining count in sequence.
            yield return Redness(count - 1);
        }

        public virtual void JumpEffect()
        {
            // Skipped when the object is inactive in the hierarchy, where StartCoroutine cannot
            // run.
            if (gameObject.activeInHierarchy) StartCoroutine(MainImageJump());
        }

        public void GenerateResourcesEffect()
        {
            StartCoroutine(GenerateResources());
        }

        IEnumerator GenerateResources()
        {
            // Not started through StartColorCoroutine, so Highlight does not stop this flash.
            yield return HighlightRoutine(Color.white,1);
            yield return MainImageJump();
        }

        private IEnumerator MainImageJump()
        {
            float A = -0.027283704f;

            float timePassed = 0;
            float timeInterval = 0.5f;

            while (timePassed < timeInterval)
            {
                timePassed += Time.deltaTime;
                // The scale factor swings by under 3% around 1, for two full sine periods in 0.5
                // s. The negative amplitude makes the first swing a shrink.
                float jumpAnim = 1 + A * Mathf.Sin(8 * Mathf.PI * timePassed);
                transform.localScale = localScale * jumpAnim;
                yield return null;
            }
            // Restores the stored scale exactly, since the last frame can overshoot timeInterval.
            transform.localScale = localScale;
        }

        internal virtual void NextState(EventInfo i)
        {
        }

        internal virtual void StateProgress(EventInfo i)
        {
        }

        void StartColorCoroutine(IEnumerator routine)
        {
            // Only one tracked color coroutine runs at a time. The previous one is stopped even if
            // the new one is then skipped because the object is inactive.
            if (!(currentColorCoroutine is null))
            {
                StopCoroutine(currentColorCoroutine);
            }
            if (!gameObject.activeInHierarchy) return;
            currentColorCoroutine = StartCoroutine(routine);
        }

        IEnumerator HighlightRoutine(Color color,int times = 3)
        {
            Color normal_color = GetNormalColor();
            float halfHighlightTime = 0.25f;
            // 1 / 0.25² = 16, so the tint (1 - t² * 16) * 0.4 peaks at 0.4 midway, and each flash
            // takes about 0.5 s.
            float revHalfHighlightTime2 = 1f / (halfHighlightTime * halfHighlightTime);
            for (int i = 0; i < times; i++)
            {
                var timePassed = -halfHighlightTime;
                while (timePassed <= halfHighlightTime)
                {
                    timePassed += Time.deltaTime;
                    var tint = (1.0f - timePassed * timePassed * revHalfHighlightTime2) * 0.4f;
                    var interpolSpriteColor = Color.Lerp(normal_color, color, tint);
                    SetTempColor(interpolSpriteColor );
                    yield return null;
                }
            }
            // Ends by resetting baseColor to normalColor, not to a base color set earlier.
            SetNormalColor();
        }
    }
}
